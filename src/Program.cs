/*
 * Starts the watcher service under the service control manager. When run interactively, it instead
 * installs or uninstalls the service given the --install or --uninstall argument. The service
 * object is constructed before the mode check, so its constructor's folder and reader setup runs
 * in both modes.
 */
using System;
using System.ServiceProcess;
using System.Reflection;
using System.Configuration.Install;

namespace TellaNix
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        private static void Main(string[] args)
        {
            try
            {
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[]
                {
                    new PrinoVexWatcherService()
                };

                if (Environment.UserInteractive)
                {
                    // Arguments are joined without separators, so only a single matching argument
                    // selects an action. Any other input, or none, simply exits.
                    var parameter = string.Concat(args);
                    switch (parameter)
                    {
                        case "--install":
                            ManagedInstallerClass.InstallHelper(new string[] { Assembly.GetExecutingAssembly().Location });
                            break;
                        case "--uninstall":
                            ManagedInstallerClass.InstallHelper(new string[] { "/u", Assembly.GetExecutingAssembly().Location });
                            break;
                    }
                }
                else
                {
                    ServiceBase.Run(ServicesToRun);
                }

            }
            catch (Exception exp)
            {
                new Logger.ExceptionLogger("").LogError(nameof(Program), "Main", exp);
            }

        }
    }
}
