using System;
using System.Threading;

namespace Obrotro.CloudServices.SetupTools.Setup.AuthTokenProvider.Environment
{
    /// <summary>
    ///     Class to manage the events from the other assembly classes, notifying any subscribers when tokens are received
    /// </summary>
    public sealed class AsyncAuthEnvironment
    {
        /// <summary>
        ///     We use a Lazy implementation here because of thread safety, since the race condition is present in multiple
        ///     threads.
        /// </summary>
        private static readonly Lazy<AsyncAuthEnvironment> LazyInstance =
            new Lazy<AsyncAuthEnvironment>(
                () => new AsyncAuthEnvironment(), LazyThreadSafetyMode.PublicationOnly);

        /// <summary>
        ///     Default constructor
        /// </summary>
        private AsyncAuthEnvironment()
        { }

        /// <summary>
        ///     An accessible property providing access to a Singleton instance of this class
        /// </summary>
        public static AsyncAuthEnvironment Instance
        {
            // With PublicationOnly, concurrent first callers may each run the factory, but only
            // one instance is published and every caller gets it. The constructor has no side
            // effects, so the discarded instances do nothing.
            get { return LazyInstance.Value; }
        }

        /// <summary>
        ///     An event handler delegate we will use to notify any external subscribers that an auth token has been received.
        /// </summary>
        /// <param name="sender">The object that triggered the event.</param>
        /// <param name="e">The AuthorizationModel properties containing the payload.</param>
        public delegate void TokenReceivedEventHandler(object sender, EventArgs e);

        /// <summary>
        ///     The public event that subscribers will register with.
        /// </summary>
        public event TokenReceivedEventHandler OnTokenReceivedEvent;

        /// <summary>
        ///     Notifies any subscribers that a token has been received.
        /// </summary>
        /// <param name="token">The token model instance that contains the payload.</param>
        /// <param name="redirectUrl">The property that contains the success page URL for the web browser.</param>
        public void SetToken(TokenModel token, string redirectUrl = "")
        {
            // token must not be null, since Code is read directly. An empty or whitespace code
            // gives InvalidToken, and that code is still carried in the result.
            var authResult = string.IsNullOrWhiteSpace(token.Code)
                ? new AuthorizationModel(token.Code, AuthTokenStatus.InvalidToken)
                : new AuthorizationModel(token.Code, AuthTokenStatus.Successful);

            // The event is raised synchronously on the caller's thread, which is the HTTP request
            // thread when the controller calls this.
            TriggerTokenReceivedEvent(this, authResult);
        }

        /// <summary>
        ///     Called by this class or external classes that received an auth token, sets up and runs an event.
        /// </summary>
        /// <param name="sender">The object that is running this method.</param>
        /// <param name="authResult">The AuthorizationModel instance that contains the received token.</param>
        public void TriggerTokenReceivedEvent(object sender, AuthorizationModel authResult)
        {
            // The delegate is read once, so an unsubscribe after the null check cannot cause a
            // null call. With no subscribers the result is dropped, and an exception from a
            // handler reaches the caller.
            OnTokenReceivedEvent?.Invoke(sender, authResult);
        }
    }
}
