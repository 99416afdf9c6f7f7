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

    /// <summary>
    /// Title and Current tell the host's progress area when they change.
    /// </summary>
    public class TaskProvider : Kies.MVVM.ViewModelBase, ITaskProvider
    {
        private string _title;
        private int _current;

        public event Action<ITaskProvider> Aborted;
        public event Action<ITaskProvider> Completed;

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public int Current
        {
            get { return _current; }
            set
            {
                _current = value;
                OnPropertyChanged("Current");
            }
        }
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
