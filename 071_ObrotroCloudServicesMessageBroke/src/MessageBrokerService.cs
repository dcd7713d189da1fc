/*
 * Hosts the message broker as a Windows service, where starting and stopping the service starts
 * and stops one lazily created broker. Start() lets a console host drive the same path. With
 * IsConsole set, exceptions from startup and shutdown reach the caller instead of being written to
 * the service event log.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.ServiceProcess;

namespace Obrotro.CloudServices.MessageBroker
{
    [ExcludeFromCodeCoverage]
    internal class MessageBrokerService : ServiceBase
    {
        // ReSharper disable once InconsistentNaming
        private IContainer components = null;

        /// <summary>
        /// The broker is built on the first access of the MessageBroker property, which is the
        /// first OnStart or OnStop call.
        /// </summary>
        private readonly Lazy<MessageBroker> _messageBroker = new Lazy<MessageBroker>(() => new MessageBroker(null));

        public MessageBrokerService()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                base.OnStart(args);
                MessageBroker.Start();
            }
            catch (Exception ex)
            {
                // When running as a service, failures are only logged, so the service control call
                // still returns normally.
                if (IsConsole)
                {
                    throw;
                }

                EventLog.WriteEntry(ex.ToString(), EventLogEntryType.Error);
            }
        }

        internal void Start()
        {
            IsConsole = true;
            OnStart(null);
        }

        protected override void OnStop()
        {
            try
            {
                base.OnStop();
                MessageBroker.Stop();
            }
            catch (Exception ex)
            {
                if (IsConsole)
                {
                    throw;
                }

                EventLog.WriteEntry(ex.ToString(), EventLogEntryType.Error);
            }
        }

        internal bool IsConsole { get; set; }

        private MessageBroker MessageBroker => _messageBroker.Value;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "MessageBroker";
        }
    }
}
