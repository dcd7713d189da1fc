/*
 * Loads a profile into a RadeProfile. The path is turned into a folder URI and a name, the apps
 * are read through ProfileReader, and each app and its file types are copied into Rade objects.
 * The static helpers return null for unusable input, and LoadProfile turns that into an
 * ArgumentException.
 */
namespace Obrotro.Common.Commands
{
    using System;
    using System.IO;

    internal sealed class RadeProfileServices : IRadeProfileServices
    {
        public static Uri GetProfileUri(string profilePath)
        {
            if (string.IsNullOrEmpty(profilePath))
            {
                return null;
            }

            Uri profileUri;
            // Only absolute paths or URIs pass this check; a relative name such as Word.profile
            // yields null.
            if (!Uri.TryCreate(profilePath, UriKind.Absolute, out profileUri))
            {
                return null;
            }

            // Ensure the profile location has no trailing slash, then back out two directory names.
            if (!Uri.TryCreate(profileUri.AbsoluteUri.TrimEnd('/') + "/../..", UriKind.Absolute, out profileUri))
            {
                return null;
            }

            return profileUri;
        }

        public static string GetProfileName(string profilePath)
        {
            if (string.IsNullOrEmpty(profilePath))
            {
                return null;
            }

            // Word.profile yields Word; a path ending in a separator yields an empty name, which
            // LoadProfile rejects.
            return Path.GetFileNameWithoutExtension(profilePath);
        }

        #region IRadeProfileService members
        public RadeProfile LoadProfile(string fileName)
        {
            var profileUri = GetProfileUri(fileName);
            var profileName = GetProfileName(fileName);
            // Both values come from the same input, so a bad path fails here before any profile
            // data is read.
            if (profileUri == null || string.IsNullOrEmpty(profileName))
            {
                throw new ArgumentException(LocalizedStrings.InvalidProfilePath(fileName), "fileName");
            }

            var result = new RadeProfile
            {
                Name = profileName,
            };

            // Apps are added in the order ProfileReader yields them.
            foreach (var app in Obrotro.Streaming.Profiles.ProfileReader.ReadProfileApps(profileUri, profileName))
            {
                result.Apps.Add(ToRadeProfileApp(app));
            }

            return result;
        }

        /// <summary>
        /// Copies the name and default icon, then adds each icon and each converted file type to
        /// the new app's collections.
        /// </summary>
        private static RadeProfileApp ToRadeProfileApp(Obrotro.Streaming.Profiles.App app)
        {
            var radeProfileApp = new RadeProfileApp
            {
                Name = app.Name,
                DefaultIcon = app.DefaultIcon,
            };

            foreach (var iconData in app.Icons)
            {
                radeProfileApp.Icons.Add(iconData);
            }

            foreach (var fileType in app.FileTypes)
            {
                radeProfileApp.FileTypeAssociations.Add(ToRadeProfileFileTypeAssociation(fileType));
            }

            return radeProfileApp;
        }

        /// <summary>
        /// Copies the name and description, then each executable, extension and MIME type into the
        /// association.
        /// </summary>
        private static RadeProfileFileTypeAssociation ToRadeProfileFileTypeAssociation(Obrotro.Streaming.Profiles.FileType fileType)
        {
            var association = new RadeProfileFileTypeAssociation
            {
                Name = fileType.Name,
                Description = fileType.Description
            };

            foreach (var executable in fileType.Executables)
            {
                association.Executables.Add(executable);
            }

            foreach (var extension in fileType.Extensions)
            {
                association.Extensions.Add(extension);
            }

            foreach (var mimeType in fileType.MimeTypes)
            {
                association.MimeTypes.Add(mimeType);
            }

            return association;
        }
        #endregion
    }
}
