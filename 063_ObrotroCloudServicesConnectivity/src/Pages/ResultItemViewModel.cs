/*
 * Turns one connectivity check result, either a local ConnectivityCheckResult or a remote
 * ConnectivityCheckResultModel, into a row for the results list. Each property keeps its value in
 * the ObservableBase Get/Set store, keyed by the property expression.
 */
using System;
using System.CodeDom.Compiler;
using Obrotro.CloudServices.ConnectivityCheck.Contracts.Models;

namespace Obrotro.CloudServices.ConnectivityCheck.Shared.UI.Pages
{
    /// <summary>
    /// This view model is shared between the standalone connectivity tool and the trust setup wizard.
    /// </summary>
    public class ResultItemViewModel:ObservableBase
    {
        /// <summary>
        /// Only Uri, IsSuccess, Description and Target are filled from a local result; Name, Label,
        /// IsConnectivity and IsProviderConnectivity keep their defaults.
        /// </summary>
        public ResultItemViewModel(ConnectivityCheckResult fromResult)
        {
            if (fromResult == null)
            {
                throw new ArgumentNullException(nameof(fromResult));
            }
            
            // The result's Label, not a separate address, becomes Uri.
            Uri = fromResult.Label;
            IsSuccess = fromResult.IsSuccess;
            Description = fromResult.Explanation.Description;
            // A null Target is stored as an empty string, so readers of this property never get
            // null.
            Target = fromResult.Target ?? string.Empty;
        }
        public ResultItemViewModel(ConnectivityCheckResultModel fromRemoteResult)
        {
            if (fromRemoteResult == null)
            {
                throw new ArgumentNullException(nameof(fromRemoteResult));
            }

            // The remote model's Provider becomes Name, while its Label fills both Label and Uri.
            Name = fromRemoteResult.Provider;
            Label = fromRemoteResult.Label;
            Uri = fromRemoteResult.Label;
            IsSuccess = fromRemoteResult.IsSuccess;
            Description = fromRemoteResult.Description;
            Target = fromRemoteResult.Target ?? string.Empty;
            IsConnectivity = fromRemoteResult.IsConnectivity;
            IsProviderConnectivity = fromRemoteResult.IsProviderConnectivity;
        }
        
        /// <summary>
        /// Each accessor reads and writes the base-class store under its own property's name, not
        /// through a backing field.
        /// </summary>
        public string Uri { get => Get(() => Uri); set => Set(() => Uri, value); }
        public bool IsSuccess { get => Get(() => IsSuccess); set => Set(() => IsSuccess, value); }
        public string Description { get => Get(() => Description); set => Set(() => Description, value); }
        public string Target { get => Get(() => Target); set => Set(() => Target, value); }
        public string Name { get => Get(() => Name); set => Set(() => Name, value); }
        public string Label { get => Get(() => Label); set => Set(() => Label, value); }
        public bool IsConnectivity { get => Get(() => IsConnectivity); set => Set(() => IsConnectivity, value); }
        public bool IsProviderConnectivity { get => Get(() => IsProviderConnectivity); set => Set(() => IsProviderConnectivity, value); }
    }
}
