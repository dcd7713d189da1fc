/*
 * Pairs a value with its entity tag; Default holds the type's default value with an empty tag.
 */
namespace Obrotro.CloudServices.Redis
{
    public class ETaggedValue<T>
    {
        public ETaggedValue(T value, string eTag)
        {
            Result = value;
            ETag = eTag;
        }

        public T Result { get; }
        public string ETag { get; }

        public static readonly ETaggedValue<T> Default = new ETaggedValue<T>(default(T), string.Empty);
    }
}
