/*
 * Converts load evaluators between the service's XALoadEvaluator objects and the
 * LMLoadEvaluatorAndRules and LMRule structures exchanged with ImaInterop.Lms. Reading goes from
 * ToXALoadEvaluator to LoadRules, which dispatches each LMRule on its RuleType to a helper that
 * fills the matching typed properties and their Enabled flags. Writing goes from
 * ToLMLoadEvaluatorAndRules to GetRuleChanges, which builds a change list in three steps: unlink
 * entries for removed rule types, then an add-new or keep-modify entry for each property that is
 * set, then a check that at least one rule type remains. A day schedule is stored as one ulong
 * bitmask per day with one bit per half hour, and the per-day string arrays are reached by
 * reflection on properties named after DayOfWeek. Built-in evaluators have their internal names
 * and description tokens swapped with localized text in both directions.
 */
namespace Obrotro.XenApp.Service
{
    using Obrotro.IMA;
    using Obrotro.IMA.Interop;
    using Obrotro.XenApp.Commands;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Stateless helpers; every method works only on its arguments, the constants below and the
    /// interop and converter classes it calls.
    /// </summary>
    internal static class LoadEvaluatorConverter
    {
        /// <summary>
        /// Stored names of the two built-in evaluators. Users see the LocalizedStrings names
        /// instead, and ToInternalLoadEvaluatorName and ToLocalizedLoadEvaluatorName map between
        /// the two forms.
        /// </summary>
        private const string AdvancedLoadEvaluatorInternalName = "LMSDefaultLE";
        private const string DefaultLoadEvaluatorInternalName = "MFDefaultLE";
        /// <summary>
        /// Placeholder descriptions stored for the built-in evaluators;
        /// ToLocalizedLoadEvaluatorDescription replaces them with localized text on read.
        /// </summary>
        private const string AdvancedLoadEvaluatorInternalDescription = "_ADVLEDESC_";
        private const string DefaultLoadEvaluatorInternalDescription = "_DEFLEDESC_";

        /// <summary>
        /// RuleType codes. LoadRules dispatches on them and the AddRuleBy helpers write them. A
        /// code not listed here, such as 12, falls through LoadRules' switch and is ignored.
        /// </summary>
        private const ushort CpuUtilizationRule = 1;
        private const ushort ContextSwitchesRule = 2;
        private const ushort MemoryUsageRule = 3;
        private const ushort PageFaultRule = 4;
        private const ushort ScheduleRule = 5;
        private const ushort PageSwapsRule = 6;
        private const ushort DiskDataIORule = 7;
        private const ushort DiskOperationRule = 8;
        private const ushort IPRangeRule = 9;
        private const ushort AppSessionRule = 10;
        private const ushort UserLoadRule = 11;
        private const ushort LoadThrottlingRule = 13;

        /// <summary>
        /// ChangeType codes carried by each LMRule in the list GetRuleChanges returns.
        /// ValidateHasRules compares against the literal 1, which is ChangeAddNew.
        /// </summary>
        private const ushort ChangeAddNew = 1;
        private const ushort ChangeKeepModify = 2;
        private const ushort ChangeUnlinkNotRefCounted = 3;

        /// <summary>
        /// Maps a user-facing built-in name to its stored name, ignoring case. Any other value,
        /// including custom names and null, is returned unchanged.
        /// </summary>
        public static string ToInternalLoadEvaluatorName(string le)
        {
            if (LocalizedStrings.AdvancedLoadEvaluatorName.Equals(le, StringComparison.OrdinalIgnoreCase))
            {
                return AdvancedLoadEvaluatorInternalName;
            }

            if (LocalizedStrings.DefaultLoadEvaluatorName.Equals(le, StringComparison.OrdinalIgnoreCase))
            {
                return DefaultLoadEvaluatorInternalName;
            }

            return le;
        }

        /// <summary>
        /// Reverse mapping. It uses an exact, case-sensitive comparison, because stored built-in
        /// names are the fixed constants above.
        /// </summary>
        public static string ToLocalizedLoadEvaluatorName(string le)
        {
            if (le == AdvancedLoadEvaluatorInternalName)
            {
                return LocalizedStrings.AdvancedLoadEvaluatorName;
            }

            if (le == DefaultLoadEvaluatorInternalName)
            {
                return LocalizedStrings.DefaultLoadEvaluatorName;
            }

            return le;
        }

