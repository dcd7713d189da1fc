using System;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Management.Automation
{
    /// <summary>
    /// Provides functionality for creating runspaces and runspace pools with the XenApp snap-ins loaded.
    /// </summary>
    [System.CLSCompliant(false)]
    public static class ObrotroRunspaceFactory
    {
        /// <summary>
        /// Stores the default local runspace.
        /// </summary>
        private static Runspace _defaultRunspace;
        /// <summary>
        /// Stores the default local runspace pool.
        /// </summary>
        private static RunspacePool _defaultRunspacePool;

        /// <summary>
        /// Creates and opens a local runspace with the XenApp snap-ins added.
        /// </summary>
        /// <returns>The opened runspace.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is returned to caller.")]
        public static Runspace CreateLocalRunspace()
        {
            var configuration = InitialSessionState.CreateDefault2();
            // PowerShell 7 has no snap-ins: the XenApp and common-command modules are imported.
            configuration.ImportPSModule(SnapInModules());
            // Both modules go into the configuration before the runspace is built, so their
            // commands are available to the first pipeline run on it.
            var runspace = RunspaceFactory.CreateRunspace(configuration);
            // Open is synchronous, so the runspace is usable on return. The caller owns it and
            // must dispose it.
            runspace.Open();
            return runspace;
        }

        /// <summary>
        /// Gets the default local runspace, creating it on first use.
        /// </summary>
        /// <value>The default runspace.</value>
        public static Runspace DefaultRunspace
        {
            get
            {
                // The runspace is created on first access and cached for the process. Every caller
                // gets the same instance, so disposing it leaves the cached field holding a closed
                // runspace.
                if (_defaultRunspace == null)
                    _defaultRunspace = CreateLocalRunspace();
                return _defaultRunspace;
            }
        }

        /// <summary>
        /// Creates and opens a remote runspace on the specified server.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <returns>The opened runspace.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is returned to caller.")]
        public static Runspace CreateRunspace(string serverName)
        {
            // Certificate checks stay enabled on this overload.
            return CreateRunspace(serverName, false);
        }

        /// <summary>
        /// Creates and opens a remote runspace on the specified server.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="skipCertificateCheck">if set to <c>true</c> the server certificate is not checked.</param>
        /// <returns>The opened runspace.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is returned to caller.")]
        public static Runspace CreateRunspace(string serverName, bool skipCertificateCheck)
        {
            var connectionInfo = CreateConnectionInfo(serverName, skipCertificateCheck);
            var runspace = RunspaceFactory.CreateRunspace(connectionInfo);
            runspace.Open();
            return runspace;
        }

        /// <summary>
        /// Creates and opens a local runspace pool with the XenApp snap-ins imported.
        /// </summary>
        /// <returns>The opened runspace pool.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is returned to caller.")]
        public static RunspacePool CreateLocalRunspacePool()
        {
            var sessionState = InitialSessionState.CreateDefault();
            sessionState.ImportPSModule(SnapInModules());
            var pool = RunspaceFactory.CreateRunspacePool(sessionState);
            pool.Open();
            return pool;
        }

        /// <summary>
        /// Creates and opens a remote runspace pool on the specified server.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <returns>The opened runspace pool.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is returned to caller.")]
        public static RunspacePool CreateRunspacePool(string serverName)
        {
            // Certificate checks stay enabled on this overload.
            return CreateRunspacePool(serverName, false);
        }

        /// <summary>
        /// Creates and opens a remote runspace pool on the specified server.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="skipCertificateCheck">if set to <c>true</c> the server certificate is not checked.</param>
        /// <returns>The opened runspace pool.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is returned to caller.")]
        public static RunspacePool CreateRunspacePool(string serverName, bool skipCertificateCheck)
        {
            var connectionInfo = CreateConnectionInfo(serverName, skipCertificateCheck);
            // The remote pool keeps at least one runspace and allows at most ten concurrent ones
            // on the server.
            var pool = RunspaceFactory.CreateRunspacePool(1, 10, connectionInfo);
            pool.Open();
            return pool;
        }

        /// <summary>
        /// Gets the default local runspace pool, creating it on first use.
        /// </summary>
        /// <value>The default runspace pool.</value>
        public static RunspacePool DefaultRunspacePool
        {
            get
            {
                // Created lazily and shared like DefaultRunspace. Callers must not close or
                // dispose the returned pool.
                if (_defaultRunspacePool == null)
                    _defaultRunspacePool = CreateLocalRunspacePool();
                return _defaultRunspacePool;
            }
        }

        /// <summary>
        /// Gets the modules that stand for the XenApp and common-command snap-ins: the module
        /// assembly of that name beside this one, else the module of that name on the module path.
        /// </summary>
        /// <returns>The module paths or names.</returns>
        private static string[] SnapInModules()
        {
            var directory = Path.GetDirectoryName(typeof(ObrotroRunspaceFactory).Assembly.Location);
            return new[] { "Obrotro.XenApp.Commands", "Obrotro.Common.Commands" }
                .Select(name => File.Exists(Path.Combine(directory, name + ".dll")) ? Path.Combine(directory, name + ".dll") : name)
                .ToArray();
        }

        /// <summary>
        /// Builds the WS-Management connection settings for the specified server.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="skipCertificateCheck">if set to <c>true</c> the server certificate is not checked.</param>
        /// <returns>The connection settings.</returns>
        private static WSManConnectionInfo CreateConnectionInfo(string serverName, bool skipCertificateCheck)
        {
            // The port is the standard WS-Management HTTPS port. A null or empty server name gives
            // an invalid URI, and the Uri constructor throws before any connection is attempted.
            var connectionInfo = new WSManConnectionInfo(
                new Uri("https://" + serverName + ":5986"),
                "http://schemas.microsoft.com/powershell/ObrotroXenAppCommands",
                (PSCredential)null);
            // With a null credential, this mechanism authenticates as the calling process's
            // current Windows identity; no password is ever supplied here.
            connectionInfo.AuthenticationMechanism = AuthenticationMechanism.NegotiateWithImplicitCredential;
            // One switch drives all three certificate checks together, so the CA, name and
            // revocation checks are always either all on or all off.
            connectionInfo.SkipCACheck = skipCertificateCheck;
            connectionInfo.SkipCNCheck = skipCertificateCheck;
            connectionInfo.SkipRevocationCheck = skipCertificateCheck;
            // The remote shell does not load a user profile on the server, which keeps session
            // start-up independent of profile state there.
            connectionInfo.NoMachineProfile = true;
            connectionInfo.UseCompression = true;
            return connectionInfo;
        }
    }
}
