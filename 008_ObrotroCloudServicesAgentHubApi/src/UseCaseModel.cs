/*
 * Defines the use-case payloads. A connector use case has a name, a ConnectorUseCaseType and a
 * list of providers. A customer's use cases are a list of plain names, and optional use cases are
 * named items. Each kind has a collection wrapper. The two create-return models pair a result
 * model with an HttpStatusCode, so the outcome status travels with the model.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class ConnectorUseCaseModel
    {
        [Required]
        [Sanitize]
        [ShortString]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Required on a non-nullable enum never fails, so an omitted Type arrives as the enum's
        /// default value.
        /// </summary>
        [Required]
        public ConnectorUseCaseType Type
        {
            get;
            set;
        }

        /// <summary>
        /// Required rejects a null Providers array, and the Collection attribute also applies to
        /// it.
        /// </summary>
        [Required]
        [Collection]
        public string[] Providers
        {
            get;
            set;
        }

        /// <summary>
        /// The sample is a Base use case named test that lists ten provider names in alphabetical
        /// order.
        /// </summary>
        internal static ConnectorUseCaseModel Sample =>
            new ConnectorUseCaseModel
            {
                Name = "test",
                Type = ConnectorUseCaseType.Base,
                Providers = new[] { "core-platform",
                                    "edge-service",
                                    "forward-proxy-service",
                                    "logger-service",
                                    "ngs-provider",
                                    "platform-service",
                                    "push-messages-service",
                                    "reverse-proxy-service",
                                    "status-report-service",
                                    "ui-service" },
            };
    }

    /// <summary>
    /// Pairs a connector use case with an HttpStatusCode; its Sample is public, unlike the internal
    /// samples of the plain models.
    /// </summary>
    public sealed class ConnectorUseCasesCreateReturnModel
    {
        public ConnectorUseCaseModel Model { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        public static ConnectorUseCasesCreateReturnModel Sample => new ConnectorUseCasesCreateReturnModel
        {
            Model = ConnectorUseCaseModel.Sample,
            StatusCode = HttpStatusCode.OK
        };
    }

    public sealed class ConnectorUseCasesModel
    {
        [Required]
        [Collection]
        public IEnumerable<ConnectorUseCaseModel> Items { get; set; }

        internal static ConnectorUseCasesModel Sample =>
            new ConnectorUseCasesModel
            {
                Items = new[] { ConnectorUseCaseModel.Sample },
            };
    }

    /// <summary>
    /// Same shape as the connector return model, but it wraps a CustomerUseCasesModel.
    /// </summary>
    public sealed class CustomerUseCasesCreateReturnModel
    {
        public CustomerUseCasesModel Model { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        public static CustomerUseCasesCreateReturnModel Sample => new CustomerUseCasesCreateReturnModel
        {
            Model = CustomerUseCasesModel.Sample,
            StatusCode = HttpStatusCode.OK
        };
    }

    public sealed class CustomerUseCasesModel
    {
        /// <summary>
        /// Items are bare use-case names; the sample holds useCaseA and useCaseB.
        /// </summary>
        [Required]
        [Collection]
        public IEnumerable<string> Items { get; set; }

        internal static CustomerUseCasesModel Sample =>
            new CustomerUseCasesModel
            {
                Items = new[]
                {
                    "useCaseA",
                    "useCaseB"
                },
            };
    }

    /// <summary>
    /// Carries only a required, sanitized short Name; OptionalUseCasesModel wraps a required
    /// collection of these.
    /// </summary>
    public sealed class OptionalUseCaseModel
    {
        [Required]
        [Sanitize]
        [ShortString]
        public string Name
        {
            get;
            set;
        }

        internal static OptionalUseCaseModel Sample =>
            new OptionalUseCaseModel
            {
                Name = "test",
            };
    }

    public sealed class OptionalUseCasesModel
    {
        [Required]
        [Collection]
        public IEnumerable<OptionalUseCaseModel> Items { get; set; }

        internal static OptionalUseCasesModel Sample =>
            new OptionalUseCasesModel
            {
                Items = new[] { OptionalUseCaseModel.Sample },
            };
    }
}
