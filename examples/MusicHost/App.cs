using System;
using System.Windows;

namespace MusicHost
{
    public static class App
    {
        // The host window is built once the dispatcher runs, so the host's services capture its thread.
        [STAThread]
        public static void Main()
        {
            Application application = new Application();
            application.Startup += (sender, e) => new MainWindow().Show();
            application.Run();
        }
    }
}
