/*
 * Hands out a semaphore for each topic and is disposable itself.
 */
using System;
using System.Threading;

namespace Obrotro.CloudServices.MessageBroker.Interfaces
{
    public interface ITopicLocks : IDisposable
    {
        SemaphoreSlim GetTopicSemaphore(string topic);
    }
}
