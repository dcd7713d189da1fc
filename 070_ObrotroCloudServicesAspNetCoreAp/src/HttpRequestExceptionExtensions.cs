/*
 * Keeps an HTTP status code and a details string on an HttpRequestException in its Data dictionary
 * under fixed keys. The setters are internal and the getters public, so only this assembly
 * attaches the values and callers read them.
 */
using System.Net;
using System.Net.Http;

namespace Obrotro.CloudServices.AspNetCore.ApiClient
{
  public static class HttpRequestExceptionExtensions
  {
    private const string statusCodeKey = "StatusCode";

    public static HttpStatusCode? GetStatusCode(this HttpRequestException exception)
    {
      return exception.Data[statusCodeKey] as HttpStatusCode?;
    }

    internal static void SetStatusCode(this HttpRequestException exception, HttpStatusCode code)
    {
      exception.Data[statusCodeKey] = code;
    }

    private const string detailsKey = "Details";

    public static string GetDetails(this HttpRequestException exception)
    {
      if (exception.Data.Contains(detailsKey))
      {
        return exception.Data[detailsKey] as string;
      }

      return null;
    }

    internal static void SetDetails(this HttpRequestException exception, string details)
    {
      // Null or empty details are never stored, so GetDetails then returns null, not an empty
      // string.
      if (string.IsNullOrEmpty(details))
        return;

      exception.Data[detailsKey] = details;
    }
  }
}
