/*
 * Turns an unhandled exception in a WCF service into a typed fault that carries only the exception
 * message. When WCF applies dispatch behaviors, the attribute, used as a service behavior, adds
 * one ErrorHandler to each ChannelDispatcher. That handler marks the error handled and replaces
 * the reply with a FaultException<AgentWatchDogFault>.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Obrotro.CloudServices.AgentWatchDog.Wcf
{
    [Serializable]
    public class AgentWatchDogFault : Exception
    {
        public AgentWatchDogFault(string message) : base(message)
        {
        }

        protected AgentWatchDogFault(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    internal sealed class ErrorHandler : IErrorHandler
    {
        /// <summary>
        /// Returning true tells WCF the error is handled, so it does not abort the session or
        /// instance context.
        /// </summary>
        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion ver, ref Message msg)
        {
            // Only error.Message reaches the client; the stack trace and inner exceptions are
            // dropped, and the action is the fixed string "AgentWatchDogFault".
            var fault = new FaultException<AgentWatchDogFault>(new AgentWatchDogFault(error.Message)).CreateMessageFault();
            msg = Message.CreateMessage(ver, fault, "AgentWatchDogFault");
        }
    }

    public sealed class ErrorHandlingBehaviorAttribute : Attribute, IServiceBehavior
    {
        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcherBase channel in serviceHostBase.ChannelDispatchers)
            {
                var dispatcher = channel as ChannelDispatcher;

                // Entries that are not a ChannelDispatcher have no ErrorHandlers collection and
                // are skipped.
                if (dispatcher == null)
                {
                    continue;
                }

                dispatcher.ErrorHandlers.Add(new ErrorHandler());
            }
        }
    }
}
