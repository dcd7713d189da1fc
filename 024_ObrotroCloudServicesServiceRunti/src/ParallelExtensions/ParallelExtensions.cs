/*
 * Runs an async delegate over each element of a sequence with at most maxDegreeOfParallelism loops
 * working at once, recording each element's exception instead of letting one failure stop the
 * rest. Elements are first copied into a list of mutable work items, and the partitioner hands
 * that list out to the loops. Each loop handles its items one after another. Once Task.WhenAll has
 * waited for every loop, the work items are projected into immutable result objects. ThrowIfFailed
 * can then rethrow the first recorded failure, and Results pulls out the produced values.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.ServiceRuntime.ParallelExtensions
{
	/// <summary>
	/// Immutable outcome for one element of ForEachItemAsync; Exception holds the captured failure
	/// and is null on success.
	/// </summary>
	public sealed class ForEachItemExceptionResult<T>
	{
		public ForEachItemExceptionResult(T item, ExceptionDispatchInfo exception = null)
		{
			Item = item;
			Exception = exception;
		}
		public T Item { get; }
		public ExceptionDispatchInfo
Exception { get; }
	}

	/// <summary>
	/// Immutable outcome for one element of SelectAsync; for a failed element Result keeps its
	/// default value and Exception is set.
	/// </summary>
	public sealed class ForEachItemExceptionResult<TSource, TResult>
		{
			public ForEachItemExceptionResult(TSource item, TResult result = default, ExceptionDispatchInfo exception = null)
			{
				Item = item;
				Result = result;
				Exception = exception;
			}
			public TSource Item { get; }
			public TResult Result { get; }
			public ExceptionDispatchInfo
Exception { get; }
	}
	
	public static class ParallelExtensions
	{
	
		/// <summary>
		/// Mutable holder written by the single loop that processes its item and read only after
		/// all loops have finished.
		/// </summary>
		private sealed class ForEachWorkItem<T>
		{
			public T Item { get; set; }
			public ExceptionDispatchInfo Exception { get; set; }
		}
		

		private sealed class ForEachWorkItem<T, TResult>
		{
			public T Item { get; set; }
			public TResult Result { get; set; }
			public ExceptionDispatchInfo Exception { get; set; }
		}
		
		
		public static async Task<IEnumerable<ForEachItemExceptionResult<TSource, TResult>>> SelectAsync<TSource, TResult>(this IEnumerable<TSource> source, int maxDegreeOfParallelism, Func<TSource, Task<TResult>> body)
		{
			// Materialising the list enumerates the source once and keeps the work items
			// reachable, so their outcomes can be read back in source order after processing.
			var items = source.Select(x => new ForEachWorkItem<TSource, TResult> {Item = x}).ToList();
			await Task.WhenAll(Partitioner.Create(items).GetPartitions(maxDegreeOfParallelism).Select(
				async partition =>
				{
					using (partition)
					{
						while (partition.MoveNext())
						{
							await ProcessSelectAsync(partition.Current, body).ConfigureAwait(false);
						}
					}
				})).ConfigureAwait(false);
			
			// The projection is lazy and covers successes and failures alike, so each enumeration
			// builds fresh result objects from the shared work items.
			return items.Select(x => new ForEachItemExceptionResult<TSource, TResult>(x.Item, x.Result, x.Exception));
		}

		/// <summary>
		/// Catches every exception from the delegate, including a faulted task, and stores it with
		/// its original stack so SelectAsync itself never throws for a single item.
		/// </summary>
		private static async Task ProcessSelectAsync<TSource, TResult>(ForEachWorkItem<TSource, TResult> item, Func<TSource, Task<TResult>> body)
		{
			try
			{
				item.Result = await body(item.Item).ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				item.Exception = ExceptionDispatchInfo.Capture(exception);
			}
		}
		
		public static async Task<IEnumerable<ForEachItemExceptionResult<T>>> ForEachItemAsync<T>(this IEnumerable<T> source, int maxDegreeOfParallelism, Func<T, Task> body)
		{
			var items = source.Select(x => new ForEachWorkItem<T> {Item = x}).ToList();
			await Task.WhenAll(Partitioner.Create(items).GetPartitions(maxDegreeOfParallelism).Select(
				async partition =>
				{
					using (partition)
					{
						while (partition.MoveNext())
						{
							await ProcessForEachItemAsync(partition.Current, body).ConfigureAwait(false);
						}
					}
				})).ConfigureAwait(false);
			// Only failed items are returned, so an empty sequence means every delegate call
			// completed without an exception.
			return items.Where(x => x.Exception != null).Select(x => new ForEachItemExceptionResult<T>(x.Item, x.Exception));
		}

		private static async Task ProcessForEachItemAsync<T>(ForEachWorkItem<T> item, Func<T, Task> body)
		{
			try
			{
				await body(item.Item).ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				item.Exception = ExceptionDispatchInfo.Capture(exception);
			}
		}

		public static void ThrowIfFailed<T>(this IEnumerable<ForEachItemExceptionResult<T>> results)
		{
			var resultList = results?.ToList();
			if (resultList == null || !resultList.Any())
			{
				return;
			}

			// Throw on the captured ExceptionDispatchInfo rethrows the original exception with its
			// original stack trace; if no result carries an exception, nothing happens.
			resultList.FirstOrDefault(x => null != x.Exception)?.Exception.Throw();
		}
		
		public static void ThrowIfFailed<TSource, TResult>(this IEnumerable<ForEachItemExceptionResult<TSource, TResult>> results)
		{
			var resultList = results?.ToList();
			if (resultList == null || !resultList.Any())
			{
				return;
			}

			resultList.FirstOrDefault(x => null != x.Exception)?.Exception.Throw();
		}

		/// <summary>
		/// Failed items still contribute their default Result unless the predicate rejects it; for
		/// example, with int results and predicate x =&gt; x != 0, the zeros left by failures are
		/// dropped.
		/// </summary>
		public static IList<TResult> Results<TSource, TResult>(this IList<ForEachItemExceptionResult<TSource, TResult>> results, Func<TResult, bool> predicate = null)
		{
			return results == null || !results.Any()
				? Array.Empty<TResult>()
				: results.Select(x => x.Result).Where(x => predicate == null || predicate(x)).ToList();
		}
	}
}
