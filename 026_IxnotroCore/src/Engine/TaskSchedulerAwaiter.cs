/*
 * Makes a TaskScheduler awaitable. GetAwaiter wraps the scheduler in an awaiter, and the code
 * after the await runs as a new task started on that scheduler.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Ixnotro.Core.Engine
{
    public class TaskSchedulerAwaiter : INotifyCompletion
    {
        private readonly TaskScheduler _scheduler;

        public TaskSchedulerAwaiter(TaskScheduler scheduler)
        {
            _scheduler = scheduler;
        }

        /// <summary>
        /// Always false, so each await suspends and hops onto the scheduler, even when the code is
        /// already running on it.
        /// </summary>
        public bool IsCompleted => false;

        public void OnCompleted(Action continuation)
        {
            var task = new Task(continuation);
            task.Start(_scheduler);
        }

        public void GetResult()
        {
        }
    }

    public static class TaskSchedulerAwaiterEx
    {
        public static TaskSchedulerAwaiter GetAwaiter(this TaskScheduler self)
        {
            return new TaskSchedulerAwaiter(self);
        }
    }
}
