using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

using System;


namespace Obrotro.CloudServices.SetupTools.Setup.MetaInstaller
{

    /// <summary>
    /// The <see cref="InstallationManagerRelatedBundle" /> contains information about the related bundle from the detection of a prior installation.
    /// </summary>
    public sealed class InstallationManagerRelatedBundle
    {

        /// <summary>
        /// <para>   
        /// Constructor for class <see cref="InstallationManagerRelatedBundle" />
        /// </para>
        /// <para>
        /// The <see cref="InstallationManagerRelatedBundle" /> holds information about the related bundle
        /// and exposes the <see cref="InstallationManagerRelatedBundle.Operation" /> to be performed.
        /// </para>
        /// </summary>
        /// <param name="id">The id of this related bundle.</param>
        /// <param name="tag">The tag for this related bundle.</param>
        /// <param name="relationType">The <see cref="RelationType" /> of the related bundle.</param>
        /// <param name="perMachine">true if the related bundle is per machine; false if per user.</param>
        /// <param name="version">The version of the related bundle for this detected prior installation.</param>
        /// <param name="operation">The default <see cref="RelatedOperation" /> to be performed.</param>
        internal InstallationManagerRelatedBundle(string id, string tag, RelationType relationType, bool perMachine, Version version, RelatedOperation operation)
        {
            // Values are stored exactly as given with no checks. A null id, tag or version is kept
            // and only causes trouble where it is read.
            this.Id = id;
            this.Tag = tag;
            this.RelationType = relationType;
            this.PerMachine = perMachine;
            // System.Version is immutable, so holding the caller's reference cannot observe later
            // changes.
            this.Version = version;
            // The private setter means this records only the operation passed at construction. It
            // never reflects a choice made after this object exists.
            this.Operation = operation;
        }

        /// <summary>
        /// Gets the id of this related bundle.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Gets the tag for this related bundle.
        /// </summary>
        public string Tag { get; private set; }

        /// <summary>
        /// Get the <see cref="RelationType" /> of the related bundle.
        /// </summary>
        public RelationType RelationType { get; private set; }

        /// <summary>
        /// Gets whether the related bundle is per machine or per user.
        /// </summary>
        public bool PerMachine { get; private set; }

        /// <summary>
        /// Gets the version of the related bundle for this detected prior installation.
        /// </summary>
        public Version Version { get; private set; }

        /// <summary>
        /// Gets the default <see cref="RelatedOperation" /> to be performed.
        /// </summary>
        public RelatedOperation Operation { get; private set; }
    }
}
