/*
 * Contract for a periodic metric sender: Start loops until cancelled or stopped, Stop ends it, and
 * events signal around each send.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.CustomMetrics
{
    public interface ICustomMetricSender
    {
        event EventHandler OnMetricsSent;
        event EventHandler OnBeforeMetricsSend;

        Task Start(CancellationToken cancel);
        void Stop();
    }
}
