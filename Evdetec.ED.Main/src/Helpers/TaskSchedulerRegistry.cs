/*
 * Singleton that holds two schedulers the application can override: a background one and one for
 * UI work. A getter whose field is null returns a built-in fallback, and assigning null brings
 * that fallback back.
 */
using System;
using System.Threading.Tasks;

namespace Evdetec.ED.Main.Helpers
{
    public class TaskSchedulerRegistry
    {
        private readonly static Lazy<TaskSchedulerRegistry> _lazy = new Lazy<TaskSchedulerRegistry>(() => new TaskSchedulerRegistry());

        public static TaskSchedulerRegistry Default
        {
            get { return _lazy.Value; }
        }

        private TaskScheduler _defaultTaskScheduler;
        public TaskScheduler DefaultTaskScheduler
        {
            get
            {
                // Если параметр не инициализирован вернуть дефолтное значение
                return _defaultTaskScheduler != null
                    ? _defaultTaskScheduler
                    : TaskScheduler.Default;
            }

            set { _defaultTaskScheduler = value; }
        }

        private TaskScheduler _uiTaskScheduler;
        public TaskScheduler UITaskScheduler
        {
            get
            {
                // Если параметр не инициализирован вернуть дефолтное значение
                return _uiTaskScheduler != null
                    ? _uiTaskScheduler
                    : TaskScheduler.FromCurrentSynchronizationContext();
            }

            set { _uiTaskScheduler = value; }
        }
    }
}
