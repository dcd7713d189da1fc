/*
 * Grants the world SID read, write, append, execute, attribute and delete rights on a directory,
 * inherited by its files and subdirectories, and writes the updated ACL back to that directory.
 * Before the rule is added, the security object's DACL is rebuilt in canonical order: explicit
 * deny, explicit deny-object, explicit allow, explicit allow-object, then inherited entries. The
 * reordering works on the SDDL text of the access section and is stored back into the same
 * security object that then receives the new rule. Nothing reaches the disk until the final
 * SetAccessControl call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AgentSystem.FileSystem
{
    internal static class FileSystemPermissions
    {
        /// <summary>
        /// A caller-supplied directorySecurity is changed in place, first by the reordering and
        /// then by the added rule; without one, the directory's current ACL is read from disk.
        /// </summary>
        public static void AddDirectorySecurity(string directoryPath, DirectorySecurity directorySecurity = null)
        {
            var dirSecurity = directorySecurity ?? new DirectoryInfo(directoryPath).GetAccessControl();
            // Do not remove this call.
            // When using protected (disabled) security the ACL become non-canonical due to missing INHERITED ACE records.
            CanonicalizeDacl(dirSecurity);

            // Everyone will be granted read, write, execute and delete rights to the directory
            SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

            dirSecurity.AddAccessRule(new FileSystemAccessRule(everyone,
                                                               FileSystemRights.ReadData |
                                                               FileSystemRights.WriteData |
                                                               FileSystemRights.AppendData |
                                                               FileSystemRights.ReadExtendedAttributes |
                                                               FileSystemRights.WriteExtendedAttributes |
                                                               FileSystemRights.ExecuteFile |
                                                               FileSystemRights.ReadAttributes |
                                                               FileSystemRights.WriteAttributes |
                                                               FileSystemRights.Delete |
                                                               FileSystemRights.ReadPermissions |
                                                               FileSystemRights.Synchronize,
                                                               InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                                                               PropagationFlags.None,
                                                               AccessControlType.Allow));

            // The whole modified descriptor is applied through a fresh DirectoryInfo for the same
            // path, so the new rule and any reordering reach the disk together.
            new DirectoryInfo(directoryPath).SetAccessControl(dirSecurity);
        }

        private static void CanonicalizeDacl(NativeObjectSecurity sec)
        {
            if (sec == null) throw new ArgumentNullException(nameof(sec));
            
            // An already canonical list is left as it is, so the SDDL round trip happens only when
            // the order is wrong.
            if (sec.AreAccessRulesCanonical) return;

            // Only the access section is read and later written back, so owner, group and audit
            // parts are left alone.
            var rsd = new RawSecurityDescriptor(sec.GetSecurityDescriptorSddlForm(AccessControlSections.Access));
            var newlyExplicitDenyAces = new List<CommonAce>();
            var newlyExplicitDenyObjectAces = new List<CommonAce>();
            var inheritedAces = new List<CommonAce>();
            var newlyExplicitAllowAces = new List<CommonAce>();
            var newlyExplicitAllowObjectAces = new List<CommonAce>();

            foreach (GenericAce ace in rsd.DiscretionaryAcl)
            {
                // The cast expects every entry in the DACL to be a CommonAce; any other kind
                // throws InvalidCastException here.
                var commonAce = (CommonAce)ace;
                // if the ace is inherited we just dump it in the inheritedAces bucket and continue
                if ((commonAce.AceFlags & AceFlags.Inherited) == AceFlags.Inherited)
                {
                    inheritedAces.Add(commonAce);
                    continue;
                }
                // now it is safe to assume we have an explicit ACE...let's dump it in the correct explicit bucket
                switch (commonAce.AceType)
                {
                    case AceType.AccessAllowed:
                        newlyExplicitAllowAces.Add(commonAce);
                        break;
                    case AceType.AccessDenied:
                        newlyExplicitDenyAces.Add(commonAce);
                        break;
                    case AceType.AccessAllowedObject:
                        newlyExplicitAllowObjectAces.Add(commonAce);
                        break;
                    case AceType.AccessDeniedObject:
                        newlyExplicitDenyObjectAces.Add(commonAce);
                        break;
                    // Other ACE types go into no bucket, so the count check below turns their loss
                    // into an exception.
                    default:
                        break;
                }
            }
            // The lambdas share this counter, so each bucket continues where the last ended; two
            // deny, three allow and one inherited entry land at positions 0-1, 2-4 and 5.
            var aceIndex = 0;
            // The count only sets capacity; the new list starts empty.
            var newDacl = new RawAcl(rsd.DiscretionaryAcl.Revision, rsd.DiscretionaryAcl.Count);
            newlyExplicitDenyAces.ForEach(x => newDacl.InsertAce(aceIndex++, x));
            newlyExplicitDenyObjectAces.ForEach(x => newDacl.InsertAce(aceIndex++, x));
            newlyExplicitAllowAces.ForEach(x => newDacl.InsertAce(aceIndex++, x));
            newlyExplicitAllowObjectAces.ForEach(x => newDacl.InsertAce(aceIndex++, x));
            inheritedAces.ForEach(x => newDacl.InsertAce(aceIndex++, x));
            // With five entries, one of an unhandled type, aceIndex stops at 4 and the method
            // throws before sec is changed.
            if (aceIndex != rsd.DiscretionaryAcl.Count)
            {
                throw new InvalidOperationException("The DACL cannot be canonicalized since it would potentially result in a loss of information");
            }
            // Only sec's in-memory descriptor changes here; AddDirectorySecurity later writes it
            // to the directory.
            rsd.DiscretionaryAcl = newDacl;

            // if we get here, we successfully reordered the DACL and set it where it needs to go
            sec.SetSecurityDescriptorSddlForm(rsd.GetSddlForm(AccessControlSections.Access), AccessControlSections.Access);
        }
    }
}
