/*
 * Factory contract producing one check per kind of dependency: a workspaces API, blob storage, a
 * service bus, a certificate in a store, or a web URL with one expected status (OK by default) or
 * a set.
 */
using System.Net;
using System.Collections.Generic;
using System;

namespace Obrotro.CloudServices.ConnectivityCheck
{
    public interface IConnectivityService
    {
        IConnectivityCheck ForWorkspacesApi(Uri galnozoServiceUri, string friendlyName);

        IConnectivityCheck ForBlobStorage(Uri blobStorage);

        IConnectivityCheck ForServiceBus(Uri serviceBusUri);

        IConnectivityCheck ForCertificates(string subjectName, string storeName);

        IConnectivityCheck ForWebUrl(Uri uri, string friendlyName, HttpStatusCode expectedCode = HttpStatusCode.OK);

        IConnectivityCheck ForWebUrl(Uri uri, string friendlyName, ICollection<HttpStatusCode> expectedStatusCodes);
    }
}
