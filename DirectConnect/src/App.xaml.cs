using System.Windows;

using Pritebex.Toolkit;

namespace DirectConnect
{
    public partial class App : Application
    {
        private Bootstrapper _bootstrapper = new Bootstrapper();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Tray app: closing a window such as the about box must not end the process. Shutdown
            // happens only when called explicitly.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            this._bootstrapper.Run(e.Args);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // if app is shutdown by itself (e.ApplicationExitCode == -1),
            // bootstrapper has been stopped when the mutex exists already 
            if (e.ApplicationExitCode != -1)
            {
                this._bootstrapper.Stop();
            }

            base.OnExit(e);
        }
    }
}
