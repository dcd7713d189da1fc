/*
 * Decides whether a restart must be refused because too many have already been allowed today. It
 * keeps a per-day counter in two values under the agent foundation key in LocalMachine:
 * LastRebootTime, a DateTime stored through ToBinary as a QWord, and RebootNumber, a DWord. Each
 * call both checks and records, so a call that returns false has already counted itself.
 * RecoveryCmdProvider.RestartCommand calls it and returns -1 without running shutdown when it
 * returns true.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using System;

namespace Obrotro.CloudServices.AgentSystem.Contracts
{
    public class RebootLimitCheck
    {
        private readonly IRegistryHelperWrapper _regHelper;
        private readonly ILogContext _logContext;

        public RebootLimitCheck(ILogContext logContext, IRegistryHelperWrapper regHelper)
        {
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
            _regHelper = regHelper;
        }

        public bool RebootLimitReached()
        {
            try
            {
                _logContext.Log.Information("RebootLimitReached called");
                bool result = false;
                DateTime currDateTime = DateTime.Now;
                int dayDiff = 0;
                // Value is the boxed long written by ToBinary. Any read failure, including a
                // missing value, is treated as first use.
                var lastRebootTime = _regHelper.GetValue(Microsoft.Win32.RegistryHive.LocalMachine, _regHelper.AgentFoundationRegistry, "LastRebootTime");
                if (lastRebootTime.OperationResult == Obrotro.CloudServices.AgentFoundation.Common.Models.RegistryOperationResult.Success)
                {
                    DateTime lastRebootTimeData = DateTime.FromBinary((long)lastRebootTime.Value);
                    // dayDiff stays 0 unless the clock has moved past the stored time; otherwise
                    // it is the day-of-year difference. For example, stored day 100 and now day
                    // 101 gives 1, which resets the count below.
                    dayDiff = currDateTime > lastRebootTimeData ? currDateTime.DayOfYear - lastRebootTimeData.DayOfYear : 0;
                    _logContext.Log.Information($"Last reboot time is {lastRebootTimeData} and day diff is {dayDiff}");
                }
                else
                {
                    _logContext.Log.Information("Get LastRebootTime failed");
                    // Seeds the timestamp on first use; dayDiff stays 0, so the counter branch
                    // below runs.
                    _regHelper.SetValue(Microsoft.Win32.RegistryHive.LocalMachine, _regHelper.AgentFoundationRegistry, "LastRebootTime"
                        , Microsoft.Win32.RegistryValueKind.QWord, currDateTime.ToBinary());
                }
                if (dayDiff == 0)
                {
                    _logContext.Log.Information("Day diff is 0, then check reboot number reaches limit or not ");

                    Obrotro.CloudServices.AgentFoundation.Common.Models.RegistryResult rebootNumber = _regHelper.GetValue(Microsoft.Win32.RegistryHive.LocalMachine, _regHelper.AgentFoundationRegistry, "RebootNumber");
                    int rebootNum;
                    if (rebootNumber.OperationResult == Obrotro.CloudServices.AgentFoundation.Common.Models.RegistryOperationResult.Success)
                    {
                        rebootNum = (int)rebootNumber.Value;
                        // A new day stores 1, then each further call that day stores 2 up to 10
                        // and returns false. Ten calls pass, and the eleventh sees 10 and returns
                        // true without writing anything.
                        if (rebootNum == 10)
                        {
                            _logContext.Log.Information("Reboot number reaches threshold");
                            result = true;
                        }
                        else
                        {
                            rebootNum += 1;

                            _logContext.Log.Information($"Reboot number not reaches threshold, now is {rebootNum}");
                            _regHelper.SetValue(Microsoft.Win32.RegistryHive.LocalMachine, _regHelper.AgentFoundationRegistry, "LastRebootTime"
                                , Microsoft.Win32.RegistryValueKind.QWord, currDateTime.ToBinary());
                            _regHelper.SetValue(Microsoft.Win32.RegistryHive.LocalMachine, _regHelper.AgentFoundationRegistry, "RebootNumber"
                                , Microsoft.Win32.RegistryValueKind.DWord, rebootNum);
                        }
                    }
                    else
                    {
                        // A missing counter is seeded as 1, and this call is allowed.
                        _logContext.Log.Information("Reboot number is null and set it as 1 ");
                        rebootNum = 1;
                        _regHelper.SetValue(Microsoft.Win32.RegistryHive.LocalMachine, _regHelper.AgentFoundationRegistry, "RebootNumber"
                            , Microsoft.Win32.RegistryValueKind.DWord, rebootNum);
                    }
                }
                else
                {
                    // A new day: this call is recorded as the first of the day, with the timestamp
                    // moved to now.
                    _logContext.Log.Information("Day diff is not 0, so reset the 2 entries");
                    _regHelper.SetValue(Microsoft.Win32.RegistryHive.LocalMachine, _regHelper.AgentFoundationRegistry, "LastRebootTime"
                        , Microsoft.Win32.RegistryValueKind.QWord, currDateTime.ToBinary());
                    _regHelper.SetValue(Microsoft.Win32.RegistryHive.LocalMachine, _regHelper.AgentFoundationRegistry, "RebootNumber"
                                , Microsoft.Win32.RegistryValueKind.DWord, 1);
                }
                _logContext.Log.Information($"Reboot number reaches the limit: {result}");
                return result;
            }
            catch (Exception ex)
            {
                // Any exception, including a failed cast of a stored value, makes the check report
                // false, so the restart goes ahead.
                _logContext.Log.Error($"Check reboot number Failed due to exception: {ex}");
                return false;
            }
        }
    }
}