        /// <summary>
        /// Swaps a stored placeholder description for localized text; other descriptions are
        /// returned as they are.
        /// </summary>
        public static string ToLocalizedLoadEvaluatorDescription(string le)
        {
            if (le == AdvancedLoadEvaluatorInternalDescription)
            {
                return LocalizedStrings.AdvancedLoadEvaluatorDescription;
            }

            if (le == DefaultLoadEvaluatorInternalDescription)
            {
                return LocalizedStrings.DefaultLoadEvaluatorDescription;
            }

            return le;
        }

        /// <summary>
        /// Only rule types present in le.Rules set their Enabled flag and values. Properties for
        /// absent rules keep whatever default XALoadEvaluator gives them.
        /// </summary>
        public static XALoadEvaluator ToXALoadEvaluator(LMLoadEvaluatorAndRules le)
        {
            var xa = new XALoadEvaluator
            {
                LoadEvaluatorName = ToLocalizedLoadEvaluatorName(le.Name),
                LoadEvaluatorId = ImaUtil.ToUidString(le.Uid),
                Description = ToLocalizedLoadEvaluatorDescription(le.Description),
                IsBuiltIn = le.IsDefault
            };

            LoadRules(xa, le.Rules);

            return xa;
        }

        /// <summary>
        /// Returns {NoLoad, FullLoad} from Range32 when it is non-null, otherwise from Range16.
        /// With percent set, both values are divided by 100 with truncation: stored 7500 reads as
        /// 75, and 7550 also reads as 75. This mirrors AddRuleByRange16, which multiplies by 100 on
        /// write.
        /// </summary>
        private static int[] CreateRuleByRange(LMRule rule, bool percent)
        {
            var factor = percent ? 100 : 1;
            return new[]
            {
                ((int)(rule.Range32 == null ? rule.Range16.NoLoad : rule.Range32.NoLoad) / factor),
                ((int)(rule.Range32 == null ? rule.Range16.FullLoad : rule.Range32.FullLoad) / factor)
            };
        }

        private static int[] CreateRuleByRange(LMRule rule)
        {
            return CreateRuleByRange(rule, false);
        }

