using System;
using System.Threading.Tasks;

namespace AppControlloBiglietti.Data
{
    /// <summary>
    /// Represents an asynchronous operation that can be lazily evaluated.
    /// </summary>
    /// <typeparam name="T">Specifies the type of result produced by this <see cref="AsyncLazy{T}"/>.</typeparam>
    public class AsyncLazy<T>
    {
        /// <summary>
        /// Lazy makes the factory run once, and every awaiter shares the same Task.
        /// </summary>
        readonly Lazy<Task<T>> instance;

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncLazy{T}"/> class.
        /// </summary>
        /// <param name="factory">The delegate that is invoked on a background thread to produce the value when it is needed.</param>
        public AsyncLazy(Func<T> factory)
        {
            // Task.Run moves the factory off the calling thread, so awaiting it never blocks the
            // UI thread on the first access.
            instance = new Lazy<Task<T>>(() => Task.Run(factory));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncLazy{T}"/> class.
        /// </summary>
        /// <param name="factory">The asynchronous delegate that is invoked on a background thread to produce the value when it is needed.</param>
        public AsyncLazy(Func<Task<T>> factory)
        {
            instance = new Lazy<Task<T>>(() => Task.Run(factory));
        }

        /// <summary>
        /// Asynchronous infrastructure support. This method permits instances of <see cref="AsyncLazy{T}"/> to be await'ed.
        /// </summary>
        public System.Runtime.CompilerServices.TaskAwaiter<T> GetAwaiter() { return instance.Value.GetAwaiter(); }

        /// <summary>
        /// Starts the asynchronous initialization, if it has not already started.
        /// </summary>
        public void Start() { var unused = instance.Value; }
    }
}
