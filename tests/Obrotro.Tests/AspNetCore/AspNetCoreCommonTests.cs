/*
 * Compares the current and the legacy Common libraries on service-name checks, HTTP exception
 * status codes and URL parsing. ServiceNames.IsValid ignores case, rejects unknown names and
 * throws on null. CCHttpException accepts HTTP status codes and 521 but rejects 299 and 600.
 * UrlParser takes the customer from the first path segment and the service from the host, and a
 * blank or path-less URL gives an empty customer.
 */
using System;
using System.Net;
using Xunit;
using Legacy = Obrotro.AspNetCore.Common;
using Obrotro.CloudServices.AspNetCore.Common;

namespace Obrotro.Tests.AspNetCore
{
    public class AspNetCoreCommonTests
    {
        [Fact]
        public void ServiceNamesIsValidIgnoresCaseAndRejectsNull()
        {
            Assert.True(ServiceNames.IsValid("agenthub"));
            Assert.False(ServiceNames.IsValid("NoSuchService"));
            Assert.Throws<ArgumentNullException>(() => ServiceNames.IsValid(null));
            // The legacy check also ignores case, so a fully upper-case name is accepted.
            Assert.True(Legacy.ServiceNames.IsValid("TRUST"));
            Assert.False(Legacy.ServiceNames.IsValid("Doorway"));
        }

        [Fact]
        public void CCHttpExceptionAcceptsOnlyHttpCodesAnd521()
        {
            Assert.Equal(404, new CCHttpException(HttpStatusCode.NotFound, "missing").StatusCode);
            Assert.Equal(521, new Legacy.CCHttpException(521).StatusCode);
            // 299 is refused by the current class and 600 by the legacy one, both with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => new CCHttpException(299));
            Assert.Throws<ArgumentException>(() => new Legacy.CCHttpException(600, "bad"));
        }

        [Fact]
        public void UrlParserTakesCustomerFromPathAndServiceFromHost()
        {
            IUrlParser parser = new UrlParser();
            Assert.Equal("acme", parser.GetCustomerId("https://core-eastus.example.net/acme/items?x=1"));
            // The service is the first host label up to the hyphen, lower-cased: "Core-eastus..."
            // gives "core", and a host with no hyphen gives its whole first label.
            Assert.Equal("core", parser.GetServiceName("https://Core-eastus.example.net/acme"));
            Assert.Equal("trust", parser.GetServiceName("https://trust.example.net/"));
            // Input of only whitespace gives an empty customer id rather than an exception.
            Assert.Equal(string.Empty, parser.GetCustomerId(" "));
        }

        [Fact]
        public void UrlParserLeavesTheQueryOutOfTheCustomerId()
        {
            IUrlParser parser = new UrlParser();
            Assert.Equal("acme", parser.GetCustomerId("https://core-eastus.example.net/acme?x=1"));
            // A URL with no path before its query yields an empty customer id.
            Assert.Equal(string.Empty, parser.GetCustomerId("https://core-eastus.example.net/?x=1"));
        }
    }
}
