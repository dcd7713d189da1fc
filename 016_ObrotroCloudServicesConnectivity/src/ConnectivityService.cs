/*
 * Instance implementation of IConnectivityService. Most methods forward to the static
 * CheckConnectivity factories, so callers can depend on the interface rather than on the static
 * class. Two methods add their own behavior: a null service bus URI gets a named no-op check
 * instead of a request, and certificate checks are built directly from a subject name and a store
 * name.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Obrotro.CloudServices.ConnectivityCheck.Checks;

namespace Obrotro.CloudServices.ConnectivityCheck
{
    public sealed class ConnectivityService : IConnectivityService
    {
        public IConnectivityCheck ForBlobStorage(Uri blobStorage)
        {
            return CheckConnectivity.ForBlobStorage(blobStorage);
        }

        public IConnectivityCheck ForServiceBus(Uri serviceBusUri)
        {
            // A null URI would fail inside CheckConnectivity when it calls ToString, so it is
            // routed to the no-op check.
            if (serviceBusUri != null)
                return CheckConnectivity.ForServiceBus(serviceBusUri);

            return new NopConnectivityCheck("Pre-Registration Servicebus Connectivity Check");
        }

        public IConnectivityCheck ForWorkspacesApi(Uri galnozoServiceUri, string friendlyName)
                                   => CheckConnectivity.ForWorkspacesApi(galnozoServiceUri, friendlyName);

        public IConnectivityCheck ForCertificates(string subjectName, string storeName)
        {
            return new CertificateCheck(subjectName, storeName);
        }

        public IConnectivityCheck ForWebUrl(Uri uri, string friendlyName, HttpStatusCode expectedStatusCode = HttpStatusCode.OK)
                                            => CheckConnectivity.ForWebUrl(uri, friendlyName, expectedStatusCode);

        public IConnectivityCheck ForWebUrl(Uri uri, string friendlyName, ICollection<HttpStatusCode> expectedStatusCodes)
                                            => CheckConnectivity.ForWebUrl(uri, friendlyName, expectedStatusCodes);
        

    }
}
