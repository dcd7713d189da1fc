using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AgentFoundation.Common.Clients
{
  public class ChannelCommunicationBase<T> : IDisposable
  {
    protected T Channel;
    private readonly IChannelFactory<T> _channelFactory;
    private readonly string _endpointPath;

    public ChannelCommunicationBase(string endpointPath,  ILogContext logContext, IChannelFactory<T> channelFactory = null)
    {
      _endpointPath = endpointPath;

      // Build the binding configuration
      var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport)
      {
        SendTimeout = TimeSpan.FromMinutes(5),
        ReceiveTimeout = TimeSpan.FromMinutes(5),
        MaxReceivedMessageSize = 2000000000,
        MaxBufferSize = 2000000000,
        ReaderQuotas =
        {
          MaxDepth = 64,
          MaxStringContentLength = int.MaxValue,
          MaxArrayLength = int.MaxValue,
          MaxBytesPerRead = 4096,
          MaxNameTableCharCount = int.MaxValue
        }
      };

      // For tests
      _channelFactory = channelFactory ??
                        new ChannelFactory<T>(binding, new EndpointAddress(_endpointPath));


      // Context for transaction/correlation info
      if (_channelFactory as ChannelFactory<T> is { } channelFactoryAsT)
      {
        // Only a real ChannelFactory exposes an endpoint, so injected test factories get neither
        // the correlation behavior nor the raised object graph limit.
        channelFactoryAsT.Endpoint.EndpointBehaviors.Add(new TransactionEndpointBehavior(logContext));
        foreach (var op in channelFactoryAsT.Endpoint.Contract.Operations)
        {
          // Operations without a data contract serializer behavior keep their default limit.
          if (op.Behaviors[typeof(DataContractSerializerOperationBehavior)] is DataContractSerializerOperationBehavior
            dataContractBehavior)
            dataContractBehavior.MaxItemsInObjectGraph = int.MaxValue;
        }
      }

      CreateChannel();
    }

    /// <summary>
    /// Reports the factory's state, not the current channel's.
    /// </summary>
    public CommunicationState CommunicationState => _channelFactory.State;

    /// <summary>
    /// Handles different exceptions which could be thrown during WCF Communication
    /// between Client and Service.
    /// This function invokes the respective proxy methods asked to be invoked to
    /// the communication service through the IpcChannel
    /// </summary>
    /// <typeparam name="TI"></typeparam>
    /// <param name="action"></param>
    /// <returns></returns>
    protected TI InternalCall<TI>(Func<TI> action)
    {
      try
      {
        return action();
      }
      catch (CommunicationObjectFaultedException)
      {
        // A faulted channel rejects every later call, so a new one is made before rethrowing; the
        // caller still sees the original error and may retry on the fresh channel.
        CreateChannel();
        throw;
      }
      catch (System.IO.PipeException)
      {
        // The pipe broke, so the channel is rebuilt for the next call before the error propagates.
        CreateChannel();
        throw;
      }
      catch (EndpointNotFoundException)
      {
        // The service may have been down; a new channel lets a later call reach it once it is
        // back.
        CreateChannel();
        throw;
      }
    }

    protected void CreateChannel()
    {
      // The previous channel is released first; on the first call from the constructor it is still
      // unset.
      Channel.DisposeEx();

      // For unit tests
      if (_channelFactory as ChannelFactory<T> is { } factoryAsT)
        Channel = factoryAsT.CreateChannel();
      else
        Channel = _channelFactory.CreateChannel(new EndpointAddress(_endpointPath));

      // For synchronous queries setting operationtimeout to 5 minutes
      // Timeout on Send is set at 5 minutes, receive timeout is set at 5 minutes on the binding
      // Defaults to 1 minute
      if (Channel as IContextChannel is { } channelAsContextChannel)
        channelAsContextChannel.OperationTimeout = TimeSpan.FromMinutes(5);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      Channel.DisposeEx();

      // Check is to avoid unit tests from failing
      if (_channelFactory is null || _channelFactory.State == CommunicationState.Closed) return;

      try
      {
        _channelFactory.Close();
      }
      catch (Exception)
      {
        // Close can throw on a faulted factory; Abort tears it down without waiting.
        _channelFactory.Abort();
      }
    }
  }
}
