/*
 * Builds one farm record from IMA queries and returns it along with any errors collected. GetFarm
 * reads the farm name first, and if that fails it stops without adding anything. The admin type
 * (skipped when localhostOnly is set), local server version and farm session count are optional.
 * For these, an access-denied IMAException is logged and the field is left unset, while other
 * exceptions propagate. GetFarmResults pairs the first added item with Handler's errors.
 */
using System;
using System.Linq;
using Obrotro.XenApp.Commands;
using Obrotro.IMA.Interop;
using Obrotro.IMA;

namespace Obrotro.XenApp.Service
{
    #region Farm (GetFarmCommand output)

    internal class FarmModel : TraceModel<XAFarm>
    {
        public FarmModel(string msg) : base(msg) { }

        public GetFarmResults GetFarmResults
        {
            // FirstOrDefault yields null when GetFarm added no farm, for example after the farm
            // name read failed.
            get { return new GetFarmResults {Farm = (from f in Items select f).FirstOrDefault(), ErrorItems = Handler.Errors}; }
        }

        internal void GetFarm(bool localhostOnly)
        {
            using (new ProfileTracer("GetFarm"))
            {
                var farm = new XAFarm();

                LocalTrace.Instance.TraceMsg("ImaSystem.GetFarmName");
                string farmName;
                if (!Handler.CheckImaError(ImaInterop.ImaSystem.GetFarmName(out farmName), LocalizedStrings.ErrorReadingFarmName, "GetFarmName"))
                    return; // fatal error
                farm.FarmName = farmName;

                if (!localhostOnly)
                {
                    try
                    {
                        LocalTrace.Instance.TraceMsg("ImaSystem.GetObrotroAdminType");
                        uint adminType;
                        uint[] dependencies = null;
                        var result = ImaInterop.ImaSystem.GetObrotroAdminType(out adminType, out dependencies);
                        // EntryNotFound is not reported as an error; AdministratorType just stays
                        // unset.
                        if (result != IMAResult.EntryNotFound)
                        {
                            if (!Handler.CheckImaError(result, LocalizedStrings.ErrorReadingCurrentAdminData, "GetObrotroAdminType"))
                                return; // fatal error
                            farm.AdministratorType = AdministratorConverter.ToObrotroAdminType(adminType);
                        }
                    }
                    catch (IMAException ex)
                    {
                        // Only access denied is tolerated; any other IMAException is rethrown out
                        // of GetFarm.
                        if (ex.Result != IMAResult.AccessDenied) throw;
                        LocalTrace.Instance.LogErrMsg(ex.ToString());
                    }                    
                }

                try
                {
                    string serverVersion;
                    if (Handler.CheckImaError(ImaInterop.MFSrv.QueryLocalServerProductVersion(out serverVersion), LocalizedStrings.ErrorReadingLocalServerInfo, "QueryLocalServerProductVersion", System.Environment.MachineName))
                        farm.ServerVersion = ServerConverter.ToVersion(serverVersion, 0);
                }
                catch (IMAException ex)
                {
                    if (ex.Result != IMAResult.AccessDenied) throw;
                    LocalTrace.Instance.LogErrMsg(ex.ToString());
                }

                try
                {
                    LocalTrace.Instance.TraceMsg("MFSrv.GetFarmSessionCount");
                    uint sessionCount;
                    if (Handler.CheckImaError(ImaInterop.Sessions.GetFarmSessionCount(out sessionCount), LocalizedStrings.ErrorReadingSessionCount, "GetFarmSessionCount"))
                        farm.SessionCount = (int)sessionCount;
                }
                catch (IMAException ex)
                {
                    if (ex.Result != IMAResult.AccessDenied) throw;
                    LocalTrace.Instance.LogErrMsg(ex.ToString());
                }                

                // Reached only after the name read succeeded; optional fields that failed remain
                // at their defaults.
                Add(farm);
            }
        }
    }

    #endregion
}
