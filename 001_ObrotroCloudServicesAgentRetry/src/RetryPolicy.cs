/*
 * Holds a delay algorithm, a transient-error detector and a try limit, and decides for each failed
 * attempt whether another try is allowed.
 */
using System;

namespace Obrotro.CloudServices.Agent.Retry
{
	public class RetryPolicy
	{
		public const int UnlimitedAttempts = 0;

		private readonly int _maxAttempts;

		public RetryPolicy(IDelayAlgorithm algorithm, ITransientErrorDetector detector, int maxTries = 3)
		{
			if (algorithm == null) throw new ArgumentNullException(nameof(algorithm));
			if (detector == null) throw new ArgumentNullException(nameof(detector));
			if (maxTries != UnlimitedAttempts && maxTries < 1) throw new ArgumentOutOfRangeException(nameof(maxTries));

			DelayAlgorithm = algorithm;
			Detector = detector;
			_maxAttempts = maxTries;
		}

		public bool ShouldRetry(Exception error, int attempt)
		{
			// With maxTries 3, failures on attempts 1 and 2 are retried and the failure on attempt
			// 3 is final; the detector is asked only while the limit allows.
			return (_maxAttempts == UnlimitedAttempts || attempt < _maxAttempts) 
				&& Detector.IsTransient(error);
		}

		public TimeSpan GetDelay(int attempt) => DelayAlgorithm.GetDelay(attempt);

		public IDelayAlgorithm DelayAlgorithm { get; }

		public ITransientErrorDetector Detector { get; }
	}
}
