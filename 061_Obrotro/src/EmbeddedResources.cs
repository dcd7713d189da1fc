using System;
using System.IO;
using Obrotro.Properties;

namespace Obrotro
{
    /// <summary>
    /// Provides support for retrieving embedded resources referenced by enumeration values.
    /// </summary>
    public static class EmbeddedResources
    {
        /// <summary>
        /// Gets an embedded resource referenced by the specified enumeration value.
        /// </summary>
        /// <param name="value">
        /// A <see cref="System.Enum" /> value.
        /// </param>
        /// <returns>
        /// An <see cref="EmbeddedResourceInfo" /> value.
        /// </returns>
        public static EmbeddedResourceInfo GetEmbeddedResource(Enum value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            var type = value.GetType();
            // Throws InvalidOperationException when the value is not a single named member. A
            // combined flag or undefined number makes GetField return null, and a member without
            // exactly one attribute also throws.
            var attr = GetEmbeddedResourceAttribute(value, type);
            // The resource is read from the assembly that defines the enum, not from the caller's
            // assembly.
            var assembly = type.Module.Assembly;

            var resourceName = GetResourceName(attr, type);

            // GetManifestResourceStream returns null for an unknown name, which leaves
            // ResourceStream null. The stream passes to the caller, and nothing here disposes it.
            return new EmbeddedResourceInfo(
                assembly.GetManifestResourceStream(resourceName),
                attr.ResourceType);
        }

        // Gets an instance of the EmbeddedResourceAttribute from the specified enumeration type.
        private static EmbeddedResourceAttribute GetEmbeddedResourceAttribute(Enum value, Type type)
        {
            var attrs = (EmbeddedResourceAttribute[])type
                .GetField(value.ToString())
                ?.GetCustomAttributes(typeof(EmbeddedResourceAttribute), false);

            // For our purposes, require the existence and only one instance of this
            // attribute.
            if (attrs == null || attrs.Length != 1)
            {
                throw new InvalidOperationException(
                    Resources.EnumValueDoesNotHaveEmbeddedResourceAttribute);
            }

            return attrs[0];
        }

        // Gets the fully qualified name of the specified resource.
        private static string GetResourceName(EmbeddedResourceAttribute attr, Type type)
        {
            // A Namespace on the attribute replaces the enum's namespace. For example, "App.Icons"
            // with "Save.ico" gives "App.Icons.Save.ico".
            return (attr.Namespace ?? type.Namespace) + "." + attr.ResourceName;
        }
    }

    /// <summary>
    /// Defines an embedded resource.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EmbeddedResourceAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedResourceAttribute" />
        /// class.
        /// </summary>
        /// <param name="resourceName">
        /// The name of the resource.
        /// </param>
        public EmbeddedResourceAttribute(string resourceName)
            : base()
        {
            ResourceName = resourceName;
            // Defaults to Icon. Set the ResourceType named argument to change it.
            ResourceType = EmbeddedResourceType.Icon;
        }

        /// <summary>
        /// Gets the name of the resource.
        /// </summary>
        /// <returns>
        /// The name of the resource.
        /// </returns>
        public string ResourceName { get; }

        /// <summary>
        /// Gets or sets the namespace from which the resource should be loaded.
        /// </summary>
        /// <returns>
        /// The namespace from which the resource should be loaded.
        /// </returns>
        public string Namespace { get; set; }

        /// <summary>
        /// Gets or sets the type of resource referenced by this instance.
        /// </summary>
        /// <returns>
        /// The type of resource referenced by this instance.
        /// </returns>
        public EmbeddedResourceType ResourceType { get; set; }
    }

    /// <summary>
    /// Defines an embedded resource.
    /// </summary>
    public sealed class EmbeddedResourceInfo
    {
        private byte[] _resourceData;

        internal EmbeddedResourceInfo(Stream stream, EmbeddedResourceType type)
        {
            ResourceStream = stream;
            ResourceType = type;
        }

        /// <summary>
        /// Gets the resource stream.
        /// </summary>
        /// <returns>
        /// The stream that contains resource data.
        /// </returns>
        public Stream ResourceStream { get; }

        /// <summary>
        /// Gets the type of resource contained in this instance.
        /// </summary>
        /// <returns>
        /// An <see cref="EmbeddedResourceType" /> value.
        /// </returns>
        public EmbeddedResourceType ResourceType { get; }

        /// <summary>
        /// Gets a shallow copy of the resource data.
        /// </summary>
        /// <returns>
        /// A shallow copy of the resource data.
        /// </returns>
        public byte[] GetResourceData()
        {
            // The stream is read once, from its current position, and the array is cached. Every
            // call returns that same array, so a caller that changes it changes what later callers
            // see.
            if (_resourceData == null)
            {
                var length = (int)ResourceStream.Length;
                var resourceData = new byte[length];
                // Length requires a seekable stream and is cast to int. A single Read must fill
                // the buffer, and a short read throws instead of returning partial data.
                if (ResourceStream.Read(resourceData, 0, length) != length)
                {
                    throw new Exception("Not all data was returned from the resource stream.");
                }

                _resourceData = resourceData;
            }

            return _resourceData;
        }
    }
}
