// Stand-in for the host's progress area (IProgressManager): keeps the registered tasks in a collection the host window can show.
using System.Collections.ObjectModel;
using System.Threading;
using Kies.Interface.Framework;

namespace Kies.Host
{
    public class ProgressManager : IProgressManager
    {
        private readonly SynchronizationContext _ui = SynchronizationContext.Current;

        public ProgressManager()
        {
            Tasks = new ObservableCollection<ITaskProvider>();
        }

        public ObservableCollection<ITaskProvider> Tasks { get; private set; }

        public void RegisterTask(ITaskProvider task)
        {
            HostThread.Run(_ui, () =>
            {
                if (!Tasks.Contains(task))
                {
                    Tasks.Add(task);
                }
            });
        }

        public void DeRegisterTask(ITaskProvider task)
        {
            HostThread.Run(_ui, () => Tasks.Remove(task));
        }
    }
}
