/*
 * Caches one lazily built instance of T, made by a replaceable factory delegate and guarded by a
 * lock for each seam. Assigning Factory clears the cache, so the next Instance read calls the new
 * delegate.
 */
using System;
using System.Diagnostics;

namespace Obrotro.IMA.Interop
{
    internal class TypeSeam<T>
    {
        private readonly object SyncObject = new object();


        private T _instance;
        private TypeFactory<T> _factory;
        public TypeSeam(TypeFactory<T> factory)
        {
            Factory = factory;
        }

        public TypeSeam(Type realType)
        {
            // Rejects a wrong type here, at construction, instead of failing with an
            // InvalidCastException at the first Instance read.
            if (!typeof(T).IsAssignableFrom(realType))
                throw new ArgumentException(realType.ToString() + " does not implement " + typeof(T).ToString(), "realType");

            UseSimpleFactory(realType);
        }

        public T Instance
        {
            [DebuggerStepThrough]
            get
            {
                lock (SyncObject)
                {
                    if (_instance == null)
                    {
                        // If the factory throws, nothing is cached, and the next read calls it
                        // again.
                        _instance = Factory();
                    }

                    return _instance;
                }
            }
        }

        public TypeFactory<T> Factory
        {
            [DebuggerStepThrough]
            get { return _factory; }
            set
            {
                lock (SyncObject)
                {
                    _factory = value;
                    _instance = default(T); // trigger re-instantiation of instance
                }
            }
        }
        public void UseSimpleFactory(Type newType)
        {
            // Activator needs a public parameterless constructor on newType, and each call builds
            // a new object.
            Factory = () => (T)Activator.CreateInstance(newType);
        }
    }
}
