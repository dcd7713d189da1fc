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
    public class RemoveXAApplicationFileTypeByName: ShouldProcessCommandGeneratorBase, ICommandGenerator<XAApplication>
    {

		#region Constructors

		public RemoveXAApplicationFileTypeByName(String[] BrowserName, String[] FileTypeNames)
        {
            this.BrowserName = BrowserName;
            this.FileTypeNames = FileTypeNames;
        }
		#endregion	

        private string[] _BrowserName;
        private bool _BrowserName_set;

        /// <summary>
        /// <para type="description">The browser names of the application to edit.</para>
        /// </summary>
        public string[] BrowserName
        {
            get
			{
			    return this._BrowserName;
			}
            set
            {
                _BrowserName = value;
                this._BrowserName_set = true;
            }
        }

        private string[] _FileTypeNames;
        private bool _FileTypeNames_set;

        /// <summary>
        /// <para type="description">File types names are usually file suffixes or extensions.</para>
        /// </summary>
        public string[] FileTypeNames
        {
            get
			{
			    return this._FileTypeNames;
			}
            set
            {
                _FileTypeNames = value;
                this._FileTypeNames_set = true;
            }
        }

        private bool? _PassThru;
        private bool _PassThru_set;

        /// <summary>
        /// <para type="description">When specified, passes updated XAApplication object to the pipeline.</para>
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
                var command = new Command("Remove-XAApplicationFileType");

                if (_BrowserName_set)
                {
                    command.Parameters.Add("BrowserName", BrowserName);
                }

                if (_FileTypeNames_set)
                {
                    command.Parameters.Add("FileTypeNames", FileTypeNames);
                }

                if (_PassThru_set)
                {
                    command.Parameters.Add("PassThru", PassThru);
                }

                AddCommonParameters(command);

                return command;
            }
        }

        public IEnumerable<XAApplication> ParseResult(IEnumerable<PSObject> results) {

            if (results != null) {
                foreach (var result in results)
                {
                    XAApplication valueAsT;

                    if ((valueAsT = result.ConvertTo<XAApplication>()) != null)
                    {
						yield return valueAsT;
                    }
                }
            }

        }
    }

    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class RemoveXAApplicationFileTypeByObject: ShouldProcessCommandGeneratorBase, ICommandGenerator<XAApplication>
    {

		#region Constructors

		public RemoveXAApplicationFileTypeByObject(XAApplication[] InputObject, String[] FileTypeNames)
        {
            this.InputObject = InputObject;
            this.FileTypeNames = FileTypeNames;
        }
		#endregion	

        private XAApplication[] _InputObject;
        private bool _InputObject_set;

        /// <summary>
        /// <para type="description">Specifies the application to modify.</para>
        /// </summary>
        public XAApplication[] InputObject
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

        private string[] _FileTypeNames;
        private bool _FileTypeNames_set;

        /// <summary>
        /// <para type="description">File types names are usually file suffixes or extensions.</para>
        /// </summary>
        public string[] FileTypeNames
        {
            get
			{
			    return this._FileTypeNames;
			}
            set
            {
                _FileTypeNames = value;
                this._FileTypeNames_set = true;
            }
        }

        private bool? _PassThru;
        private bool _PassThru_set;

        /// <summary>
        /// <para type="description">When specified, passes updated XAApplication object to the pipeline.</para>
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
                var command = new Command("Remove-XAApplicationFileType");

                if (_InputObject_set)
                {
                    command.Parameters.Add("InputObject", InputObject);
                }

                if (_FileTypeNames_set)
                {
                    command.Parameters.Add("FileTypeNames", FileTypeNames);
                }

                if (_PassThru_set)
                {
                    command.Parameters.Add("PassThru", PassThru);
                }

                AddCommonParameters(command);

                return command;
            }
        }

        public IEnumerable<XAApplication> ParseResult(IEnumerable<PSObject> results) {

            if (results != null) {
                foreach (var result in results)
                {
                    XAApplication valueAsT;

                    if ((valueAsT = result.ConvertTo<XAApplication>()) != null)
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
