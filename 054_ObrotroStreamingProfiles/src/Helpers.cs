/*
 * Builds child URIs and downloads a URI's full contents into memory.
 */
using System;
using System.Net;

namespace Obrotro.Streaming.Profiles
{
    internal static class Helpers
    {
        public static Uri UriAppend(Uri uri, string append)
        {
            return new Uri(uri.AbsoluteUri.TrimEnd('/') + "/" + append);
        }

        public static byte[] ReadBytes(Uri uri)
        {
            using (var webClient = new WebClient())
            {
                return webClient.DownloadData(uri);
            }
        }
    }
}
