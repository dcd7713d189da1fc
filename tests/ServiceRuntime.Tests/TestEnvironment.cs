/*
 * Before any test runs, writes a JSON role description with deployment ids and service settings to
 * a unique temp folder. It exposes that file, together with a service bus root under the same
 * folder, through process environment variables. The Redis endpoint and password take
 * OBROTRO_REDIS_PORT and OBROTRO_REDIS_PASSWORD when set, otherwise fixed defaults, and flow into
 * the role settings. The folder is deleted when the process exits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Xunit;

// The tests share process-wide state (service configuration, role, log4net setup), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ServiceRuntime.Tests
{
    /// <summary>
    /// Describes the role this test process runs as, with its settings, in the local role file that the role runtime
    /// stand-in reads (OBROTRO_ROLE_ENVIRONMENT), before any test runs. Redis is the server that start-redis.sh starts.
    /// </summary>
    internal static class TestEnvironment
    {
        /// <summary>
        /// A new GUID per run keeps separate or leftover runs from sharing a role file.
        /// </summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "obrotro-serviceruntime-tests-" + Guid.NewGuid().ToString("N"));

        public static readonly string RedisEndpoint = "127.0.0.1:" + (Environment.GetEnvironmentVariable("OBROTRO_REDIS_PORT") ?? "6380");

        public static readonly string RedisPassword = Environment.GetEnvironmentVariable("OBROTRO_REDIS_PASSWORD") ?? "obrotro-redis-test";

        /// <summary>
        /// A module initializer runs once when the assembly loads, before any test code in it. This
        /// puts the variables in place before anything reads the role environment.
        /// </summary>
        [ModuleInitializer]
        internal static void Initialize()
        {
            Directory.CreateDirectory(Folder);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                // Cleanup runs at exit; an IOException, such as one from a file still held open,
                // is ignored so that exit goes on.
                try { Directory.Delete(Folder, true); } catch (IOException) { }
            };
            var role = new
            {
                DeploymentId = "deployment-1",
                RoleName = "WebRole",
                InstanceId = "WebRole_IN_0",
                IsEmulated = false,
                Settings = new Dictionary<string, string>
                {
                    { "Obrotro.WorkspaceServices.ServiceName", "Trust" },
                    { "Obrotro.WorkspaceServices.AppInsights.InstrumentationKey", "00000000-0000-0000-0000-000000000001" },
                    { "Obrotro.WorkspaceServices.AppInsights.ServiceName", "trust" },
                    { "Obrotro.Trust.Authorization.ServiceKey", "trust-key" },
                    { "Obrotro.WorkspaceServices.Throttling.MaxRequests", "-5" },
                    { "Obrotro.WorkspaceServices.ServiceUriTemplate", "https://[ctxwsservice]-eastus.cloud.example" },
                    { "Obrotro.WorkspaceServices.RetrySettings.Count", "4" },
                    { "Obrotro.WorkspaceServices.RetrySettings.Delay", "00:00:02" },
                    { "Obrotro.WorkspaceServices.RedisClient.RedisEndpoint", RedisEndpoint },
                    { "Obrotro.WorkspaceServices.RedisClient.RedisPassword", RedisPassword },
                    { "Obrotro.WorkspaceServices.RedisClient.RedisDatabase", "0" },
                    { "Obrotro.WorkspaceServices.RedisClient.RedisSessionDatabase", "1" },
                    { "Obrotro.WorkspaceServices.RedisClient.RedisConnectTimeout", "00:00:05" },
                    { "Obrotro.WorkspaceServices.RedisClient.RedisAsyncTimeout", "00:00:05" },
                    { "Obrotro.WorkspaceServices.RedisClient.RedisSyncTimeout", "00:00:05" },
                }
            };
            var roleFile = Path.Combine(Folder, "role.json");
            // System.Text.Json keeps the anonymous type's property names as written, so the file
            // holds DeploymentId, RoleName and the rest in Pascal case.
            File.WriteAllText(roleFile, JsonSerializer.Serialize(role));
            // The variable is set only after the file is written, so any reader finds a complete
            // file.
            Environment.SetEnvironmentVariable("OBROTRO_ROLE_ENVIRONMENT", roleFile);
            Environment.SetEnvironmentVariable("OBROTRO_SERVICEBUS_ROOT", Path.Combine(Folder, "servicebus"));
        }
    }
}
