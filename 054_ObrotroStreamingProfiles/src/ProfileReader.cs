using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Obrotro.Streaming.Profiles
{
    // ReSharper disable MemberCanBePrivate.Global

    /// <summary>
    /// Reader for profiles on a share, it needs a path to a network share and a 
    /// profile name (and optionally the profile file name).
    /// </summary>
    public static class ProfileReader
    {
        /// <summary>
        /// Reads all the profile applications in a given profile file path.
        /// </summary>
        /// <param name="profileFilePath">Path to the profile</param>
        /// <returns>An unordered collection of <see cref="App"/> objects.</returns>
        public static IEnumerable<App> ReadProfileApps(string profileFilePath)
        {
            if (null == profileFilePath) { throw new ArgumentNullException("profileFilePath"); }
            // Expects a path of the form root\profileName\fileName; the root is two directory
            // levels up.
            var profileFileName = Path.GetFileName(profileFilePath);
            var profileName = Path.GetFileName(Path.GetDirectoryName(profileFilePath));
            var profileUri = new Uri(Path.GetDirectoryName(Path.GetDirectoryName(profileFilePath)));
            var profilesVisited = new List<string>();
            // TakeNow forces the lazy iterator, so files are read and errors thrown during this
            // call, not on later enumeration.
            return ReadProfileApps(profileUri, profileName, profileFileName, profilesVisited).TakeNow();
        }

        /// <summary>
        /// Reads all the profile applications in a given profile which is found in
        /// the profile root and named by the profile name.  This means that if you
        /// have two sub profiles named the same and in the same root folder, this
        /// method will read in the wrong profile.  To prevent that you may specify the
        /// profile file name where supported.
        /// </summary>
        /// <param name="profileUri">Root to the profiles</param>
        /// <param name="profileName">Name of the profile in the profile root</param>
        /// <returns>An unordered collection of <see cref="App"/> objects.</returns>
        public static IEnumerable<App> ReadProfileApps(Uri profileUri, string profileName)
        {
            if (null == profileUri) { throw new ArgumentNullException("profileUri"); }
            // Empty names are rejected too, since they would point at the root itself.
            if (string.IsNullOrEmpty(profileName)) { throw new ArgumentNullException("profileName"); }
            var profilesVisited = new List<string>();
            return ReadProfileApps(profileUri, profileName, null, profilesVisited).TakeNow();
        }

        private static IEnumerable<App> ReadProfileApps(
            Uri profileUri, string profileName, string profileFileName, ICollection<string> profilesVisited)
        {
            var profilePathUri = Helpers.UriAppend(profileUri, profileName);
            // Without an explicit file name the file is assumed to be profileName.profile inside
            // the profile folder.
            var profilePathFile = Helpers.UriAppend(profilePathUri, profileFileName ?? profileName + ".profile");

            XElement xDoc;
            // DTDs are ignored and no external resolver is used, so the profile cannot pull in
            // external entities.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null, IgnoreWhitespace = true };
            using (var reader = XmlReader.Create(profilePathFile.AbsoluteUri, settings))
            {
                xDoc = XElement.Load(reader);
            }
            if (null == xDoc)
            {
                throw new InvalidProfileException(Properties.Resources.InvalidProfile(profilePathFile.AbsoluteUri));
            }

            var firstLevelApps = xDoc.Element("Apps");
            if (null == firstLevelApps)
            {
                throw new InvalidProfileException(Properties.Resources.InvalidProfile(profilePathFile.AbsoluteUri));
            }

            // Apps are yielded as each is built, so a bad app throws after earlier ones were
            // produced.
            foreach (var xApp in firstLevelApps.Elements())
            {
                yield return new App(profilePathUri, xApp);
            }

            // Recorded only after this profile's apps are read; a sub-profile is also skipped once
            // another branch has visited it, so each name is read at most once and cycles end.
            profilesVisited.Add(profileName);

            var subProfiles = xDoc.Element("SubProfiles");
            if (null != subProfiles)
            {
                // Sub-profiles are resolved against the same root by name only, always with the
                // default file name.
                foreach (var xSubProfile in subProfiles.Elements("SubProfile"))
                {
                    var profile = xSubProfile.Value;
                    if (profilesVisited.Contains(profile))
                    {
                        continue;
                    }
                    foreach (var app in ReadProfileApps(profileUri, profile, null, profilesVisited))
                    {
                        yield return app;
                    }
                }
            }
        }
    }
}
