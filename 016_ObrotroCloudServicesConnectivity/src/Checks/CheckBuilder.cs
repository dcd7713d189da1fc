/*
 * Fluent builder for HTTP checks. A CreateFor factory records the target and label, and optionally
 * a name; UseRequest or UseGetRequest sets how the request is sent; each Expect method appends one
 * expectation in call order. ToCheck hands the builder to BuiltExpectationCheck, which reads these
 * internal properties. Every setter returns the same instance, so calls chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.ConnectivityCheck.Expectations;
using GetRequestFunc = System.Func<System.Net.Http.HttpClient, string, System.Threading.CancellationToken, System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage>>;

namespace Obrotro.CloudServices.ConnectivityCheck.Checks
{
    public class CheckBuilder
    {
        internal string Target { get; }
        internal string Label { get; }
        internal string Name { get; }
        /// <summary>
        /// Each read copies the list, so later Expect calls do not change a list that was already
        /// read.
        /// </summary>
        internal IReadOnlyList<IExpectation> Expectations => _expectations.ToList();
        /// <summary>
        /// Null until UseRequest or UseGetRequest is called, and calling either again replaces the
        /// earlier function.
        /// </summary>
        internal Func<HttpClient, string, CancellationToken, Task<HttpResponseMessage>> RequestFunc { get; private set; }

        private readonly IList<IExpectation> _expectations = new List<IExpectation>();

        /// <summary>
        /// Leaves Name null.
        /// </summary>
        private CheckBuilder(string target, string label)
        {
            Target = target;
            Label = label;
        }

        private CheckBuilder(string target, string label, string name)
        {
            Target = target;
            Label = label;
            Name = name;
        }

        /// <summary>
        /// The Uri overloads store the absolute URI string as the target.
        /// </summary>
        public static CheckBuilder CreateFor(Uri targetUri, string uriFriendlyName) => new CheckBuilder(targetUri.AbsoluteUri, uriFriendlyName);

        public static CheckBuilder CreateFor(Uri targetUri, string uriFriendlyName, string name) => new CheckBuilder(targetUri.AbsoluteUri, uriFriendlyName, name);

        public static CheckBuilder CreateFor(string target, string friendlyName, string name) => new CheckBuilder(target, friendlyName, name);

        public CheckBuilder UseRequest(GetRequestFunc requestFunc)
        {
            RequestFunc = requestFunc;
            return this;
        }

        public CheckBuilder UseGetRequest()
        {
            // Sends a plain GET using the token the check passes in.
            UseRequest((client, uri, token) => client.GetAsync(uri, token));
            return this;
        }

        /// <summary>
        /// Expectations are not deduplicated, so adding the same code twice checks it twice.
        /// </summary>
        public CheckBuilder ExpectStatusCode(HttpStatusCode statusCode)
        {
            _expectations.Add(new StatusCodeExpectation(statusCode));
            return this;
        }

        public CheckBuilder ExpectStatusCodeAnyOf(ICollection<HttpStatusCode> anyOfStatusCode)
        {
            _expectations.Add(new StatusCodeAnyOfExpectation(anyOfStatusCode));
            return this;
        }

        public CheckBuilder ExpectBodyContains(string contains)
        {
            _expectations.Add(new BodyContainsExpectation(contains));
            return this;
        }

        public CheckBuilder ExpectBodyRegex(Regex regex)
        {
            _expectations.Add(new BodyRegexExpectation(regex));
            return this;
        }

        public ExpectationDrivenConnectivityCheck ToCheck() => new BuiltExpectationCheck(this);
    }
}
