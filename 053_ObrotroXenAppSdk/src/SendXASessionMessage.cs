using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Collections;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
    #region SendXASessionMessageByServerName

    /// <summary>
    /// Implements the Obrotro.XenApp.Sdk#SendXASessionMessageByServerName cmdlet.
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class SendXASessionMessageByServerName
    	: ShouldProcessCommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<PSObject>
    {
        /// <summary>
        /// Creates an instance of the SendXASessionMessageByServerName class.
        /// </summary>
        public SendXASessionMessageByServerName(
        int[] SessionId, 
        string MessageBody)
        {
            this.SessionId = SessionId;
            this.MessageBody = MessageBody;
        }

        private string _ServerName;
        private bool _ServerName_set;
        /// <summary>
        /// Sets the server name to filter results.
        /// </summary>
        public string ServerName
        {
            set
            {
                _ServerName_set = true;
                _ServerName = value;
            }
            get
            {
                return _ServerName;
            }
        }

        private int[] _SessionId;
        private bool _SessionId_set;
        /// <summary>
        /// Sets the session ID to return specific session.
        /// </summary>
        public int[] SessionId
        {
            set
            {
                _SessionId_set = true;
                _SessionId = value;
            }
            get
            {
                return _SessionId;
            }
        }

        private string _MessageTitle;
        private bool _MessageTitle_set;
        /// <summary>
        /// Sets the message title.
        /// </summary>
        public string MessageTitle
        {
            set
            {
                _MessageTitle_set = true;
                _MessageTitle = value;
            }
            get
            {
                return _MessageTitle;
            }
        }

        private string _MessageBody;
        private bool _MessageBody_set;
        /// <summary>
        /// Sets the message body.
        /// </summary>
        public string MessageBody
        {
            set
            {
                _MessageBody_set = true;
                _MessageBody = value;
            }
            get
            {
                return _MessageBody;
            }
        }

        private Obrotro.XenApp.Commands.MessageBoxIcon _MessageBoxIcon;
        private bool _MessageBoxIcon_set;
        /// <summary>
        /// Sets the Icon to display on message window.
        /// </summary>
        public Obrotro.XenApp.Commands.MessageBoxIcon MessageBoxIcon
        {
            set
            {
                _MessageBoxIcon_set = true;
                _MessageBoxIcon = value;
            }
            get
            {
                return _MessageBoxIcon;
            }
        }

        private int _Timeout;
        private bool _Timeout_set;
        /// <summary>
        /// Sets the amount of time to keep this message box on the user's screen. Valid values are between over 0 seconds. 
        /// </summary>
        public int Timeout
        {
            set
            {
                _Timeout_set = true;
                _Timeout = value;
            }
            get
            {
                return _Timeout;
            }
        }

        /// <summary>
        /// Returns the runspace Command that'll execute the cmdlet.
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                Command command = new Command("Send-XASessionMessage");

                if (_ServerName_set)
                {
                    command.Parameters.Add("ServerName", ServerName);
                }

                if (_SessionId_set)
                {
                    command.Parameters.Add("SessionId", SessionId);
                }

                if (_MessageTitle_set)
                {
                    command.Parameters.Add("MessageTitle", MessageTitle);
                }

                if (_MessageBody_set)
                {
                    command.Parameters.Add("MessageBody", MessageBody);
                }

                if (_MessageBoxIcon_set)
                {
                    command.Parameters.Add("MessageBoxIcon", MessageBoxIcon.ToString());
                }

                if (_Timeout_set)
                {
                    command.Parameters.Add("Timeout", Timeout);
                }


                AddCommonParameters ( command );

                return command;
            }
        }

        /// <summary>
        /// Returns the results of the Obrotro.XenApp.Sdk#SendXASessionMessageByServerName command.
        /// </summary>
        /// <param name="results">The results to parse</param>
        /// <returns>An IEnumerable<PSObject> that contains the results.</returns>
        public IEnumerable<PSObject> ParseResult(IEnumerable<PSObject> results)
        {
            return (results);
        }
        
    }

    #endregion
    #region SendXASessionMessageByObject

    /// <summary>
    /// Implements the Obrotro.XenApp.Sdk#SendXASessionMessageByObject cmdlet.
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class SendXASessionMessageByObject
    	: ShouldProcessCommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<PSObject>
    {
        /// <summary>
        /// Creates an instance of the SendXASessionMessageByObject class.
        /// </summary>
        public SendXASessionMessageByObject(
        string MessageBody)
        {
            this.MessageBody = MessageBody;
        }

        private Obrotro.XenApp.Commands.XASession[] _InputObject;
        private bool _InputObject_set;
        /// <summary>
        /// Sets the Obrotro XenApp session object to filter query.
        /// </summary>
        public Obrotro.XenApp.Commands.XASession[] InputObject
        {
            set
            {
                _InputObject_set = true;
                _InputObject = value;
            }
            get
            {
                return _InputObject;
            }
        }

        private string _MessageTitle;
        private bool _MessageTitle_set;
        /// <summary>
        /// Sets the message title.
        /// </summary>
        public string MessageTitle
        {
            set
            {
                _MessageTitle_set = true;
                _MessageTitle = value;
            }
            get
            {
                return _MessageTitle;
            }
        }

        private string _MessageBody;
        private bool _MessageBody_set;
        /// <summary>
        /// Sets the message body.
        /// </summary>
        public string MessageBody
        {
            set
            {
                _MessageBody_set = true;
                _MessageBody = value;
            }
            get
            {
                return _MessageBody;
            }
        }

        private Obrotro.XenApp.Commands.MessageBoxIcon _MessageBoxIcon;
        private bool _MessageBoxIcon_set;
        /// <summary>
        /// Sets the Icon to display on message window.
        /// </summary>
        public Obrotro.XenApp.Commands.MessageBoxIcon MessageBoxIcon
        {
            set
            {
                _MessageBoxIcon_set = true;
                _MessageBoxIcon = value;
            }
            get
            {
                return _MessageBoxIcon;
            }
        }

        private int _Timeout;
        private bool _Timeout_set;
        /// <summary>
        /// Sets the amount of time to keep this message box on the user's screen. Valid values are between over 0 seconds. 
        /// </summary>
        public int Timeout
        {
            set
            {
                _Timeout_set = true;
                _Timeout = value;
            }
            get
            {
                return _Timeout;
            }
        }

        /// <summary>
        /// Returns the runspace Command that'll execute the cmdlet.
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                Command command = new Command("Send-XASessionMessage");

                if (_InputObject_set)
                {
                    command.Parameters.Add("InputObject", InputObject);
                }

                if (_MessageTitle_set)
                {
                    command.Parameters.Add("MessageTitle", MessageTitle);
                }

                if (_MessageBody_set)
                {
                    command.Parameters.Add("MessageBody", MessageBody);
                }

                if (_MessageBoxIcon_set)
                {
                    command.Parameters.Add("MessageBoxIcon", MessageBoxIcon.ToString());
                }

                if (_Timeout_set)
                {
                    command.Parameters.Add("Timeout", Timeout);
                }


                AddCommonParameters ( command );

                return command;
            }
        }

        /// <summary>
        /// Returns the results of the Obrotro.XenApp.Sdk#SendXASessionMessageByObject command.
        /// </summary>
        /// <param name="results">The results to parse</param>
        /// <returns>An IEnumerable<PSObject> that contains the results.</returns>
        public IEnumerable<PSObject> ParseResult(IEnumerable<PSObject> results)
        {
            return (results);
        }
        
    }

    #endregion
}
