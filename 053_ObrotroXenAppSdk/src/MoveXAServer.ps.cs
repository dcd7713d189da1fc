#pragma warning disable 1591
#region
namespace Obrotro.XenApp.Sdk {
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;

    using Obrotro.Management.Automation;

    using Obrotro.XenApp.Commands;


	#region Enums
	#endregion

	#region Commands

	/***************************
     * Command Generators
     */

    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class MoveXAServerByName: ShouldProcessCommandGeneratorBase, ICommandGenerator<XAServer>
    {

		#region Constructors

		public MoveXAServerByName(String[] ServerName)
        {
            this.ServerName = ServerName;
        }
		#endregion	

        private string[] _ServerName;
        private bool _ServerName_set;

        /// <summary>
        /// <para type="description">The name of the XenApp server to move.</para>
        /// </summary>
        public string[] ServerName
        {
            get
			{
			    return this._ServerName;
			}
            set
            {
                _ServerName = value;
                this._ServerName_set = true;
            }
        }

        private string _ToFolderPath;
        private bool _ToFolderPath_set;

        /// <summary>
        /// <para type="description">The destination folder path.</para>
        /// </summary>
        public string ToFolderPath
        {
            get
			{
			    return this._ToFolderPath;
			}
            set
            {
                _ToFolderPath = value;
                this._ToFolderPath_set = true;
            }
        }

        private bool? _PassThru;
        private bool _PassThru_set;

        /// <summary>
        /// <para type="description">When specified, passes updated XAServer object to the pipeline.</para>
        /// </summary>
        public bool? PassThru
        {
            get
			{
			    return this._PassThru;
			}
            set
            {
                _PassThru = value;
                this._PassThru_set = true;
            }
        }

        public override Command Command
        {
            get
            {
                var command = new Command("Move-XAServer");

                if (_ServerName_set)
                {
                    command.Parameters.Add("ServerName", ServerName);
                }

                if (_ToFolderPath_set)
                {
                    command.Parameters.Add("ToFolderPath", ToFolderPath);
                }

                if (_PassThru_set)
                {
                    command.Parameters.Add("PassThru", PassThru);
                }

                AddCommonParameters(command);

                return command;
            }
        }

        public IEnumerable<XAServer> ParseResult(IEnumerable<PSObject> results) {

            if (results != null) {
                foreach (var result in results)
                {
                    XAServer valueAsT;

                    if ((valueAsT = result.ConvertTo<XAServer>()) != null)
                    {
						yield return valueAsT;
                    }
                }
            }

        }
    }

    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class MoveXAServerByObject: ShouldProcessCommandGeneratorBase, ICommandGenerator<XAServer>
    {

		#region Constructors

		public MoveXAServerByObject(XAServer[] InputObject)
        {
            this.InputObject = InputObject;
        }
		#endregion	

        private XAServer[] _InputObject;
        private bool _InputObject_set;

        /// <summary>
        /// <para type="description">Specifies the XAServer to be moved.</para>
        /// </summary>
        public XAServer[] InputObject
        {
            get
			{
			    return this._InputObject;
			}
            set
            {
                _InputObject = value;
                this._InputObject_set = true;
            }
        }

        private string _ToFolderPath;
        private bool _ToFolderPath_set;

        /// <summary>
        /// <para type="description">The destination folder path.</para>
        /// </summary>
        public string ToFolderPath
        {
            get
			{
			    return this._ToFolderPath;
			}
            set
            {
                _ToFolderPath = value;
                this._ToFolderPath_set = true;
            }
        }

        private bool? _PassThru;
        private bool _PassThru_set;

        /// <summary>
        /// <para type="description">When specified, passes updated XAServer object to the pipeline.</para>
        /// </summary>
        public bool? PassThru
        {
            get
			{
			    return this._PassThru;
			}
            set
            {
                _PassThru = value;
                this._PassThru_set = true;
            }
        }

        public override Command Command
        {
            get
            {
                var command = new Command("Move-XAServer");

                if (_InputObject_set)
                {
                    command.Parameters.Add("InputObject", InputObject);
                }

                if (_ToFolderPath_set)
                {
                    command.Parameters.Add("ToFolderPath", ToFolderPath);
                }

                if (_PassThru_set)
                {
                    command.Parameters.Add("PassThru", PassThru);
                }

                AddCommonParameters(command);

                return command;
            }
        }

        public IEnumerable<XAServer> ParseResult(IEnumerable<PSObject> results) {

            if (results != null) {
                foreach (var result in results)
                {
                    XAServer valueAsT;

                    if ((valueAsT = result.ConvertTo<XAServer>()) != null)
                    {
						yield return valueAsT;
                    }
                }
            }

        }
    }

	#endregion
}
#endregion
#pragma warning restore 1591
