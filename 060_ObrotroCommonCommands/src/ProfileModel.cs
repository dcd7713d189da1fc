/*
 * Collects the applications from one or more profiles into the model's list. Each loaded app is
 * converted into a CtxProfileApplication with its icons and file-type associations. Profiles are
 * loaded through the static StreamItf loader. A profile that fails to load is recorded as an error
 * and adds no entries, and the remaining locations are still processed.
 */
using System;
using Obrotro.Common.Commands.Data;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;

using CdfStream = Obrotro.Streaming;

namespace Obrotro.Common.Commands
{
    internal class ProfileModel : BaseModel<CtxProfileApplication>
    {
        /// <summary>
        /// This field is static and not readonly, so all instances share one loader and another
        /// implementation can be assigned in its place.
        /// </summary>
        internal static IRadeProfileServices StreamItf = new RadeProfileServices();

        internal void GetProfile(string[] profileLocations)
        {
            if (profileLocations == null)
            {
                throw new ArgumentNullException("profileLocations");
            }

            foreach (var profileLocation in profileLocations)
            {
                // GetProfileApps is an iterator, so the profile load and any error reporting run
                // only when the sequence is enumerated.
                this.AddRange(this.GetProfileApps(profileLocation));
            }
        }

        private IEnumerable<CtxProfileApplication> GetProfileApps(string profileLocation)
        {
            RadeProfile profile = null;

            // The load is kept in its own try block because C# does not allow yield return inside
            // a try that has a catch clause. The yields therefore come after it.
            try
            {
                profile = ProfileModel.StreamItf.LoadProfile(profileLocation);
            }
            catch (Exception e)
            {
                // The exception's message is appended to the localized text, and the location is
                // recorded with the error.
                this.AddError(LocalizedStrings.ErrorReadingProfile(profileLocation) + ": " + e.Message, "LoadProfile", profileLocation);
            }

            if (profile != null)
            {
                foreach (var app in profile.Apps)
                {
                    yield return ToProfileApplication(app);
                }
            }
        }

        private static CtxProfileApplication ToProfileApplication(RadeProfileApp app)
        {
            // ToArray materializes the icons and file types immediately. Each icon is converted
            // separately by IconModel.ToIconStream.
            var profileApplication = new CtxProfileApplication
            {
                ProgramName = app.Name,
                DefaultIcon = IconModel.ToIconStream(app.DefaultIcon),
                Icons = app.Icons.Select(icon =>
                    {
                        return IconModel.ToIconStream(icon);
                    }).ToArray<CtxIcon>(),
                FileTypes = app.FileTypeAssociations.Select(ft =>
                {
                    return ToProfileFileType(ft);
                }).ToArray()
            };

            return profileApplication;
        }

        private static ProfileFileType ToProfileFileType(RadeProfileFileTypeAssociation ft)
        {
            return new ProfileFileType
            {
                FileTypeName = ft.Name,
                Description = ft.Description,
                Extensions = ft.Extensions.ToArray(),
                MimeTypes = ft.MimeTypes.ToArray(),
                Executables = ft.Executables.ToArray()
            };
        }
    }
}
