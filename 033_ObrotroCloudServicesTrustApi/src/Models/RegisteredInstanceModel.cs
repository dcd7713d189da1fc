/*
 * One item of AllRegisteredInstancesGetResultModel: customer, service and instance, with an
 * optional last update time.
 */
using System;

namespace Obrotro.CloudServices.Trust.Api.Models
{
    public sealed class RegisteredInstanceModel
    {
        public string Customer { get; set; }

        public string Service { get; set; }

        public string Instance { get; set; }

        public DateTime? UpdatedDate { get; set; }
    }
}
