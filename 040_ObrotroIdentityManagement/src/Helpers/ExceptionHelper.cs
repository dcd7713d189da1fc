/*
 * Folds an AggregateException into one ActorServiceException. If an inner exception is exactly of
 * that type (subclasses do not match), the first one's status, reason and message are reused.
 * Otherwise the result is status 500 with reason "InternalServerError" and the joined inner
 * messages. The errorPhrase always leads the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Obrotro.IdentityManagement.Interfaces;

namespace Obrotro.IdentityManagement.Helpers
{
    public static class ExceptionHelper
    {
        public static ActorServiceException BuildActorException(string errorPhrase, AggregateException ex)
        {
            var actorServiceException = ex.InnerExceptions.FirstOrDefault(e =>
                e.GetType() == typeof(ActorServiceException)) as ActorServiceException;

            var innerExMessages = String.Empty;

            if (actorServiceException == null)
            {
                innerExMessages = GetInnerExceptionMessages(ex.InnerExceptions);
            }

            return new ActorServiceException(actorServiceException?.StatusCode ?? HttpStatusCode.InternalServerError,
                                             actorServiceException?.ReasonPhrase ?? HttpStatusCode.InternalServerError.ToString(),
                                             errorPhrase + " : " + (actorServiceException?.Message ?? innerExMessages));
        }

        public static string GetInnerExceptionMessages(IEnumerable<Exception> innerExceptions)
        {
            // Each non-empty message is preceded by a newline, so "a" and "b" give "\na\nb"; with
            // no messages the result is empty.
            return innerExceptions.Where(innerEx => !String.IsNullOrEmpty(innerEx.Message))
                .Aggregate(String.Empty, (current, innerEx) => current + Environment.NewLine + innerEx.Message);
        }
    }
}
