/*
 * Wraps a Redis command result so it can be read either as one value or as nested results. The
 * constructor tries once to view the result as an array and stores it. The count, composite flag
 * and indexer all read that stored array. Each indexed element is wrapped again, so nesting
 * recurses, and the conversions hand the value to the library's own conversions.
 */
using StackExchange.Redis;
using System;

namespace Obrotro.CloudServices.Redis
{
    public struct CacheResult
    {
        RedisResult _value;
        RedisResult[] _compositeValue;

        internal CacheResult(RedisResult result)
        {
            this._value = result;
            // A failed cast is swallowed and leaves the array null, so the result reads as a
            // single value.
            try {
                this._compositeValue = (RedisResult[])this._value;
            } catch (Exception) {
                this._compositeValue = null;
            }
        }

        public bool IsNull
        {
            // A default-constructed struct has a null _value, so that case also counts as null.
            get { return ((_value == null) || (_value.IsNull)); }
        }

        public bool IsComposite
        {
            // An empty array gives a count of 0, so it is not composite.
            get { return (CompositeResultCount > 0); }
        }

        public int CompositeResultCount
        {
            get { return _compositeValue == null ? 0 : _compositeValue.Length; }
        }

        public CacheResult this[int index]
        {
            get
            {
                if (_compositeValue == null) {
                    throw new InvalidOperationException();
                }

                if (index < 0 || index >= _compositeValue.Length) {
                    throw new ArgumentOutOfRangeException("index");
                }
                return new CacheResult(_compositeValue[index]);
            }
        }

        public static explicit operator Boolean(CacheResult result)
        {
            return (Boolean)result._value;
        }

        public static explicit operator Int32(CacheResult result)
        {
            return (Int32)result._value;
        }

        public static explicit operator Int64(CacheResult result)
        {
            return (Int64)result._value;
        }

        public static explicit operator Double(CacheResult result)
        {
            return (Double)(Double)result._value;
        }

        public static explicit operator String(CacheResult result)
        {
            return (String)result._value;
        }
    }
}
