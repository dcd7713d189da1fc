/*
 * Sets the product edition on servers picked by name, wildcards allowed, or by piped server
 * objects through the base class's InputParams. BeginProcessingInternal checks once, before any
 * record, that Edition and OtherEdition agree. LoadTemplate then puts the chosen edition string on
 * TemplateServer: either OtherEdition as given or the short code for the Edition value.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Core;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">Sets the edition of a server.</para>
    /// <para type="description">The Set-XAServerEdition cmdlet sets the product edition of the specified servers.
    /// </para>
    /// <example>
    ///    <code>C:\PS>Set-XAServerEdition –Name Server1 -Edition Enterprise</code>
    ///    <para>Sets the edition of Server1 to Enterprise.</para>
    /// </example>
    /// </summary>
    [RelatedLink(typeof(GetServerCmdlet))]
    [RelatedLink(typeof(DisableServerLogOnCmdlet))]
    [Cmdlet(VerbsCommon.Set, "XAServerEdition", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    [Example(@"C:\PS>{0} –Name Server1 -Edition Enterprise", 1)]
    public class SetServerEditionCmdlet : SetServerCmdletBase
    {
        #region API Parameters
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] ServerName { get => InputParams.Name; set => InputParams.Name = value; }

        [Parameter(Mandatory = true, ParameterSetName = "ByObject", ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAServer[] InputObject { get => InputParams.InputServer; set => InputParams.InputServer = value; }

        [Parameter(Position = 1)]
        public ProductEdition? Edition { get; set; }

        [Parameter]
        [ValidateNotNullOrEmpty]
        public string OtherEdition { get; set; }

        [Parameter]
        public SwitchParameter PassThru { get => InputPassThru; set => InputPassThru = value; }
        #endregion

        #region Cmdlet Overrides

        protected override void BeginProcessingInternal()
        {
            // Rejects a call with no usable edition. Examples: neither Edition nor OtherEdition,
            // or Edition Other without OtherEdition.
            if (OtherEdition == null &&
                (!Edition.HasValue || Edition.Value == ProductEdition.Other))
                ThrowArgumentError(LocalizedStrings.EditionMustBeEntered,
                    "EditionMustBeEntered",
                    null);

            // Rejects a custom edition paired with a named one, such as Edition Standard with
            // OtherEdition; OtherEdition alone or with Edition Other passes.
            if (OtherEdition != null && Edition.HasValue && (Edition.Value != ProductEdition.Other))
                ThrowArgumentError(LocalizedStrings.InvalidOtherEdition,
                    "InvalidOtherEdition",
                    null);
        }

        protected override void LoadTemplate()
        {
            // A bound OtherEdition can't be empty, so this branch runs exactly when it was
            // supplied.
            if (!string.IsNullOrEmpty(OtherEdition))
            {
                TemplateServer.ObrotroEditionString = OtherEdition;
            }
            else
            {
                // Edition has a value other than Other here, because BeginProcessingInternal
                // required one whenever OtherEdition is absent.
                TemplateServer.ObrotroEditionString = ToEditionString(Edition.Value);
            }

        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Maps each named edition to its short code, so Enterprise gives ENT; any other value,
        /// including Other, gives null.
        /// </summary>
        private static string ToEditionString(ProductEdition edition)
        {
            switch (edition)
            {
                case ProductEdition.Standard:
                    return "STD";
                case ProductEdition.Advanced:
                    return "ADV";
                case ProductEdition.Enterprise:
                    return "ENT";
                case ProductEdition.Platinum:
                    return "PLT";
                default:
                    return null;
            }
        }

        #endregion
    }
}
