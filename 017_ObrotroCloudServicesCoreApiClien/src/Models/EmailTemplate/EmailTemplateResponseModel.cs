namespace Obrotro.CloudServices.Core.ApiClient.Models.EmailTemplate
{
    /// <summary>
    /// Identifies an email template by name, locale and id. The same name can be returned once per
    /// locale.
    /// </summary>
    public sealed class EmailTemplateResponseModel
    {
        /// <summary>
        /// Gets or sets the email template name.
        /// </summary>
        /// <value>
        /// The email template name.
        /// </value>
        public string TemplateName { get; set; }
        /// <summary>
        /// Gets or sets the email template locale.
        /// </summary>
        /// <value>
        /// The email template locale.
        /// </value>
        public string Locale { get; set; }
        /// <summary>
        /// Gets or sets the email template id.
        /// </summary>
        /// <value>
        /// The email template Id.
        /// </value>
        public string TemplateId { get; set; }
    }
}
