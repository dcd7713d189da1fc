/*
 * Pairs one aggregated value with the tick timestamp of its computation.
 */
namespace Obrotro.CloudServices.Diagnostics.Performance
{
    public sealed class Aggregation<T>
    {
        public T Value { get; set; }

        public long Timestamp { get; set; }
    }
}
