using System;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;

namespace LORRONIX.ImageProcessor2
{
    /// <summary>
    /// Provides a way to invoke functions and actions from a worker thread, on objects belonging to the Dispatcher thread
    /// </summary>
    public class SafeDispatcher
    {
        public delegate void ErrorHandler(Exception Error);

        private Dispatcher dispatcher;

        public SafeDispatcher(Dispatcher Dispatcher)
        {
            this.dispatcher = Dispatcher;
        }

        /// <summary>
        /// Synchronously invokes a given delegate (with arguments) on the dispatcher thread.
        /// If the calling is the dispatcher thread already, then an ordinary invocation is done.
        /// </summary>
        /// <param name="Method">Delegate to call</param>
        /// <param name="args">Arguments to pass, if it is an instance method, then first must be the caller object</param>
        /// <returns>Whatever the method returns</returns>
        public object Invoke(Delegate Method, params object[] args)
        {
            // Compares thread IDs so a call already on the UI thread runs directly; a synchronous
            // dispatch to its own thread would be pointless.
            if (Thread.CurrentThread.ManagedThreadId == dispatcher.Thread.ManagedThreadId)
            {
                try
                {
                    return Method.DynamicInvoke(args);
                }
                catch (TargetInvocationException tie)
                {
                    // DynamicInvoke wraps thrown exceptions; rethrowing the inner one gives
                    // callers the real exception type, though its original stack trace is lost.
                    throw tie.InnerException;
                }
            }
            
            // The closure fills this holder on the UI thread; it is read only after
            // dispatcher.Invoke returns, so the worker sees the finished result.
            AsyncResult result_receiver = new AsyncResult();

            System.Action operation = delegate() 
            {
                try 
                { 
                    result_receiver.result_object = Method.DynamicInvoke(args);
                    result_receiver.success = true;
                }
                catch (TargetInvocationException tie) 
                { 
                    // Only TargetInvocationException is caught here; other exceptions leave the
                    // lambda and come back out of dispatcher.Invoke.
                    result_receiver.result_fault = tie.InnerException;
                    result_receiver.success = false;
                }
            };

            // Background priority lets input and rendering run first, so the worker may wait
            // longer for the result.
            dispatcher.Invoke(operation, DispatcherPriority.Background);

            if (result_receiver.success)
            {
                return result_receiver.result_object;
            }

            throw result_receiver.result_fault;
        }

        /// <summary>
        /// Synchronously invokes a given method on the dispatcher thread. 
        /// If the calling is the dispatcher thread already, then an ordinary invocation is done.
        /// </summary>
        /// <param name="Method"></param>
        public void Invoke(System.Action Method)
        {
            if (Thread.CurrentThread.ManagedThreadId == dispatcher.Thread.ManagedThreadId)
            {
                // A direct Action call does not wrap exceptions in TargetInvocationException, so
                // this catch only catches one thrown by the action itself.
                try 
                {
                    Method.Invoke();
                }
                catch (TargetInvocationException tie ) 
                {
                    throw tie.InnerException;
                }
                return;
            }

            AsyncResult result_receiver = new AsyncResult();

            System.Action operation = delegate() 
            { 
                try 
                {
                    Method.Invoke();
                    result_receiver.success = true;
                }
                catch (TargetInvocationException tie) 
                {
                    result_receiver.result_fault = tie.InnerException;
                    result_receiver.success = false; 
                }
            };

            // Blocks the worker until the action has run on the UI thread.
            dispatcher.Invoke(operation, DispatcherPriority.Background);

            if (!result_receiver.success)
            {
                throw result_receiver.result_fault;
            }
        }

        /// <summary>
        /// Requests the dispatcher to execute delegate. If the dispatcher is not occupied,
        /// it will be executed immediately. Otherwise, the delegate will be enqueued and will
        /// be executed when all previous delegation are executed, or when the dispatcher is idle.
        /// Synchronous class with "Invoke" is similar but the calling thread is blocked until the
        /// execution is terminated.
        /// A TargetInvocationException raised by the delegate is passed to the
        /// ErrorHandler; without one it is left unhandled as it is.
        /// </summary>
        /// <param name="Method">What to execute</param>
        public void AsyncInvoke(System.Action Method, ErrorHandler handler = null)
        {
            // This is a helper lambda function that passes invocation exceptions to the handler
            System.Action operation = delegate() 
            {
                try
                {
                    Method.Invoke();
                }
                catch (TargetInvocationException tie) when (handler != null)
                {
                    handler(tie);
                }
            };

            dispatcher.BeginInvoke(operation, DispatcherPriority.Background);
        }
        
        /// <summary>
        /// Result holder shared between the worker thread and the UI-thread closure.
        /// </summary>
        private class AsyncResult
        {
            public bool success = false;
            public object result_object;
            public Exception result_fault;
        }
    }
    
}
