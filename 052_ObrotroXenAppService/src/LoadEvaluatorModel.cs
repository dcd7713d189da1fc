/*
 * Reads and changes farm load evaluators through the IMA load management interop calls, collecting
 * found evaluators as items and leaving failures with the shared error handler. Every read path
 * ends in GetLoadEvaluatorByUid, which loads an evaluator together with its rules and converts it;
 * name-based paths first turn a name into a uid. The write methods (set, remove, attach) record
 * each target that succeeded on the handler as a pass-through item instead of adding items. Each
 * interop result goes through Handler.CheckImaError, and work continues only where it returns
 * true.
 */
using System;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service {
    internal class LoadEvaluatorModel : TraceModel<XALoadEvaluator> {
        public GetLoadEvaluatorResults GetLoadEvaluatorResults {
            get { return new GetLoadEvaluatorResults { LoadEvaluators = Items, ErrorItems = Handler.Errors }; }
        }

        public LoadEvaluatorModel(string msg) : base(msg) {
        }

        /// <summary>
        /// Only the names of the passed objects are used, so each evaluator is looked up again in
        /// the farm.
        /// </summary>
        internal void EnumLoadEvaluatorsByObject(XALoadEvaluator[] les) {
            if (les == null) throw new ArgumentNullException("les");
            EnumLoadEvaluatorsByName(les.Select(le => le.LoadEvaluatorName).ToArray());
        }

        /// <summary>
        /// name holds filter patterns matched against each evaluator's localized display name; a
        /// match is then loaded again by its internal name, so each hit costs a uid lookup plus a
        /// load.
        /// </summary>
        internal void EnumLoadEvaluatorsByFarm(string[] name) {
            LMLoadEvaluator[] les;
            if (Handler.CheckImaError(ImaInterop.Lms.EnumEvaluators(out les),
                LocalizedStrings.ErrorEnumeratingLoadEvaluators,
                "EnumEvaluators", null)) {

                foreach (LMLoadEvaluator le in les) {
                    if (CommandsService.FilterStrings(name, new[] { LoadEvaluatorConverter.ToLocalizedLoadEvaluatorName(le.Name) })) {
                        Add(GetLoadEvaluatorByInternalName(le.Name, this.Handler));
                    }
                }
            }
        }

        internal void EnumLoadEvaluatorsByName(string[] names) {
            foreach (string name in names) {
                // An id-form string is parsed straight to a uid; any other string is treated as a
                // display name and mapped to the internal name before lookup.
                if (CommandsService.IsId(name)) {
                    Add(GetLoadEvaluatorByUid(ImaUtil.UidStringToUInt64(name), this.Handler));
                } else {
                    Add(GetLoadEvaluatorByInternalName(LoadEvaluatorConverter.ToInternalLoadEvaluatorName(name), this.Handler));
                }
            }
        }

        internal void EnumLoadEvaluatorsByServer(string[] servers) {
            foreach (string server in servers) {
                ulong serverUid = ServerConverter.GetServerUid(server, this.Handler);
                // Servers that do not resolve are skipped and the remaining servers are still
                // processed.
                if (serverUid == 0)
                    continue;

                ulong evaluatorUid;
                if (Handler.CheckImaError(ImaInterop.Lms.GetLoadEvaluatorAssignment(serverUid, out evaluatorUid),
                    LocalizedStrings.ErrorReadingLoadEvaluatorForServer(server),
                    "GetLoadEvaluatorAssignment", server)) {

                    // An assignment uid of 0 is not filtered here, so GetLoadEvaluatorByUid
                    // substitutes the MFDefaultLE evaluator, unlike the app path below.
                    XALoadEvaluator xale = GetLoadEvaluatorByUid(evaluatorUid, this.Handler);
                    if (xale != null)
                        Add(xale);
                }
            }
        }

        internal void EnumLoadEvaluatorsByApp(string app) {
            ulong appUid = AppConverter.ResolveAppUid(app, this.Handler);
            if (appUid == 0)
                return;

            ulong evaluatorUid;
            if (!Handler.CheckImaError(ImaInterop.Lms.GetLoadEvaluatorAssignment(appUid, out evaluatorUid),
                    LocalizedStrings.ErrorReadingLoadEvaluatorForApp(app),
                    "GetLoadEvaluatorAssignment", app)) {
                return;
            }

            // Here an assignment of 0 returns with no item instead of falling back to MFDefaultLE.
            if (evaluatorUid == 0)
                return;

            XALoadEvaluator le = GetLoadEvaluatorByUid(evaluatorUid, this.Handler);
            if (le != null)
                Add(le);
        }

        /// <summary>
        /// For existing evaluators (isNew false) each name is resolved to its uid, while new ones
        /// pass uid 0. The template and removed rule types are converted to the interop structure
        /// once per name. Any failed resolution, conversion or interop call stops the loop, so
        /// later names are not processed, while earlier successes stay recorded.
        /// </summary>
        internal void SetLoadEvaluators(string[] names, XALoadEvaluator template,
            LoadEvaluatorRuleType[] removedRules, bool isNew) {
            if (names == null) throw new ArgumentNullException("names");

            foreach (var name in names) {
                ulong evalUid = 0;
                if (!isNew) {
                    evalUid = LoadEvaluatorConverter.ResolveLoadEvaluatorUid(name, Handler);
                    if (evalUid == 0)
                        break;
                }

                // Rule types reach the converter as their ushort codes.
                var removedRulesList = removedRules.Select(r => (ushort)r).ToArray();
                var me = LoadEvaluatorConverter.ToLMLoadEvaluatorAndRules(
                    template, removedRulesList, name, evalUid, Handler);

                if (me == null)
                    break;

                if (isNew) {
                    if (Handler.CheckImaError(ImaInterop.Lms.CreateLoadEvaluator(me),
                        LocalizedStrings.ErrorCreatingLoadEvaluator(name),
                        "CreateLoadEvaluator", name)) {
                        // The recorded name is taken from the converted structure rather than from
                        // the input string.
                        Handler.AddPassThruItem(((LMLoadEvaluator)me).Name);
                    } else {
                        break;
                    }
                } else {
                    if (Handler.CheckImaError(ImaInterop.Lms.LEModifyData(me),
                        LocalizedStrings.ErrorWritingLoadEvaluator(name),
                        "LEModifyData", name)) {
                        Handler.AddPassThruItem(((LMLoadEvaluator)me).Name);
                    } else {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike SetLoadEvaluators, a name that cannot be resolved is skipped and the loop
        /// continues with the next name; only successful removals are recorded.
        /// </summary>
        internal void RemoveLoadEvaluators(string[] names) {
            if (names == null) throw new ArgumentNullException("names");

            foreach (var name in names) {
                ulong evalUid = LoadEvaluatorConverter.ResolveLoadEvaluatorUid(name, Handler);
                if (evalUid == 0)
                    continue;

                if (Handler.CheckImaError(ImaInterop.Lms.RemoveLoadEvaluator(evalUid),
                    LocalizedStrings.ErrorRemovingLoadEvaluator(name),
                    "RemoveLoadEvaluator", name)) {
                    Handler.AddPassThruItem(name);
                }
            }
        }

        /// <summary>
        /// All uids are resolved before a single interop call that receives the evaluator uid and
        /// every target uid together. With name null the evaluator uid stays 0. Targets are apps
        /// when isTargetApp is true and servers otherwise; the array is named appUid in both cases.
        /// </summary>
        internal void AttachLoadEvaluator(string name, string[] targetNames, bool isTargetApp) {
            ulong evalUid = 0;
            var appUid = new ulong[targetNames.Length];

            if (name != null) {
                evalUid = LoadEvaluatorConverter.ResolveLoadEvaluatorUidFromLocalizedName(name, Handler);
                // A failed evaluator lookup is detected through the handler's error state rather
                // than a zero uid.
                if (Handler.HasErrors)
                    return;
            }

            for (var i = 0; i < targetNames.Length; i++) {
                appUid[i] = isTargetApp ? AppConverter.ResolveAppUid(targetNames[i], Handler) : ServerConverter.GetServerUid(targetNames[i], Handler);
                // One unresolved target ends the whole attach before the interop call; e.g. with
                // three targets and the second unknown, no target is attached.
                if (appUid[i] == 0)
                    return;
            }

            bool res = Handler.CheckImaError(ImaInterop.Lms.AttachLoadEvaluator(evalUid, appUid),
                    LocalizedStrings.ErrorAttachingLoadEvaluator(name),
                        "AttachLoadEvaluator", name);
            if (res) {
                Handler.AddPassThruItems(targetNames);
            }
        }

        /// <summary>
        /// Returns null when the internal name resolves to uid 0, without attempting a load.
        /// </summary>
        private static XALoadEvaluator GetLoadEvaluatorByInternalName(string name,
            ErrorHandler handler) {
            ulong uid = LoadEvaluatorConverter.ResolveLoadEvaluatorUid(name, handler);
            if (uid == 0)
                return null;

            return GetLoadEvaluatorByUid(uid, handler);
        }

        /// <summary>
        /// A uid of 0 is replaced by the resolved uid of MFDefaultLE, so callers passing 0 get that
        /// evaluator.
        /// </summary>
        private static XALoadEvaluator GetLoadEvaluatorByUid(ulong uid, ErrorHandler handler) {
            if (uid == 0) {
                uid = LoadEvaluatorConverter.ResolveLoadEvaluatorUid("MFDefaultLE", handler);
            }

            LMLoadEvaluatorAndRules leandrules;
            ushort returnedSize;
            // Requests the evaluator object including its rules, which the converter turns into an
            // XALoadEvaluator; on failure null is returned.
            if (handler.CheckImaError(ImaInterop.Lms.AdminLoadObject((ushort)LMLoadObjectType.ADMIN_LE_WITH_RULES,
                            uid, out returnedSize, out leandrules),
                LocalizedStrings.CannotFindLoadEvaluatorUid(uid), "AdminLoadObject", uid)) {
                return LoadEvaluatorConverter.ToXALoadEvaluator(leandrules);
            }
            return null;
        }
    }
}
