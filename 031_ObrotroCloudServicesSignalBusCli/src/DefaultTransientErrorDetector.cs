/*
 * Classifies any exception as transient unless it is one of four excluded types.
 */
using Obrotro.CloudServices.Agent.Retry;
using System;

namespace Obrotro.CloudServices.SignalBus.Client
{
    public class DefaultTransientErrorDetector : ITransientErrorDetector
    {
        public bool IsTransient(Exception error)
        {
            if (error is System.OutOfMemoryException)
                return false;
            if (error is FormatException)
                return false;
            // Type tests also match derived types, so ArgumentNullException and
            // ArgumentOutOfRangeException count as non-transient too.
            if (error is System.ArgumentException)
                return false;
            if (error is System.NullReferenceException)
                return false;
            return true;
        }
    }
}
