/*
 * Loads a profile from a file path into RadeProfile objects. LoadProfile derives the profile root
 * URI and the application name from the path and passes both to ProfileReader.ReadProfileApps. It
 * then copies each returned App, and each of its FileType entries, into RadeProfileApp and
 * RadeProfileFileTypeAssociation instances item by item. A path that yields no URI or no name
 * makes LoadProfile throw ArgumentException before any reading starts.
 */
using System;
using Obrotro.Streaming.Profiles;
using System.IO;

namespace Obrotro.IMA.Interop
{
    internal sealed class RadeProfileServices : IRadeProfileServices
    {
        public static Uri GetProfileUri(string profilePath)
        {
            // An empty profile path yields null rather than an exception.
            if (String.IsNullOrEmpty(profilePath))
                return null;

            // The profile path may be given as a regular full path or as a full path represented as a URI.
            // Either way the profile root is two levels above the profile file.

            Uri sprofile;

            if (!Uri.TryCreate(profilePath, UriKind.Absolute, out sprofile))
            {
                return null;
            }
                      
            if (!Uri.TryCreate(sprofile.AbsoluteUri.TrimEnd('/') + @"/../..", UriKind.Absolute, out sprofile))
            {
                return null;
            }

            return sprofile;
        }

        public static string GetProfileName(string profilePath)
        {
            // An empty profile path yields null rather than an exception.
            if (String.IsNullOrEmpty(profilePath))
                return null;

            // Takes the last path segment without its extension, so "C:\Profiles\App\App.profile"
            // gives "App"; a path ending in a separator gives an empty string, which LoadProfile
            // rejects.
            return Path.GetFileNameWithoutExtension(profilePath);
        }

        public RadeProfile LoadProfile(string fileName)
        {
            var profileUri = GetProfileUri(fileName);
            var appName = GetProfileName(fileName);

            // Both values must be usable before the reader runs; a null, empty or relative path
            // stops here.
            if (profileUri == null || String.IsNullOrEmpty(appName))
            {
                throw new ArgumentException(LocalizedStrings.InvalidProfilePath(fileName), "fileName");
            }

            RadeProfile profile = new RadeProfile() { Name = appName };

            foreach (Obrotro.Streaming.Profiles.App app in Obrotro.Streaming.Profiles.ProfileReader.ReadProfileApps(profileUri,appName))
            {
                profile.Apps.Add(ToRadeProfileApp(app));
            }

            return profile;
        }

        private static RadeProfileApp ToRadeProfileApp(Obrotro.Streaming.Profiles.App app)
        {
            RadeProfileApp radeApp = new RadeProfileApp()
            {
                Name = app.Name,
                DefaultIcon = app.DefaultIcon
            };

            // Each byte array is added by reference, so the new app and the source app hold the
            // same icon arrays.
            foreach (byte[] icon in app.Icons)
            {
                radeApp.Icons.Add(icon);
            }

            foreach (Obrotro.Streaming.Profiles.FileType fileType in app.FileTypes)
            {
                radeApp.FileTypeAssociations.Add(ToRadeProfileFileTypeAssociation(fileType));
            }

            return radeApp;
        }

        private static RadeProfileFileTypeAssociation ToRadeProfileFileTypeAssociation(Obrotro.Streaming.Profiles.FileType fileType)
        {
            RadeProfileFileTypeAssociation fta = new RadeProfileFileTypeAssociation()
            {
                Name = fileType.Name,
                Description = fileType.Description
            };

            foreach (string executable in fileType.Executables)
            {
                fta.Executables.Add(executable);
            }

            foreach (string extension in fileType.Extensions)
            {
                fta.Extensions.Add(extension);
            }

            foreach (string mimeType in fileType.MimeTypes)
            {
                fta.MimeTypes.Add(mimeType);
            }

            return fta;
        }
    }
}
