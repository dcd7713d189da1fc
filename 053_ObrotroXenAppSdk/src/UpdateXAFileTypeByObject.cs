#pragma warning disable 1591

namespace Obrotro.XenApp.Sdk
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.Management.Automation;
    
    
    /// <summary>
    /// <para>
    /// <para>The <para>UpdateXAFileType</para> cmdlet updates the file type association parameters. You can use file type associations to identify a file type by its extension, and to assign a Content Redirection application to host the file type.</para></para>
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class UpdateXAFileTypeByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<PSObject>
    {
        /// <summary>
        /// Initializes a new instance of the UpdateXAFileType command generator class.
        /// </summary>
        /// <param name="FileTypeName">
        /// <para>
        /// <para>Name used to identify this file type association. Can be seen by administrators.</para></para>
        /// </param>
        /// <param name="Extensions">
        /// <para>
        /// <para>One or more file name extensions associated with the specified file type.</para></para>
        /// </param>
        public UpdateXAFileTypeByObject(string FileTypeName, string[] Extensions)
        {
            this.FileTypeName = FileTypeName;
            this.Extensions = Extensions;
        }


        string _FileTypeName;
        /// <summary>
        /// <para>
        /// <para>Name used to identify this file type association. Can be seen by administrators.</para></para>
        /// </summary>
        public string FileTypeName
        {
            get { return _FileTypeName; }
            set
            {
                _FileTypeName_set = true;
                _FileTypeName = value;
            }
        }
        private bool _FileTypeName_set;

        string _Description;
        /// <summary>
        /// <para>
        /// <para>Description utilized by the file type association.</para><para>Can be seen by end users.</para></para>
        /// </summary>
        public string Description
        {
            get { return _Description; }
            set
            {
                _Description_set = true;
                _Description = value;
            }
        }
        private bool _Description_set;

        string[] _Extensions;
        /// <summary>
        /// <para>
        /// <para>One or more file name extensions associated with the specified file type.</para></para>
        /// </summary>
        public string[] Extensions
        {
            get { return _Extensions; }
            set
            {
                _Extensions_set = true;
                _Extensions = value;
            }
        }
        private bool _Extensions_set;

        string[] _MimeTypes;
        /// <summary>
        /// <para>
        /// <para>One or more MIME types associated with the specified file type.</para></para>
        /// </summary>
        public string[] MimeTypes
        {
            get { return _MimeTypes; }
            set
            {
                _MimeTypes_set = true;
                _MimeTypes = value;
            }
        }
        private bool _MimeTypes_set;

        string[] _Executables;
        /// <summary>
        /// <para>
        /// <para>One or more strings identifying which executables to allow.</para><para>This parameter supports globbing.</para></para>
        /// </summary>
        public string[] Executables
        {
            get { return _Executables; }
            set
            {
                _Executables_set = true;
                _Executables = value;
            }
        }
        private bool _Executables_set;

        /// <summary>
        /// <para>
        /// Gets the Command Generator which can be used to create a PSCommand which will invoke the cmdlet with this instance's parameters.
        /// </para>
        /// </summary>
        public override Command Command
        {
            get
            {
                var command = new Command(@"Update-XAFileType");

                if (_FileTypeName_set)
                {
                    command.Parameters.Add("FileTypeName", this.FileTypeName);
                }
                if (_Description_set)
                {
                    command.Parameters.Add("Description", this.Description);
                }
                if (_Extensions_set)
                {
                    command.Parameters.Add("Extensions", this.Extensions);
                }
                if (_MimeTypes_set)
                {
                    command.Parameters.Add("MimeTypes", this.MimeTypes);
                }
                if (_Executables_set)
                {
                    command.Parameters.Add("Executables", this.Executables);
                }

                AddCommonParameters(command);
                return command;
            }
        }

        /// <summary>
        /// Converts an enumerable set of PSObjects into an enumerable set of return types
        /// </summary>
        /// <param name="results">PSObjects to be converted into the enumerable set of the return type</param>
        /// <returns>An enumerable set of objects which are the conversions of the PSObjects passed in.</returns>
        public System.Collections.Generic.IEnumerable<PSObject> ParseResult(System.Collections.Generic.IEnumerable<PSObject> results)
        {
            return results;
        }
    }
}

#pragma warning restore 1591
