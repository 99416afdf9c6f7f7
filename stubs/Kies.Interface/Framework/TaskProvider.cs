// Stand-in for the host's progress-task contract (Kies.Interface.Framework): a task shown in the host's progress area.
using System;

namespace Kies.Interface.Framework
{
    public interface ITaskProvider
    {
        event Action<ITaskProvider> Aborted;
        event Action<ITaskProvider> Completed;

        string Title { get; set; }
        int Current { get; set; }
        bool IsShowAbortButton { get; set; }
        bool IsAborted { get; }

        void Abort();
        void Complete();
    }

    public class TaskProvider : ITaskProvider
    {
        public event Action<ITaskProvider> Aborted;
        public event Action<ITaskProvider> Completed;

        public string Title { get; set; }
        public int Current { get; set; }
        public bool IsShowAbortButton { get; set; }
        public bool IsAborted { get; private set; }

        public void Abort()
        {
            IsAborted = true;
            if (Aborted != null)
            {
                Aborted(this);
            }
        }

        public void Complete()
        {
            Current = 100;
            if (Completed != null)
            {
                Completed(this);
            }
        }
    }
}
