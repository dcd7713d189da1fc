/*
 * Unit tests for helpers outside the HTTP client. They cover how a request context parses and
 * merges consistency tokens and builds its region session id, password hashing, how an
 * ActorServiceException is built from an AggregateException, locale from the language cookie, and
 * property-by-property comparison of objects.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Obrotro.IdentityManagement.Context;
using Obrotro.IdentityManagement.Crypto;
using Obrotro.IdentityManagement.Extensions;
using Obrotro.IdentityManagement.Helpers;
using Obrotro.IdentityManagement.Interfaces;
using Xunit;

namespace Identity.Tests
{
    public class CoreTests
    {
        [Fact]
        public void RequestContext_MergesConsistencyTokens_AndRejectsBadPairs()
        {
            // " West US " becomes "westus" (trimmed, lower-cased, spaces removed), which is then
            // joined with a colon to SessionId.
            var context = new ObrotroRequestContext(localRegion: " West US ");
            // The empty segment between ";;" is dropped, and each pair splits at its first '=', so
            // groups keeps "a=b"; SetSessionToken then replaces users=1 with users=2 in the same
            // position.
            context.ObrotroConsistencyToken = "users=1;;groups=a=b";
            context.SetSessionToken("users", "2");

            Assert.Equal("westus:" + context.SessionId, context.RegionSessionId);
            Assert.Equal("users=2;groups=a=b", context.ObrotroConsistencyToken);
            Assert.EndsWith(" ObrotroConsistencyToken=users=2;groups=a=b", context.Message);
            Assert.Throws<ArgumentException>(() => context.MergeToConsistencyStore("roles=x;broken="));
            Assert.Equal("x", context.GetSessionToken("roles"));
        }

        [Fact]
        public void CryptoHelper_HashAuthenticatesOnlyTheSameSecret()
        {
            var hash = CryptoHelper.GenerateHash("s3cret");

            // Decoded from Base64, the stored hash is 48 bytes long.
            Assert.Equal(48, Convert.FromBase64String(hash).Length);
            Assert.True(CryptoHelper.Authenticate(hash, "s3cret"));
            Assert.False(CryptoHelper.Authenticate(hash, "other"));
            // The array overload succeeds when any listed hash matches; here it is the second.
            Assert.True(CryptoHelper.Authenticate(new[] { CryptoHelper.GenerateHash("x"), hash }, "s3cret"));
            // An iteration count below MinIterationCount is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => CryptoHelper.GenerateHash("s3cret", CryptoHelper.MinIterationCount - 1));
        }

        [Fact]
        public void BuildActorException_KeepsInnerActorStatus_ElseReports500WithMessages()
        {
            // The ActorServiceException found among the inner exceptions supplies the status (404)
            // and its message "gone", which is appended after "Load failed : ".
            var fromActor = ExceptionHelper.BuildActorException("Load failed",
                new AggregateException(new InvalidOperationException("x"), new ActorServiceException(HttpStatusCode.NotFound, "NotFound", "gone")));
            // With no actor exception inside, the result is 500, and each inner message goes on
            // its own line after the prefix.
            var generic = ExceptionHelper.BuildActorException("Load failed",
                new AggregateException(new InvalidOperationException("A"), new InvalidOperationException("B")));

            Assert.Equal(HttpStatusCode.NotFound, fromActor.StatusCode);
            Assert.Equal("Load failed : gone", fromActor.Message);
            Assert.Equal(HttpStatusCode.InternalServerError, generic.StatusCode);
            Assert.Equal("Load failed : " + Environment.NewLine + "A" + Environment.NewLine + "B", generic.Message);
        }

        [Fact]
        public void ReadLocale_MapsLanguageCookie()
        {
            var headers = new Dictionary<string, string[]> { { "Cookie", new[] { "a=1; language=nl" } } };

            // Without forWorkspace the result is en-US even though the cookie says nl; with it, nl
            // maps to nl-NL; with no Cookie header the result is an empty string.
            Assert.Equal("en-US", LocalizationHelpers.ReadLocale(headers));
            Assert.Equal("nl-NL", LocalizationHelpers.ReadLocale(headers, forWorkspace: true));
            Assert.Equal(string.Empty, LocalizationHelpers.ReadLocale(new Dictionary<string, string[]>()));
        }

        [Fact]
        public void ReadLocale_RepeatedLanguageCookie_TakesTheFirst()
        {
            // When the language cookie appears twice, the first value (nl) wins.
            var headers = new Dictionary<string, string[]> { { "Cookie", new[] { "language=nl; language=fr" } } };

            Assert.Equal("nl-NL", LocalizationHelpers.ReadLocale(headers, forWorkspace: true));
        }

        /// <summary>
        /// Pairs a DateTime with a nullable int, so the comparison has to handle both a plain
        /// struct and a Nullable value.
        /// </summary>
        private sealed class Reading
        {
            public DateTime Taken { get; set; }
            public int? Value { get; set; }
        }

        [Fact]
        public void ComparePublicProperties_SameDateDifferentNullableNumber_NamesTheNumber()
        {
            var taken = new DateTime(2024, 5, 1);

            // The dates are equal and Value differs (1 against 2), so the result is false and the
            // out parameter names "Value".
            Assert.False(ObjectExtensions.ComparePublicProperties(new Reading { Taken = taken, Value = 1 }, new Reading { Taken = taken, Value = 2 }, out var property));
            Assert.Equal("Value", property);
        }
    }
}
