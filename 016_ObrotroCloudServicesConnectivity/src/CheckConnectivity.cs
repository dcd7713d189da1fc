/*
 * Static factories that build HTTP GET connectivity checks through the fluent CheckBuilder chain:
 * CreateFor takes the target URI, a friendly name and a fixed check name, UseGetRequest selects
 * the request, the Expect calls add the response rules, and ToCheck produces the check. Each call
 * builds a new, independent check, and no state is shared between them. ConnectivityService
 * exposes these same factories through its instance interface.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Obrotro.CloudServices.ConnectivityCheck.Checks;

namespace Obrotro.CloudServices.ConnectivityCheck
{
    public static class CheckConnectivity
    {
        /// <summary>
        /// Passes only on a 200 response whose body contains "true". The body test is an ordinal
        /// substring match, so "true" appearing anywhere in the body is enough.
        /// </summary>
        public static IConnectivityCheck ForWorkspacesApi(Uri galnozoServiceUri, string friendlyName)
                                         => CheckBuilder.CreateFor(galnozoServiceUri, friendlyName, "Connector Cloud Service Connectivity Check")
                                                        .UseGetRequest()
                                                        .ExpectStatusCode(HttpStatusCode.OK)
                                                        .ExpectBodyContains("true")
                                                        .ToCheck();


        /// <summary>
        /// The URI text doubles as the friendly name. Reaching the endpoint is judged by a 404 or
        /// 400 answer, so a 200 response makes this check fail.
        /// </summary>
        public static IConnectivityCheck ForBlobStorage(Uri blobStorage)
                                         => CheckBuilder.CreateFor(blobStorage, blobStorage.ToString(), "Blob Storage Connectivity Check")
                                                            .UseGetRequest()
                                                            .ExpectStatusCodeAnyOf(new[] { HttpStatusCode.NotFound, HttpStatusCode.BadRequest})
                                                            .ToCheck();

        /// <summary>
        /// Requires a 200 response whose body contains the text "&lt;feed" anywhere.
        /// </summary>
        public static IConnectivityCheck ForServiceBus(Uri serviceBusUri)
                                        => CheckBuilder.CreateFor(serviceBusUri, serviceBusUri.ToString(), "Servicebus Connectivity Check").UseGetRequest().ExpectStatusCode(HttpStatusCode.OK).ExpectBodyContains("<feed")
                                                           .ToCheck();

        /// <summary>
        /// With no code given, the check expects exactly 200. Any other status, redirects included,
        /// fails it.
        /// </summary>
        public static IConnectivityCheck ForWebUrl(Uri uri, string friendlyName, HttpStatusCode expectedCode = HttpStatusCode.OK)
                                                      => CheckBuilder.CreateFor(uri, friendlyName, "Connector Web URL Connectivity Check")
                                                                     .UseGetRequest()
                                                                     .ExpectStatusCode(expectedCode)
                                                                     .ToCheck();

        /// <summary>
        /// Passes when the status equals any code in the collection. An empty collection can never
        /// match, so the check always fails.
        /// </summary>
        public static IConnectivityCheck ForWebUrl(Uri uri, string friendlyName, ICollection<HttpStatusCode> expectedStatusCodes)
                                                        => CheckBuilder.CreateFor(uri, friendlyName, "Connector Web URL Connectivity Check")
                                                                        .UseGetRequest()
                                                                        .ExpectStatusCodeAnyOf(expectedStatusCodes)
                                                                        .ToCheck();

    }

}
