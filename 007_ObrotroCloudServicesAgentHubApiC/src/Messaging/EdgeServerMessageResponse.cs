/*
 * Returns bootstrapper, components and prerequisites versions with a bootstrapper-outdated flag,
 * information and address format, the message id, type and state, active feature names and retry
 * information.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

using System;
using System.Collections.Generic;

public sealed class EdgeServerMessageResponse
{
    public string BootstrapperVersion { get; set; }
    
    public bool BootstrapperVersionOutdated { get; set; }
    
    public string ComponentsVersion { get; set; }
    
    public string PrerequisitesVersion { get; set; }
    
    public string Information { get; set; }
    
    public string ServiceAddressFormat { get; set; }
    
    public Guid? MessageId { get; set; }
    
    /// <summary>
    /// Type and state are nullable here, unlike in EdgeServerMessageModel.
    /// </summary>
    public MessageType? Type { get; set; }
        
    public MessageState? State { get; set; }
    
    public IList<string> ActiveFeatures { get; set; }
    
    public RetryInformation RetryInformation { get; set; } 
}
