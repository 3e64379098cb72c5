/*
 * Extension methods that attach a continuation to a task, running only if the task faults, which
 * sends each exception from AggregateExceptionHelper.GetInnerExceptions to the logger's Error
 * method. Each overload returns the original task rather than the continuation, so callers keep
 * awaiting or chaining the work itself. The cancellation-token overloads forward to the variant
 * that also takes a scheduler, passing TaskScheduler.Default.
 */
namespace AlbeLix.Extensions.System.Threading.Tasks
{
    #region Using Directives

    using AlbeLix.Helper;

    using CytaLin.Commons.Interfaces;

    using global::System;
    using global::System.Threading;
    using global::System.Threading.Tasks;

    #endregion

    public static class TaskExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// The continuation is attached without a scheduler argument, so ContinueWith uses
        /// TaskScheduler.Current, which may differ from the Default scheduler the token overloads
        /// pick.
        /// </summary>
        public static Task LogExceptions(this Task task, ICytaLin logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            // Reading Exception inside the continuation marks the fault as observed, so the task's
            // exception is not left unobserved once this has run.
            task.ContinueWith(
                t =>
                {
                    if (t.Exception == null)
                    {
                        return;
                    }

                    foreach (var exception in AggregateExceptionHelper.GetInnerExceptions(task.Exception))
                    {
                        logger.Error(exception);
                    }
                },
                TaskContinuationOptions.OnlyOnFaulted);

            // The continuation's own task is discarded; returning the input lets calls like
            // SomeWork().LogExceptions(log) be awaited with the original result and fault.
            return task;
        }

        public static Task LogExceptions(
            this Task task,
            CancellationTokenSource cts,
            ICytaLin logger)
        {
            // This delegates to the four-argument overload, so a null cts or logger is rejected
            // there.
            return LogExceptions(task, cts, logger, TaskScheduler.Default);
        }

        public static Task LogExceptions(
            this Task task,
            CancellationTokenSource cts,
            ICytaLin logger,
            TaskScheduler taskScheduler)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (cts == null)
            {
                throw new ArgumentNullException("cts");
            }

            if (taskScheduler == null)
            {
                throw new ArgumentNullException("taskScheduler");
            }

            // If cts is cancelled before the task faults, the continuation is cancelled instead of
            // run, and the fault is not logged by this call.
            task.ContinueWith(
                t =>
                {
                    if (t.Exception == null)
                    {
                        return;
                    }

                    foreach (var exception in AggregateExceptionHelper.GetInnerExceptions(task.Exception))
                    {
                        logger.Error(exception);
                    }
                },
                cts.Token,
                TaskContinuationOptions.OnlyOnFaulted,
                taskScheduler);

            return task;
        }

        /// <summary>
        /// This matches the non-generic overload; it is kept separate so the caller gets back
        /// Task&lt;T&gt; and can still read Result.
        /// </summary>
        public static Task<T> LogExceptions<T>(this Task<T> task, ICytaLin logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            task.ContinueWith(
                t =>
                {
                    if (t.Exception == null)
                    {
                        return;
                    }

                    foreach (var exception in AggregateExceptionHelper.GetInnerExceptions(task.Exception))
                    {
                        logger.Error(exception);
                    }
                },
                TaskContinuationOptions.OnlyOnFaulted);

            return task;
        }

        public static Task<T> LogExceptions<T>(
            this Task<T> task,
            CancellationTokenSource cts,
            ICytaLin logger)
        {
            // This resolves to the generic four-argument overload below, as the task argument is
            // Task<T>.
            return LogExceptions(task, cts, logger, TaskScheduler.Default); 
        }

        public static Task<T> LogExceptions<T>(
            this Task<T> task,
            CancellationTokenSource cts,
            ICytaLin logger,
            TaskScheduler taskScheduler)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (cts == null)
            {
                throw new ArgumentNullException("cts");
            }

            if (taskScheduler == null)
            {
                throw new ArgumentNullException("taskScheduler");
            }

            // The token, options and scheduler are passed on as in the non-generic version; a
            // cancelled cts likewise skips logging.
            task.ContinueWith(
                t =>
                {
                    if (t.Exception == null)
                    {
                        return;
                    }

                    foreach (var exception in AggregateExceptionHelper.GetInnerExceptions(task.Exception))
                    {
                        logger.Error(exception);
                    }
                },
                cts.Token,
                TaskContinuationOptions.OnlyOnFaulted,
                taskScheduler);

            // The caller gets back the same Task<T>, not the logging continuation.
            return task;
        }

        #endregion
    }
}
