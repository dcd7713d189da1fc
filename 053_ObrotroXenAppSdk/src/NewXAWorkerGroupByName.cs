namespace Obrotro.XenApp.Sdk
{ 
        using System; 
        using System.Linq;
        using System.CodeDom.Compiler;
        using System.Collections.Generic;
        using System.Management.Automation;
        using System.Management.Automation.Runspaces;
        using Obrotro.Management.Automation;
        using Obrotro.XenApp.Commands;
        
        
        /// <summary>
        /// Class NewXAWorkerGroupByName.
        /// Implements the <see cref="Obrotro.Management.Automation.ShouldProcessCommandGeneratorBase" />
        /// Implements the <see cref="Obrotro.Management.Automation.ICommandGenerator{Obrotro.XenApp.Commands.XAWorkerGroup}" />
        /// </summary>
        /// <seealso cref="Obrotro.Management.Automation.ShouldProcessCommandGeneratorBase" />
        /// <seealso cref="Obrotro.Management.Automation.ICommandGenerator{Obrotro.XenApp.Commands.XAWorkerGroup}" />
        [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
        public class NewXAWorkerGroupByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAWorkerGroup>
        {
            #region Constructor(s)
            
            /// <summary>
            /// Initializes a new instance of the <see cref="NewXAWorkerGroupByName"/> class.
            /// </summary>
            public NewXAWorkerGroupByName
            (string WorkerGroupName)
            {
                this.WorkerGroupName = WorkerGroupName;
            }
            #endregion Constructor(s)
            #region Parameter Properties
            
            private string _WorkerGroupName;
            
            private bool _WorkerGroupName_set = false;
            
            /// <summary>
            /// Specifies the unique name for the worker group to create.
            /// </summary>
            public string WorkerGroupName
            {
                get 
                {
                    return _WorkerGroupName;
                }
                set
                {
                    _WorkerGroupName_set = true;
                    _WorkerGroupName = value;
                }
            }
            
            private string _Description;
            
            private bool _Description_set = false;
            
            /// <summary>
            /// Specifies a description for this worker group. To specify a description that includes white space or special characters, enclose the new display name in double quotation marks. If omitted, no description is set.
            /// </summary>
            public string Description
            {
                get 
                {
                    return _Description;
                }
                set
                {
                    _Description_set = true;
                    _Description = value;
                }
            }
            
            private string _FolderPath;
            
            private bool _FolderPath_set = false;
            
            /// <summary>
            /// Specifies the worker group's directory in Configuration Logging Service ('/' is the top-level directory). If omitted, the default of '/' is used.
            /// </summary>
            public string FolderPath
            {
                get 
                {
                    return _FolderPath;
                }
                set
                {
                    _FolderPath_set = true;
                    _FolderPath = value;
                }
            }
            
            private string[] _ServerNames;
            
            private bool _ServerNames_set = false;
            
            /// <summary>
            /// Specifies the worker machine by name. For XenApp, provide the name of a ready-to-use XenApp server. For Controller, provide the name of a valid Desktop Delivery controller.
            /// </summary>
            public string[] ServerNames
            {
                get 
                {
                    return _ServerNames;
                }
                set
                {
                    _ServerNames_set = true;
                    _ServerNames = value;
                }
            }
            
            private string[] _ServerGroups;
            
            private bool _ServerGroups_set = false;
            
            /// <summary>
            /// Specifies the server group to use when adding specified worker machines.
            /// </summary>
            public string[] ServerGroups
            {
                get 
                {
                    return _ServerGroups;
                }
                set
                {
                    _ServerGroups_set = true;
                    _ServerGroups = value;
                }
            }
            
            private string[] _OUs;
            
            private bool _OUs_set = false;
            
            /// <summary>
            /// Specifies the organizational unit containing a server group to use when adding specified worker machines.
            /// </summary>
            public string[] OUs
            {
                get 
                {
                    return _OUs;
                }
                set
                {
                    _OUs_set = true;
                    _OUs = value;
                }
            }
            
            private PSCredential _Credential;
            
            private bool _Credential_set = false;
            
            /// <summary>
            /// Specifies the DDC Administrator account to use when discovering the controller (' -ServerGroup' or 'OU' parameters only). You can use 'Get-Credential' cmdlet to generate this credential.  Built-in Farm Administrators use the credentials assigned to their accounts. Custom Farm Administrators that do not have this credential specified use the credential assigned to the account under which Delivery Management Service is running.
            /// </summary>
            public PSCredential Credential
            {
                get 
                {
                    return _Credential;
                }
                set
                {
                    _Credential_set = true;
                    _Credential = value;
                }
            }
            #endregion Parameter Properties
            
            #region Methods
            /// <summary>
            /// The Command that will be executed when this command runs.
            /// </summary>
            public override Command Command
            {
                get 
                {
                    var results = new Command("New-XAWorkerGroup");
                    
                    if (this._WorkerGroupName_set)
                    {
                        results.Parameters.Add("WorkerGroupName", WorkerGroupName);
                    }
                    if (this._Description_set)
                    {
                        results.Parameters.Add("Description", Description);
                    }
                    if (this._FolderPath_set)
                    {
                        results.Parameters.Add("FolderPath", FolderPath);
                    }
                    if (this._ServerNames_set)
                    {
                        results.Parameters.Add("ServerNames", ServerNames);
                    }
                    if (this._ServerGroups_set)
                    {
                        results.Parameters.Add("ServerGroups", ServerGroups);
                    }
                    if (this._OUs_set)
                    {
                        results.Parameters.Add("OUs", OUs);
                    }
                    if (this._Credential_set)
                    {
                        results.Parameters.Add("Credential", Credential);
                    }
                    
                    AddCommonParameters(results);
                    return results;
                }
            }
            #endregion Methods
            #region Output Type Handling
            
            /// <summary>
            /// Parses the output from the command and returns the strongly typed objects corresponding to this command.
            /// </summary>
            /// <param name="results">The output from this command execution.</param>
            /// <returns>A enumeration of the returned <see cref="Obrotro.XenApp.Commands.XAWorkerGroup"/> objects.</returns>
            public IEnumerable<XAWorkerGroup> ParseResult(IEnumerable<PSObject> results)
            {
                {
                    foreach (var psObj in results ?? Enumerable.Empty<PSObject>())
                    {
                        var curObj = psObj.ConvertTo<XAWorkerGroup>();
                        if (curObj != null) yield return curObj;
                    }
                    yield break;
                }
            }
            #endregion Output Type Handling
        }
}
