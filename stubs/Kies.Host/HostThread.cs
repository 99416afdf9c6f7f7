// Part of the stand-in host: runs a change on the thread that owns the host window (captured when a service is built), as the host's own services do.
using System;
using System.Threading;

namespace Kies.Host
{
    public static class HostThread
    {
        public static void Run(SynchronizationContext ui, Action action)
        {
            if (ui == null || ui == SynchronizationContext.Current)
            {
                action();
            }
            else
            {
                ui.Send(state => action(), null);
            }
        }
    }
}
