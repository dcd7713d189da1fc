/*
 * Loads application profiles from one or more locations and gathers their applications into this
 * model. GetProfile passes each location to GetProfileApps and adds the converted applications to
 * the model. A profile that fails to load is recorded as an error on the model's handler, and the
 * other locations are still read. GetProfileAppResults then returns the collected items together
 * with those errors.
 */
using System;
using System.Collections.Generic;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    internal class ProfileModel : TraceModel<XAProfileApplication>
    {
        public ProfileModel(string msg) : base(msg)
        {
        }

        public GetProfileAppResults GetProfileAppResults
        {
            // A new results object is built on each read, so it reflects the items and errors
            // collected so far.
            get { return new GetProfileAppResults { Apps = Items, ErrorItems = Handler.Errors }; }
        }

        internal void GetProfile(string[] profileLocations)
        {
            if (profileLocations == null)
            {
                throw new ArgumentNullException("profileLocations");
            }
            foreach (string profileLocation in profileLocations)
            {
                AddRange(GetProfileApps(profileLocation, this));
            }
        }

        /// <summary>
        /// This is an iterator, so the profile is loaded only when the sequence is enumerated. A
        /// load failure gives an empty sequence instead of throwing.
        /// </summary>
        internal static IEnumerable<XAProfileApplication> GetProfileApps(string profileLocation, TraceModelBase model)
        {
            RadeProfile profile = null;
            try
            {
                profile = ImaInterop.RadeProfileServices.LoadProfile(profileLocation);
            }
            catch (Exception e)
            {
                LocalTrace.TraceError(e.Message);
                model.Handler.AddError(LocalizedStrings.ErrorReadingProfile(profileLocation) + ": " + e.Message,
                                       "LoadProfile", IMAResult.Failure, profileLocation);
            }
            // The profile stays null after a caught load failure, so that location adds no
            // applications.
            if (profile != null)
            {
                foreach (RadeProfileApp profApp in profile.Apps)
                {
                    yield return MiscConverter.ToXAProfileApplication(profApp);
                }
            }
        }
    }
}
