/*
 * Starts and stops the tray application. Run refuses anything but OS version 6.2 by shutting down
 * with exit code -1, the code App.OnExit uses to skip Stop. It then sets up logging and the
 * command-line service and, if that service reports IsRunning, hands it the arguments and exits
 * the same way. Otherwise it kills leftover helper processes, registers services in the global
 * container, writes a default settings file if none exists, fires the init event and builds the
 * tray view. Stop releases the single-instance mutex if held, kills the helper processes again and
 * disposes the logger.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Linq;
using System.Xml.Linq;

using Pritebex.Toolkit;

namespace DirectConnect
{
    public class Bootstrapper
    {
        /// <summary>
        /// Name of the single-instance mutex; any process opening a mutex with this name shares it.
        /// </summary>
        const string UID = @"{7A10F9C8-DC31-41fc-BA3F-5254BF8E48C6}";

        /// <summary>
        /// Set only when CreateApplicationInstance created the mutex and owns it; Stop releases it
        /// only in that case.
        /// </summary>
        Mutex _mutex;
        ILogger _logger;

        CommandLineService CommandLineService { get; set; }

        public void Run(string[] args)
        {
            // Only support win8
            var win8 = System.Environment.OSVersion.Version.Major == 6 &&
                System.Environment.OSVersion.Version.Minor == 2;
            // Exit code -1 tells App.OnExit that Stop must not run, since nothing has been started
            // yet.
            if (win8 == false)
            {
                Application.Current.Shutdown(-1);
                return;
            }

            this.ConfigureCommandLineService();
            // When IsRunning is true the arguments are still processed before shutting down; no
            // helper processes are killed and no services are registered in that case.
            if (this.CommandLineService.IsRunning)
            {
                this.CommandLineService.Process(args);
                Application.Current.Shutdown(-1);
                return;
            }

            this.CommandLineService.Process(args);

            // Leftover helper processes are killed before any service is registered, so a new
            // session does not start alongside stale servers.
            this.KillRemoteServers();
            this.RegisterAppServices();
            // Must follow RegisterAppServices, because ConfigureAppServices resolves IDCContext,
            // which RegisterDCContext registers.
            this.ConfigureAppServices();
            
            this.CreateMainView();
        }

        private void ConfigureCommandLineService()
        {
            try
            {
                // Logger creation failures are swallowed, which leaves ILogger unregistered while
                // startup continues.
                _logger = CreateLogger();
                if (_logger != null)
                {
                    Services.Register<ILogger>(_logger);
                }
            }
            catch(Exception)
            {
            }
            // according to the command line args, change the behavior of app
            var context = new CommandLineContext();
            // The context is registered before the service is created and run.
            Services.Register<ICommandLineContext>(context);

            var service = new CommandLineService();
            Services.Register<CommandLineService>(service);
            service.Run();

            this.CommandLineService = service;
        }

        public void Stop()
        {
            // ReleaseMutex runs only when this process owns the mutex, since releasing an unowned
            // mutex throws.
            if (_mutex != null)
            {
                _mutex.ReleaseMutex();
                Logging.Info("Application Exit\n\n");
                
            }
            KillRemoteServers();
            var disposable = _logger as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            
        }

        private bool CreateApplicationInstance()
        {
            var result = false;

            // only one instance is valid for one session
            var mutex = new Mutex(true, UID, out result);

            // result is true only when this call created the named mutex with initial ownership; a
            // second instance gets false and _mutex stays null.
            if (result)
            {
                _mutex = mutex;
            }
            return result;
        }

        private void RegisterAppServices()
        {
            RegisterDCContext();
            RegisterDCDisplayContext();

            RegisterUserServices();
            DCWPF.DisplayTrace.traceSrc.TraceInformation("init trace");
        }

        private void ConfigureAppServices()
        {
            // The settings file is written before the init event fires, so components created
            // afterwards can find it.
            CreateDefaultSettingsFile();

            var context = ServiceLocator.GetInstance<IDCContext>();
            context.FireEvent<DCInitMetroIOEvent>();
        }

        private void CreateDefaultSettingsFile()
        {
            try
            {
                string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string settingsPath = Path.Combine(localAppData, @"Pritebex\DirectConnect\DirectDisplaySetting.xml");
                // An existing file is never overwritten, so values the user saved survive
                // restarts. Any exception, such as a missing folder, is swallowed and startup
                // continues without the file.
                if (File.Exists(settingsPath) == false)
                {
                    CreateNodes(settingsPath);
                }
            }
            catch (Exception )
            {
            }
        }

        private void CreateNodes(string settingsPath)
        {
            int preEncoding = 5;
            // Writes Source_Config/Setting with Is2gChannel 1, VideoType 0 and CeaIndex 5.
            // DCDisplayDeviceProxy reads VideoType and CeaIndex from this section before each
            // session.
            XDocument saveXdoc = new XDocument(
                new XElement("Source_Config",
                    new XElement("Setting",
                        new XElement("Is2gChannel", 1),
                        new XElement("VideoType", 0),
                        new XElement("CeaIndex", preEncoding))
                    ));
            saveXdoc.Save(settingsPath);
        }

        private ILogger CreateLogger()
        {
            var dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Pritebex\DirectConnect";

            // The log path sits under the same local application data folder as the settings file.
            // The field is assigned here and the same instance is returned for registration.
            _logger = new FileLogger(Path.Combine(dataFolder, @"DirectDisplayTrace.log"));
            return _logger;
        }

        private void RegisterDCContext()
        {
            var dcContext = new DCManager();

            Services.Register<IDCContext>(dcContext);
            // The display context is registered after this, and the user services after that.
            Services.Register<IDCEnviroment, DCEnviroment>();
        }

        private void RegisterDCDisplayContext()
        {
            Services.Register<IDisplayCapabilitiesAssessor, DisplayCapabilitiesAssessor>();

            var displayContext = new DCDisplayManager();
            Services.Register<IDCDisplayContext>(displayContext);

            var displayWizardManager = new DCDisplayWizardManager();
            Services.Register<IDCDisplayWizardManager>(displayWizardManager);
        }

        private void RegisterUserServices()
        {
            // The remaining services are registered by type, while the contexts above are
            // registered as instances.
            Services.Register<IWizardService, WizardService>();
            Services.Register<IOptionsService, OptionsService>();

            Services.Register<IExperienceTracker, ExperienceTracker>();
            // ResourceManager registers the IResourceLoader in its static constructor.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ResourceManager).TypeHandle);
        }

        private void CreateMainView()
        {
            var view = new TrayView();

            var viewModel = new TrayViewModel();
            view.DataContext = viewModel;
        }

        /// <summary>
        /// make sure the remote(DirectDisplayServer, DCWPPaSupplicant) are stopped
        /// </summary>
        private void KillRemoteServers()
        {
            // Names are matched against Process.ProcessName, which has no ".exe" extension, and
            // the comparison ignores case.
            string[] REMOTE_PROCESSES = { "DCWpaSupplicant", "DirectDisplayServer" };

            try
            {
                var processes = Process.GetProcesses();
                // Filters every process in the session list down to those whose name equals one of
                // the two helper names.
                var servers = from p in processes
                         where Array.FindIndex(REMOTE_PROCESSES, s => string.Compare(p.ProcessName, s, ignoreCase: true) == 0) >= 0
                              select p;
                foreach (var process in servers)
                {
                    Logging.Info("The services process {0} found, kill it.", process.ProcessName);
                    // An exception from Kill, for example access denied or an already exited
                    // process, ends the loop. It is logged, and any remaining matches are left
                    // running.
                    process.Kill();
                }
            }
            catch (Exception ex)
            {
                Logging.Info("Unable to kill remote servers: {0}", ex);
            }
        }
    }
}
