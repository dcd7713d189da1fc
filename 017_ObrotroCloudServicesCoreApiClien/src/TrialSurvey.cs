/*
 * Trial survey models share a base of locale, template and tags; the create and result shapes add
 * ServiceName while the update shape adds nothing, so a service name cannot travel in an update.
 */
using System.Collections.Generic;
using Obrotro.CloudServices.ApiModels;

namespace Obrotro.CloudServices.Core.ApiClient
{
    public class TrialSurveyBaseApiModel
    {
        public string Locale { get; set; }

        public string SurveyTemplate { get; set; }

        public IEnumerable<TrialSurveyTagModel> SurveyTags { get; set; }
    }

    public class TrialSurveyCreateModel : TrialSurveyBaseApiModel
    {
        public string ServiceName { get; set; }
    }

    /// <summary>
    /// Binds the generic CollectionResult to TrialSurveyResultModel.
    /// </summary>
    public class TrialSurveyResultCollection : CollectionResult<TrialSurveyResultModel>
    {
    }

    public class TrialSurveyResultModel : TrialSurveyBaseApiModel
    {
        public string ServiceName { get; set; }
    }

    public class TrialSurveyTagModel
    {
        public string TagName { get; set; }

        public string DisplayName { get; set; }

        public IEnumerable<string> Values { get; set; }

        public string CustomInputValue { get; set; }
    }

    public class TrialSurveyUpdateModel : TrialSurveyBaseApiModel
    {
    }
}
