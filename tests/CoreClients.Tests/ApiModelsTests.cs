/*
 * Checks four things on the AgentHub API models: their validation attributes, the JSON converter
 * that picks a concrete IManifestReleaseInfo type, Sanitize-driven string cleaning, and the
 * sanitizing MVC formatters. The first three tests are plain in-process calls. The last builds a
 * minimal ASP.NET Core host on a free loopback port with one echo controller. It posts raw JSON
 * that contains control characters and inspects what comes back.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.ObjectPool;
using Newtonsoft.Json;
using Obrotro.CloudServices.AgentHub.Api;
using Obrotro.CloudServices.AgentHub.Api.ConnectorCanary;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Xunit;

namespace CoreClients.Tests
{
    /// <summary>
    /// 013's validation and sanitizing rules on 008's AgentHub API models.
    /// </summary>
    public class ApiModelsTests
    {
        [Fact]
        public void Validation_RejectsBadGuidAndEnum_WithResourceMessages()
        {
            var model = new EdgeServerCreateModel
            {
                Id = "not-a-guid",
                Fqdn = "acme.test.com",
                ConnectorType = (ConnectorType)42
            };

            var results = new List<ValidationResult>();
            // validateAllProperties: true is needed for attributes other than [Required], such as
            // the GUID and enum checks, to run at all.
            var valid = Validator.TryValidateObject(model, new ValidationContext(model), results, validateAllProperties: true);

            Assert.False(valid);
            Assert.Contains(results, r => r.ErrorMessage == "The field Id must be a valid GUID.");
            // 42 is not a defined ConnectorType value. The message must start with the fixed text
            // and list the allowed names, including "Windows,Unified".
            Assert.Contains(results, r => r.ErrorMessage.StartsWith("The field ConnectorType has an invalid value.") && r.ErrorMessage.Contains("Windows,Unified"));
        }

        [Fact]
        public void ManifestConverter_PicksConnectorShapeByBootstrapperVersion()
        {
            // The type is chosen from the JSON content. A BootstrapperVersion property yields
            // ConnectorNewManifest, and JSON without it yields ManifestReleaseInfo.
            var connector = JsonConvert.DeserializeObject<IManifestReleaseInfo>("{\"BootstrapperVersion\":\"2.0.0.0\"}");
            var plain = JsonConvert.DeserializeObject<IManifestReleaseInfo>("{\"Id\":\"m1\"}");

            Assert.IsType<ConnectorNewManifest>(connector);
            Assert.IsType<ManifestReleaseInfo>(plain);
        }

        public class SanitizedItem
        {
            [Sanitize]
            public string Name { get; set; }
        }

        public class SanitizedHolder
        {
            /// <summary>
            /// The list property is marked too, and its type is read-only. This checks that the
            /// sanitizer walks into the items of a read-only collection and cleans their marked
            /// strings.
            /// </summary>
            [Sanitize]
            public IReadOnlyList<SanitizedItem> Items { get; set; }
        }

        [Fact]
        public void JsonSanitizer_CleansModelsInAReadOnlyList()
        {
            var holder = new SanitizedHolder { Items = new List<SanitizedItem> { new SanitizedItem { Name = "a\u0008b" } }.AsReadOnly() };

            new JsonSanitizer().Sanitize(holder);

            Assert.Equal("ab", holder.Items.Single().Name);
        }

        [Fact]
        public async Task SanitizingFormatters_StripControlCharacters_InAnMvcHost()
        {
            var builder = WebApplication.CreateBuilder();
            // Port 0 lets the OS pick a free port. The real address is read from
            // IServerAddressesFeature once the app has started.
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            builder.Logging.ClearProviders();
            builder.Services.AddControllers().AddApplicationPart(typeof(EchoController).Assembly);
            // The callback needs ILoggerFactory and ObjectPoolProvider from DI. Configure<TDep1,
            // TDep2> resolves them when MvcOptions is built.
            builder.Services.AddOptions<MvcOptions>().Configure<ILoggerFactory, ObjectPoolProvider>((options, loggers, pool) =>
            {
                options.UseSanitizingJsonInputFormatter(loggers.CreateLogger("sanitizer"), pool);
                options.UseSanitizingJsonOutputFormatter();
            });

            await using var app = builder.Build();
            app.MapControllers();
            await app.StartAsync();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();

            using var http = new HttpClient();
            var body = "{\"Id\":\"25892e17-80f6-415f-9c65-7395632f0223\",\"Fqdn\":\"acme\\u0008.test\\u007f.com\",\"Role\":\"Uni\\u0000fied\"}";
            var response = await http.PostAsync(address + "/echo", new StringContent(body, Encoding.UTF8, "application/json"));
            var text = await response.Content.ReadAsStringAsync();
            await app.StopAsync();

            // The response text is used as the failure message, so a rejected request shows why.
            Assert.True(response.IsSuccessStatusCode, text);
            var echoed = JsonConvert.DeserializeObject<EdgeServerCreateModel>(text);
            Assert.Equal("acme.test.com", echoed.Fqdn);
            Assert.Equal("Unified", echoed.Role);
            // The lowercase "fqdn" key shows that the output formatter writes camel-case names.
            // Newtonsoft reads them back case-insensitively in the line above.
            Assert.Contains("\"fqdn\"", text);
        }
    }

    /// <summary>
    /// Returns the bound model unchanged, so the test sees the input formatter's result through the
    /// output formatter.
    /// </summary>
    [ApiController]
    [Route("echo")]
    public class EchoController : ControllerBase
    {
        [HttpPost]
        public EdgeServerCreateModel Post(EdgeServerCreateModel model) => model;
    }
}