        /// <summary>
        /// Each rule's RuleType picks one case. For range-based types, a later rule of the same
        /// type overwrites an earlier one. Schedule rules append their intervals to the day arrays
        /// instead.
        /// </summary>
        private static void LoadRules(XALoadEvaluator obj, LMRule[] rules)
        {
            foreach (var rule in rules)
            {
                switch (rule.RuleType)
                {
                    case ContextSwitchesRule:
                        {
                            obj.ContextSwitchesEnabled = true;
                            obj.ContextSwitches = CreateRuleByRange(rule);
                        }

                        break;

                    // CPU and memory values are written scaled by 100 (see GetRuleChanges), so
                    // they are read back with percent set.
                    case CpuUtilizationRule:
                        {
                            obj.CpuUtilizationEnabled = true;
                            obj.CpuUtilization = CreateRuleByRange(rule, true);
                        }

                        break;

                    case DiskDataIORule:
                        {
                            obj.DiskDataIOEnabled = true;
                            obj.DiskDataIO = CreateRuleByRange(rule);
                        }

                        break;

                    case DiskOperationRule:
                        {
                            obj.DiskOperationsEnabled = true;
                            obj.DiskOperations = CreateRuleByRange(rule);
                        }

                        break;

                    case MemoryUsageRule:
                        {
                            obj.MemoryUsageEnabled = true;
                            obj.MemoryUsage = CreateRuleByRange(rule, true);
                        }

                        break;

                    case PageFaultRule:
                        {
                            obj.PageFaultsEnabled = true;
                            obj.PageFaults = CreateRuleByRange(rule);
                        }

                        break;

                    case PageSwapsRule:
                        {
                            obj.PageSwapsEnabled = true;
                            obj.PageSwaps = CreateRuleByRange(rule);
                        }

                        break;

                    // CreateRuleByApp sets its own Enabled flag and resolves the application's
                    // browser name.
                    case AppSessionRule:
                        {
                            CreateRuleByApp(rule, obj);
                        }

                        break;

                    case IPRangeRule:
                        {
                            CreateRuleByIPRange(rule, obj);
                        }

                        break;

                    // Throttling keeps its setting only in Range32.FullLoad, read back as a
                    // LogOnImpact.
                    case LoadThrottlingRule:
                        {
                            obj.LoadThrottlingEnabled = true;
                            obj.LoadThrottling = CreateRuleByThrottling(rule);
                        }

                        break;

                    case ScheduleRule:
                        {
                            CreateRuleBySchedule(rule, obj);
                        }

                        break;

                    // Server user load keeps only Range16.FullLoad; NoLoad is written as 0 and not
                    // read back.
                    case UserLoadRule:
                        {
                            obj.ServerUserLoadEnabled = true;
                            obj.ServerUserLoad = CreateRuleByUserLoad(rule);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Decodes rule.Schedule.Calendar, where index i is the day as a DayOfWeek value (0 is
        /// Sunday) and bit n is the half hour starting at n/2 hours. Each run of consecutive set
        /// bits becomes one "HH:MM-HH:MM" interval. For example, bits 16 and 17 set give start 16
        /// and end 18, which produces "08:00-09:00".
        /// </summary>
        private static void CreateRuleBySchedule(LMRule rule, XALoadEvaluator obj)
        {
            obj.ScheduleEnabled = true;

            var sched = rule.Schedule.Calendar;

            for (var i = 0; i < 7; i++)
            {
                var j = 0;
                // Each pass first skips clear bits, then consumes a run of set bits. j stops one
                // past the run, so end is exclusive, matching how FillSchedule fills [start, end).
                while (j <= 48)
                {
                    while (j <= 48 && ((sched[i] & GetBits(j)) == 0))
                    {
                        j++;
                    }

                    if (j <= 48)
                    {
                        var start = (uint)j;
                        while (j <= 48 && ((sched[i] & GetBits(j)) != 0))
                        {
                            j++;
                        }

                        var end = (uint)j;
                        var str = ToTimeStr(start) + "-" + ToTimeStr(end);

                        SetSchedule((DayOfWeek)i, obj, str);
                    }
                }
            }

            // Days with no set bits get an empty array, so after a read every day property is
            // non-null.
            foreach (var day in Enum.GetNames(typeof(DayOfWeek)))
            {
                // The property name is the DayOfWeek name plus "Schedule", for example
                // "MondaySchedule".
                var prop = typeof(XALoadEvaluator).GetProperty(day + "Schedule");
                var val = prop.GetValue(obj, null);

                // make sure to initialize all properties
                if (val == null)
                {
                    prop.SetValue(obj, new string[0], null); // empty array
                }
            }
        }

        /// <summary>
        /// Reads the day's current array by reflection, appends str and writes the result back, so
        /// intervals stay in bit order.
        /// </summary>
        private static void SetSchedule(DayOfWeek dw, XALoadEvaluator obj, string str)
        {
            var day = Enum.GetName(typeof(DayOfWeek), dw);
            var prop = typeof(XALoadEvaluator).GetProperty(day + "Schedule");
            var intervals = (string[])prop.GetValue(obj, null);
            var arr = AddInterval(str, intervals);
            prop.SetValue(obj, arr, null);
        }

        /// <summary>
        /// Builds a new array on every call; a null array starts a one-element array.
        /// </summary>
        private static string[] AddInterval(string str, string[] sched)
        {
            if (sched == null)
            {
                return new[] { str };
            }

            var l = new List<string>(sched);
            l.Add(str);
            return l.ToArray();
        }

        /// <summary>
        /// Mask for a single bit: bit 5 gives 0x20.
        /// </summary>
        private static ulong GetBits(int bit)
        {
            ulong p = 0x0001;
            return p << bit;
        }

        /// <summary>
        /// Half-hour index to clock text: 17 gives hours 8 with an odd remainder, so "08:30"; 48
        /// gives "24:00".
        /// </summary>
        private static string ToTimeStr(uint time)
        {
            uint hours = time / 2;
            var half = ((time % 2) == 0) ? false : true;
            return string.Format(
                CultureInfo.InvariantCulture, "{0:D2}:{1:D2}", hours, half ? "30" : "00");
        }

        private static int CreateRuleByUserLoad(LMRule rule)
        {
            return rule.Range16.FullLoad;
        }

        /// <summary>
        /// The stored FullLoad is cast straight to LogOnImpact; ToRangeFullLoad does the reverse
        /// cast on write.
        /// </summary>
        private static LogOnImpact CreateRuleByThrottling(LMRule rule)
        {
            return ToLogonImpact(rule.Range32.FullLoad);
        }

        private static LogOnImpact ToLogonImpact(uint p)
        {
            return (LogOnImpact)p;
        }

        private static uint ToRangeFullLoad(LogOnImpact p)
        {
            return (uint)p;
        }

        /// <summary>
        /// Flag 1 means allowed. Flag 2, and any other value, reads as not allowed.
        /// </summary>
        private static bool IPRangeFlagToAllowed(uint flag)
        {
            switch (flag)
            {
                case 1:
                    return true;

                case 2:
                    return false;
            }

            return false;
        }

        /// <summary>
        /// A null or false value is written as 2 and true as 1, matching IPRangeFlagToAllowed.
        /// </summary>
        private static uint AllowedToIPRangeFlag(bool? allowed)
        {
            if (allowed.HasValue && allowed.Value)
            {
                return 1;
            }

            return 2;
        }

        /// <summary>
        /// Settings gives the allow or deny choice; IPRanges holds the address pairs.
        /// </summary>
        private static void CreateRuleByIPRange(LMRule rule, XALoadEvaluator obj)
        {
            obj.IPRangesEnabled = true;
            obj.IPRangesAllowed = IPRangeFlagToAllowed(rule.IPRange.Settings);
            obj.IPRanges = GetIPRanges(rule.IPRange.IPRanges);
        }

        /// <summary>
        /// ips holds consecutive start/end pairs, and each pair becomes one "start-end" string
        /// through MiscConverter.
        /// </summary>
        private static string[] GetIPRanges(uint[] ips)
        {
            List<string> list = new List<string>();
            for (var i = 0; i < ips.Length; i = i + 2)
            {
                list.Add(string.Format(
                    CultureInfo.CurrentUICulture,
                    "{0}-{1}",
                    MiscConverter.UintToIpString(ips[i]),
                    MiscConverter.UintToIpString(ips[i + 1])));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Reverse of the overload above. Each "start-end" string is split on '-' and its two parts
        /// go to slots 2i and 2i+1, so the result is twice as long as the input.
        /// </summary>
        private static uint[] GetIPRanges(string[] ips)
        {
            var aLoblob = new uint[ips.Length * 2];
            for (var i = 0; i < ips.Length; i++)
            {
                var ip = ips[i].Split ('-');

                aLoblob[i * 2] = MiscConverter.StringToUintIp(ip[0]);
                aLoblob[(i * 2) + 1] = MiscConverter.StringToUintIp(ip[1]);
            }

            return aLoblob;
        }

        // ################################################
        // APP SESSION
        //
        private static void CreateRuleByApp(LMRule rule, XALoadEvaluator obj)
        {
            // The application load is kept in AppSession.Range.NoLoad; FullLoad is written as 0
            // and ignored here. The stored app uid is turned back into a browser name.
            obj.ApplicationUserLoadEnabled = true;
            obj.ApplicationBrowserName = AppConverter.ResolveAppBrowserName(rule.AppSession.AppUid);
            obj.ApplicationUserLoad = (int)rule.AppSession.Range.NoLoad;
        }

        /// <summary>
        /// A non-zero uid means an existing evaluator. It is fetched, and only non-null new name
        /// and description values are laid over it, so unset values keep what is stored. A zero uid
        /// starts a new evaluator whose description defaults to empty. Returns null if the lookup
        /// fails or if GetRuleChanges rejects the rules.
        /// </summary>
        public static LMLoadEvaluatorAndRules ToLMLoadEvaluatorAndRules(
            XALoadEvaluator le, ushort[] removedRules, string name, ulong uid, ErrorHandler handler)
        {
            LMLoadEvaluatorAndRules t;
            if (uid != 0)
            {
                // The lookup uses the name parameter converted to its internal form, not
                // le.LoadEvaluatorName. A new name therefore only replaces t.Name after the
                // existing evaluator has been found.
                var ret = ImaInterop.Lms.QueryLEDataByName(ToInternalLoadEvaluatorName(name), out t);
                if (!handler.CheckImaError(ret, LocalizedStrings.CannotFindLoadEvaluatorName(name), "QueryLEDataByName", name))
                {
                    return null;
                }

                if (le.LoadEvaluatorName != null)
                {
                    t.Name = le.LoadEvaluatorName;
                }

                if (le.Description != null)
                {
                    t.Description = le.Description;
                }
            }
            else
            {
                t = new LMLoadEvaluatorAndRules();
                t.Name = le.LoadEvaluatorName;
                t.Description = le.Description ?? string.Empty;
            }

            // The existing rules, read above, are what FindRule searches. The change list then
            // replaces them in t.Rules.
            t.Rules = GetRuleChanges(t.Rules, le, removedRules, handler);

            if (t.Rules == null)
            {
                return null;
            }

            return t;
        }

        /// <summary>
        /// Returns the first rule of the given type, or null when imaRules is null or has no rule
        /// of that type.
        /// </summary>
        private static LMRule FindRule(ushort ruleType, LMRule[] imaRules)
        {
            if (imaRules == null)
            {
                return null;
            }

            var rules = imaRules.Where(r => r.RuleType == ruleType);

            return rules.FirstOrDefault();
        }

        /// <summary>
        /// Removal entries come first and carry only Uid and ChangeType. Then the add or modify
        /// entries follow in a fixed order, and ValidateHasRules makes the final check. Returns
        /// null when either the app rule or the validation fails.
        /// </summary>
        private static LMRule[] GetRuleChanges(LMRule[] imaRules, XALoadEvaluator le, ushort[] removedRules, ErrorHandler handler)
        {
            var rules = new List<LMRule>();

            // A removed type with no existing rule produces no entry.
            foreach (var rr in removedRules)
            {
                var imarule = FindRule(rr, imaRules);
                if (imarule != null)
                {
                    // remove the IMA rule
                    rules.Add(new LMRule
                    {
                        Uid = imarule.Uid,
                        ChangeType = ChangeUnlinkNotRefCounted
                    });
                }
            }

            // The app rule is the only step that can fail, because it depends on resolving the
            // browser name to a uid.
            if (!AddByAppUserLoad(le.ApplicationBrowserName, le.ApplicationUserLoad, AppSessionRule, imaRules, rules, handler))
            {
                return null;
            }

            AddRuleByRange32(le.ContextSwitches, ContextSwitchesRule, imaRules, rules);
            // CPU and memory percentages are multiplied by 100 before storing: 75 becomes 7500.
            AddRuleByRange16(le.CpuUtilization, 100, CpuUtilizationRule, imaRules, rules);
            AddRuleByRange32(le.DiskDataIO, DiskDataIORule, imaRules, rules);
            AddRuleByRange32(le.DiskOperations, DiskOperationRule, imaRules, rules);
            AddRuleByIPRange(le.IPRangesAllowed, le.IPRanges, IPRangeRule, imaRules, rules);
            AddRuleByLoadThrottling(le.LoadThrottling, LoadThrottlingRule, imaRules, rules);
            AddRuleByRange16(le.MemoryUsage, 100, MemoryUsageRule, imaRules, rules);
            AddRuleByRange32(le.PageFaults, PageFaultRule, imaRules, rules);
            AddRuleByRange32(le.PageSwaps, PageSwapsRule, imaRules, rules);
            AddRuleByScheduling(le, ScheduleRule, imaRules, rules);
            // The int? overload stores the value as FullLoad with NoLoad fixed at 0.
            AddRuleByRange16(le.ServerUserLoad, UserLoadRule, imaRules, rules);

            if (!ValidateHasRules(le.LoadEvaluatorName, imaRules, removedRules, rules, handler))
            {
                return null;
            }

            return rules.ToArray();
        }

        /// <summary>
        /// The effective rule types are the existing types, plus the types of add-new entries,
        /// minus the removed types. For example, existing {1, 5} with 3 added and 1 and 5 removed
        /// leaves {3}, which passes. Removing every existing type and adding none leaves an empty
        /// set, which adds an InvalidArgument error and returns false.
        /// </summary>
        private static bool ValidateHasRules(string name, LMRule[] imaRules, ushort[] removedRules, List<LMRule> rules, ErrorHandler handler)
        {
            // create a list of existing types
            List<ushort> ruleTypes = new List<ushort>();
            if (imaRules != null)
            {
                ruleTypes.AddRange(imaRules.Select(r => r.RuleType));
            }

            // from the new ones
            foreach (ushort t in rules.Where(r => r.ChangeType == (ushort)1).Select(r => r.RuleType))
            {
                // Keep-modify entries reuse existing rules, whose types are already counted, so
                // only add-new entries can add types here.
                if (!ruleTypes.Contains(t))
                {
                    ruleTypes.Add(t);
                }
            }

            // and exclude the removed
            foreach (ushort rt in removedRules)
            {
                // List.Remove drops one occurrence per removed code.
                if (ruleTypes.Contains(rt))
                {
                    ruleTypes.Remove(rt);
                }
            }

            if (ruleTypes.Count == 0)
            {
                handler.AddError(LocalizedStrings.NoRulesSpecified(name), "GetRuleChanges", IMAResult.InvalidArgument, name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any non-null day property counts, even an empty array, so a schedule rule is then
        /// written with those days' bits at 0.
        /// </summary>
        private static bool HasAnySchedule(XALoadEvaluator obj)
        {
            foreach (var day in Enum.GetNames(typeof(DayOfWeek)))
            {
                var prop = typeof(XALoadEvaluator).GetProperty(day + "Schedule");
                var val = prop.GetValue(obj, null);
                if (val != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The calendar is rebuilt from all seven day properties, so it fully replaces an existing
        /// schedule; days with null arrays get no bits set.
        /// </summary>
        private static void AddRuleByScheduling(XALoadEvaluator le, ushort ruleType, LMRule[] imaRules, List<LMRule> rules)
        {
            if (HasAnySchedule(le))
            {
                var imarule = FindRule(ruleType, imaRules);
                if (imarule == null)
                {
                    rules.Add(
                        new LMRule
                        {
                            ChangeType = ChangeAddNew,
                            RuleType = ruleType,
                            Schedule = new LMLoadBySchedule { Calendar = GetCalendar(le) }
                        });
                }
                else
                {
                    imarule.ChangeType = ChangeKeepModify;
                    imarule.Schedule.Calendar = GetCalendar(le);
                    rules.Add(imarule);
                }
            }
        }

        /// <summary>
        /// Indexed by (int)DayOfWeek, the same layout CreateRuleBySchedule decodes.
        /// </summary>
        private static ulong[] GetCalendar(XALoadEvaluator le)
        {
            ulong[] schedule = new ulong[7];

            foreach (DayOfWeek item in Enum.GetValues(typeof(DayOfWeek)))
            {
                // get the matching property
                string day = Enum.GetName(typeof(DayOfWeek), item);
                var prop = typeof(XALoadEvaluator).GetProperty(day + "Schedule");
                var arr = (string[])prop.GetValue(le, null);

                // set the bits for the specific day
                AddScheduleInterval(item, arr, schedule);
            }

            return schedule;
        }

        /// <summary>
        /// Each entry is expected as "HH:MM-HH:MM"; empty parts are removed before the first two
        /// parts are used as start and end.
        /// </summary>
        private static void AddScheduleInterval(DayOfWeek day, string[] sched, ulong[] cal)
        {
            if (sched == null)
            {
                return;
            }

            foreach (var str in sched)
            {
                string[] items = str.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                AddTimeInterval(day, items[0], items[1], cal);
            }
        }

        /// <summary>
        /// Only the given day's mask is changed; bits are set between the two parsed times.
        /// </summary>
        private static void AddTimeInterval(DayOfWeek day, string start, string end, ulong[] cal)
        {
            if (start != null && end != null)
            {
                cal[(int)day] = FillSchedule(cal[(int)day], StrToTimeUint(start), StrToTimeUint(end), false);
            }
        }

        /// <summary>
        /// "08:30" gives 8*2+1 = 17. Any minutes text other than "00" counts as the half hour, an
        /// unparsable hour counts as 0, and a string without exactly one ':' gives 0.
        /// </summary>
        private static uint StrToTimeUint(string time)
        {
            if (time == null)
            {
                return 0;
            }

            var items = time.Split(new char[] { ':' });
            if (items.Length == 2)
            {
                uint i = 0;
                if (!uint.TryParse(items[0], NumberStyles.Number, CultureInfo.CurrentUICulture, out i))
                {
                    i = 0;
                }

                return (i * 2) + (uint)((items[1] == "00") ? 0 : 1);
            }

            return 0;
        }

        /// <summary>
        /// Sets, or with remove clears, bits start through end-1. Start 16 and end 18 touch bits 16
        /// and 17; an end at or below start changes nothing.
        /// </summary>
        private static ulong FillSchedule(ulong sched, uint start, uint end, bool remove)
        {
            for (var i = (int)start; i < (int)end; i++)
            {
                var b = GetBits(i);
                if (remove)
                {
                    sched &= ~b;
                }
                else
                {
                    sched |= b;
                }
            }

            return sched;
        }

        /// <summary>
        /// The IP rule is written only when ranges is non-null; a value in allowed alone does not
        /// touch the rule.
        /// </summary>
        private static void AddRuleByIPRange(bool? allowed, string[] ranges, ushort ruleType, LMRule[] imaRules, List<LMRule> rules)
        {
            if (ranges != null)
            {
                var imarule = FindRule(ruleType, imaRules);
                if (imarule == null)
                {
                    rules.Add(
                        new LMRule
                        {
                            ChangeType = ChangeAddNew,
                            RuleType = ruleType,
                            IPRange = new LMLoadByIPRange { Settings = AllowedToIPRangeFlag(allowed), IPRanges = GetIPRanges(ranges) }
                        });
                }
                else
                {
                    imarule.ChangeType = ChangeKeepModify;
                    imarule.IPRange.Settings = AllowedToIPRangeFlag(allowed);
                    imarule.IPRange.IPRanges = GetIPRanges(ranges);
                    rules.Add(imarule);
                }
            }
        }

        /// <summary>
        /// The rule is written only when both the browser name and the load are given. Returns
        /// false only when the name resolves to uid 0; otherwise it returns true, whether or not a
        /// rule was added.
        /// </summary>
        private static bool AddByAppUserLoad(string browserName, int? load, ushort ruleType, LMRule[] imaRules, List<LMRule> rules, ErrorHandler handler)
        {
            if (browserName != null && load.HasValue)
            {
                var uid = AppConverter.ResolveAppUid(browserName, handler);
                if (uid == 0)
                {
                    return false;
                }

                var imarule = FindRule(ruleType, imaRules);
                if (imarule == null)
                {
                    rules.Add(
                        new LMRule
                        {
                            ChangeType = ChangeAddNew,
                            RuleType = ruleType,
                            AppSession = new LMLoadByAppSession 
                            { 
                                AppUid = uid,
                                Range = new LMLoadByRange<ushort> { NoLoad = (ushort)load.Value }
                            }
                        });
                }
                else
                {
                    imarule.ChangeType = ChangeKeepModify;
                    imarule.AppSession.AppUid = uid;
                    // FullLoad is reset to 0 so a modified rule matches a new one, which sets only
                    // NoLoad.
                    imarule.AppSession.Range.FullLoad = 0;
                    imarule.AppSession.Range.NoLoad = (ushort)load.Value;
                    rules.Add(imarule);
                }
            }

            return true;
        }

        /// <summary>
        /// rule[0] becomes NoLoad and rule[1] becomes FullLoad, both cast to uint. An existing rule
        /// object is changed in place and added as keep-modify.
        /// </summary>
        private static void AddRuleByRange32(int[] rule, ushort ruleType, LMRule[] imaRules, List<LMRule> rules)
        {
            if (rule != null)
            {
                var imarule = FindRule(ruleType, imaRules);
                if (imarule == null)
                {
                    rules.Add(
                        new LMRule
                        {
                            ChangeType = ChangeAddNew,
                            RuleType = ruleType,
                            Range32 = new LMLoadByRange<uint> { NoLoad = (uint)rule[0], FullLoad = (uint)rule[1] },
                        });
                }
                else
                {
                    imarule.ChangeType = ChangeKeepModify;
                    imarule.Range32.NoLoad = (uint)rule[0];
                    imarule.Range32.FullLoad = (uint)rule[1];
                    rules.Add(imarule);
                }
            }
        }

        /// <summary>
        /// Each bound is multiplied by factor before the ushort cast: 75 with factor 100 is stored
        /// as 7500.
        /// </summary>
        private static void AddRuleByRange16(int[] rule, int factor, ushort ruleType, LMRule[] imaRules, List<LMRule> rules)
        {
            if (rule != null)
            {
                var imarule = FindRule(ruleType, imaRules);
                if (imarule == null)
                {
                    rules.Add(
                        new LMRule
                        {
                            ChangeType = ChangeAddNew,
                            RuleType = ruleType,
                            Range16 = new LMLoadByRange<ushort> { NoLoad = (ushort)(rule[0] * factor), FullLoad = (ushort)(rule[1] * factor) }
                        });
                }
                else
                {
                    imarule.ChangeType = ChangeKeepModify;
                    imarule.Range16.NoLoad = (ushort)(rule[0] * factor);
                    imarule.Range16.FullLoad = (ushort)(rule[1] * factor);
                    rules.Add(imarule);
                }
            }
        }

        private static void AddRuleByRange16(int? rule, ushort ruleType, LMRule[] imaRules, List<LMRule> rules)
        {
            if (rule != null)
            {
                var imarule = FindRule(ruleType, imaRules);
                if (imarule == null)
                {
                    rules.Add(
                        new LMRule
                        {
                            ChangeType = ChangeAddNew,
                            RuleType = ruleType,
                            Range16 = new LMLoadByRange<ushort> { NoLoad = (ushort)0, FullLoad = (ushort)rule.Value }
                        });
                }
                else
                {
                    imarule.ChangeType = ChangeKeepModify;
                    imarule.Range16.NoLoad = 0;
                    imarule.Range16.FullLoad = (ushort)rule.Value;
                    rules.Add(imarule);
                }
            }
        }

        /// <summary>
        /// The LogOnImpact value is stored as Range32.FullLoad, with NoLoad set to 0.
        /// </summary>
        private static void AddRuleByLoadThrottling(LogOnImpact? rule, ushort ruleType, LMRule[] imaRules, List<LMRule> rules)
        {
            if (rule != null)
            {
                var imarule = FindRule(ruleType, imaRules);
                if (imarule == null)
                {
                    rules.Add(
                        new LMRule
                        {
                            ChangeType = ChangeAddNew,
                            RuleType = ruleType,
                            Range32 = new LMLoadByRange<uint> { NoLoad = 0, FullLoad = ToRangeFullLoad(rule.Value) }
                        });
                }
                else
                {
                    imarule.ChangeType = ChangeKeepModify;
                    imarule.Range32.NoLoad = 0;
                    imarule.Range32.FullLoad = ToRangeFullLoad(rule.Value);
                    rules.Add(imarule);
                }
            }
        }

        /// <summary>
        /// A string in id form is parsed directly, without checking that the evaluator exists. Any
        /// other string is looked up by name as given. Returns 0 when the lookup fails.
        /// </summary>
        public static ulong ResolveLoadEvaluatorUid(string name, ErrorHandler handler)
        {
            if (CommandsService.IsId(name))
            {
                return ImaUtil.UidStringToUInt64(name);
            }

            LMLoadEvaluatorAndRules eval;
            IMAResult res = ImaInterop.Lms.QueryLEDataByName(name, out eval);
            if (!handler.CheckImaError(res, LocalizedStrings.CannotFindLoadEvaluatorName(name), "QueryLEDataByName", name))
            {
                return 0;
            }

            return eval.Uid;
        }

        /// <summary>
        /// Maps a localized built-in name to its internal name first, so the lookup can find the
        /// built-in evaluators.
        /// </summary>
        public static ulong ResolveLoadEvaluatorUidFromLocalizedName(string name, ErrorHandler handler)
        {
            return ResolveLoadEvaluatorUid(ToInternalLoadEvaluatorName(name), handler);
        }
    }
}
