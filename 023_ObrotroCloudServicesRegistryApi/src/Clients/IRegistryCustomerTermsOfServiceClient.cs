/*
 * Declares a disposable client contract for terms-of-service agreements at two levels. Customer
 * agreements are read and deleted by reseller id, and created or set from an agreement model. A
 * single master agreement is read and set without any id. Every call is asynchronous and takes an
 * optional cancellation token.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AspNetCore.ApiClient;
using Obrotro.CloudServices.Registry.Api.Models;

namespace Obrotro.CloudServices.Registry.Api.Clients
{
    public interface IRegistryCustomerTermsOfServiceClient : IDisposable
    {
        //customer ToS agreement
        Task<MasterTermsOfServiceModel> GetCustomerTermsOfService(string resellerId, CancellationToken token = default);
        /// <summary>
        /// Create and Set both take and return TermsOfServiceAgreementModel, while the customer Get
        /// above returns MasterTermsOfServiceModel.
        /// </summary>
        Task<TermsOfServiceAgreementModel> CreateCustomerTermsOfService(TermsOfServiceAgreementModel model, CancellationToken token = default);
        Task<TermsOfServiceAgreementModel> SetCustomerTermsOfService(TermsOfServiceAgreementModel model, CancellationToken token = default);
        Task DeleteCustomerTermsOfService(string resellerId, CancellationToken token = default);

        //master ToS agreement
        Task<MasterTermsOfServiceModel> GetMasterTermsOfService(CancellationToken token = default);
        Task<MasterTermsOfServiceModel> SetMasterTermsOfService(MasterTermsOfServiceModel model, CancellationToken token = default);
    }
}
