/*
 * Turns an awaited task into a TaskResult: on completion Success is true and Data holds the value;
 * on failure Success is false, with the exception and its message. The non-generic overload adapts
 * a plain Task through ToResultTask, so both overloads share one busy-marking path.
 */
using System;
using System.Threading.Tasks;
using Dalnolia.Mobile.Base;

namespace Dalnolia.Mobile.Extensions
{
    public class TaskResult
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public Exception Exception { get; set; }
    }

    public class TaskResult<T> : TaskResult
    {
        public T Data { get; set; }
    }

    public static class TaskExtensions
    {
        /// <summary>
        ///     Awaits the task with the view model marked busy, and turns its outcome (a failure too) into a
        ///     result the caller reads.
        /// </summary>
        public static async Task<TaskResult> WithBusyIndicator(this Task task, BaseViewModel viewModel = null)
        {
            // The TaskResult<bool> is returned as a plain TaskResult; its Data of true carries
            // nothing for callers.
            var result = await WithBusyIndicator(ToResultTask(task), viewModel);
            return result;
        }

        public static async Task<TaskResult<T>> WithBusyIndicator<T>(this Task<T> task, BaseViewModel viewModel = null)
        {
            // IsBusy is set before awaiting and cleared in finally, even on failure. With no view
            // model, the call only converts the outcome.
            if (viewModel != null)
                viewModel.IsBusy = true;

            try
            {
                return new TaskResult<T> { Success = true, Data = await task };
            }
            catch (Exception ex)
            {
                // Every exception is caught, cancellation included, so callers check Success
                // rather than catching.
                return new TaskResult<T> { Success = false, Message = ex.Message, Exception = ex };
            }
            finally
            {
                if (viewModel != null)
                    viewModel.IsBusy = false;
            }
        }

        private static async Task<bool> ToResultTask(Task task)
        {
            await task;
            return true;
        }
    }
}
