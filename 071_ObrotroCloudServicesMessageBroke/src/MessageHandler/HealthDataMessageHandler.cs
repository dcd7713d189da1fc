/*
 * Answers a health data request with one result about the message broker's message count. It looks
 * up the shared message count counter and aggregates it. Its last value goes into the live data
 * point, and its current value goes into a sampled point stamped as the hour ending at the request
 * time. The counter's aggregations are then cleared, so the next request starts from a fresh
 * state. When the counter is missing or is not a Counter<int>, both values are reported as 0. Any
 * HealthDataResults already on the message are replaced.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Handlers;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Messages;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.Diagnostics;
using Obrotro.CloudServices.Diagnostics.Performance;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.MessageBroker.MessageHandler
{
    public class HealthDataMessageHandler : DefaultHealthDataMessageHandler
    {
        private readonly IProviderIdentity _providerIdentity;
        private readonly ILogger _logger;

        public HealthDataMessageHandler(IProviderIdentity providerIdentity, ILogger logger)
        {
            _providerIdentity = providerIdentity ?? throw new ArgumentNullException(nameof(providerIdentity));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public override Task HandleMessage(Message message)
        {
            _logger.Information("Message broker Get Health Data Started");

            // The time is read once, so the live point and the end of the window share the same
            // instant.
            var timeStamp = DateTime.UtcNow;
            // The as cast gives null for a missing counter or one of another type; the
            // null-conditional calls below then skip it.
            var messageCounter = PerformanceContext.Instance.GetCounter(CounterType.MessageCount.ToString()) as Counter<int>;
            messageCounter?.Aggregate(CounterType.MessageCount.ToString(), true);

            message.HealthDataResults = new HealthDataResults()
            {
                Results =
                {
                    new List<HealthDataResult>
                    {
                        new HealthDataResult
                        {
                            Alert = false,
                            Provider = _providerIdentity.Name ?? string.Empty,
                            Version = _providerIdentity.Version ?? string.Empty,
                            Identifier = "Message broker message count",
                            LiveData = new LiveDataPoint
                            {
                                TimeStamp = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(timeStamp),
                                Value = (float)(messageCounter?.LastValue ?? 0),
                            },
                            SampledAverageData = new SampledAverageDataPoint
                            {
                                StartTimeStamp = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(timeStamp - TimeSpan.FromHours(1)),
                                EndTimeStamp = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(timeStamp),
                                Value = (float)(messageCounter?.CurrentValue ?? 0),
                            }
                        }
                    }
                }
            };

            messageCounter?.ClearAggregations();

            return Task.CompletedTask;
        }
    }
}
