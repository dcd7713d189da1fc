/*
 * Turns a node GUID into a policy scope: the two computer-node GUIDs yield Machine, the two
 * user-node GUIDs yield User, and any other GUID yields None. The GUID strings are constants,
 * parsed once into static Guid fields that ResolvePolicyScope compares against, tracing each
 * match.
 */
using System;
using System.Diagnostics;
using Obrotro.GroupPolicy.Utilities;

namespace Obrotro.GroupPolicy.Gui
{
    internal static class PolicyScopeResolver
    {
        internal const string GPEdit_ComputerNodeGuidString = "{8FC0B739-A0E1-11D1-A7D3-0000F87571E3}";
        internal const string GPEdit_UserNodeGuidString = "{8FC0B73B-A0E1-11D1-A7D3-0000F87571E3}";
        internal const string GPMC_ForestNodeGuidString = "{1104FFC4-A968-4704-B143-9C867AAADBED}";
        internal const string GPME_ComputerNodeGuidString = "{D37CB93E-0DDC-4204-AA04-C3D70B01A7D8}";
        internal const string GPME_UserNodeGuidString = "{BEEE20C8-27BD-47e3-B315-4837E11C5B1A}";

        /// <summary>
        /// These are parsed when the class is first used, so each later call compares ready Guid
        /// values instead of parsing strings again.
        /// </summary>
        internal static Guid ComputerConfigurationNodeGuid = new Guid(PolicyScopeResolver.GPEdit_ComputerNodeGuidString);
        internal static Guid UserConfigurationNodeGuid = new Guid(PolicyScopeResolver.GPEdit_UserNodeGuidString);
        internal static Guid GPME_ComputerNodeGuid = new Guid(PolicyScopeResolver.GPME_ComputerNodeGuidString);
        internal static Guid GPME_UserNodeGuid = new Guid(PolicyScopeResolver.GPME_UserNodeGuidString);

        public static Phase ResolvePolicyScope(Guid guid)
        {
            // CompareTo returning 0 means the two GUIDs are equal.
            if (guid.CompareTo(PolicyScopeResolver.ComputerConfigurationNodeGuid) == 0
                || guid.CompareTo(PolicyScopeResolver.GPME_ComputerNodeGuid) == 0)
            {
                Trace.WriteLine("PolicyScopeResolver:ResolvePolicyScope() - Policy Scope is Machine");
                return Phase.Machine;
            }
            else if (guid.CompareTo(PolicyScopeResolver.UserConfigurationNodeGuid) == 0
                     || guid.CompareTo(PolicyScopeResolver.GPME_UserNodeGuid) == 0)
            {
                Trace.WriteLine("PolicyScopeResolver:ResolvePolicyScope() - Policy Scope is User");
                return Phase.User;
            }
            // A GUID matching neither branch, such as the GPMC forest GUID, returns None rather
            // than throwing.
            return Phase.None;
        }
    }
}
