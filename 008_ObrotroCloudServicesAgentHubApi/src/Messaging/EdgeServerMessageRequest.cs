/*
 * Models the report an edge server sends in: its bootstrapper, components and prerequisites
 * versions, its identity (EdgeServerId, WindowsSid), environment and MSI products, plus an
 * optional MessageId and Status. Only EdgeServerId is required. WindowsSid is checked by pattern
 * only when it has a value, because RegularExpression lets null and empty through.
 * ImmediateUpgrade defaults to false.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api.Messaging
{
    public sealed class EdgeServerMessageRequest
    {
        public string BootstrapperVersion
        {
            get;
            set;
        }

        public string ComponentsVersion
        {
            get;
            set;
        }

        public string PrerequisitesVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Required rejects a null or empty id, and GuidDataType also constrains its format.
        /// </summary>
        [Required]
        [GuidDataType]
        public string EdgeServerId
        {
            get;
            set;
        }

        /// <summary>
        /// Environment
        /// </summary>
        public EnvironmentInfo Environment { get; set; }

        public string Information
        {
            get;
            set;
        }

        public string ServiceAddressFormat
        {
            get;
            set;
        }

        /// <summary>
        /// Accepts only SIDs that begin S-1-5-21 and then have exactly four dash-separated decimal
        /// groups. For example, the sample has three 10-digit groups and a final 1001.
        /// </summary>
        [RegularExpression(@"^S-1-5-21(?:-\d+){3}-\d+$")]
        public string WindowsSid
        {
            get; set;
        }

        public Guid? MessageId { get; set; }
        public EdgeServerMessageStatus? Status { get; set; }

        public TimeSpan? LocalDateTimeOffset { get; set; }

        public IList<EdgeServerMsiProductModel> MsiProducts { get; set; }

        /// <summary>
        /// Force agent components upgrade immediately
        /// </summary>
        public bool ImmediateUpgrade { get; set; } = false;
        /// <summary>
        /// EdgeServerId and MessageId come from Guid.NewGuid, and LocalDateTimeOffset comes from
        /// the running machine's current offset, so each read of Sample returns different values.
        /// </summary>
        internal static EdgeServerMessageRequest Sample => new EdgeServerMessageRequest
        {
            EdgeServerId = Guid.NewGuid().ToString(),
            Information = "null",
            WindowsSid = "S-1-5-21-1000000000-2000000000-3000000000-1001",
            MessageId = Guid.NewGuid(),
            Status = EdgeServerMessageStatus.Succeeded,
            LocalDateTimeOffset = DateTimeOffset.Now.Offset,
            MsiProducts = new List<EdgeServerMsiProductModel> { EdgeServerMsiProductModel.Sample },
            Environment = EnvironmentInfo.Sample,
            ImmediateUpgrade = false,
        };
    }
}
