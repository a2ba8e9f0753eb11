using System;
using System.IO;

namespace DalbeVik
{
    /// <summary>
    ///     The program's start. Kept free of WPF base classes so that the services can read
    ///     DbDirectory where WPF does not load.
    /// </summary>
    public class App
    {
        /// <summary>
        ///     The folder DalbeVik under the user's application data folder, holding the database and
        ///     the log file.
        /// </summary>
        public static string DbDirectory =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DalbeVik");

        /// <summary>
        ///     Sets log4net up from log4net.config beside the program: the log file
        ///     dalbevik_v5.log.txt in DbDirectory, and the lines held for BriroRen.
        /// </summary>
        public static void ConfigureLogging()
        {
            log4net.GlobalContext.Properties["DbDirectory"] = DbDirectory;
            log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
        }

        [STAThread]
        public static void Main()
        {
            ConfigureLogging();
            Services.BriroRenService.RefreshAllAccessTokensAsync();
            MainWindow.InitializeBrowser();
            new System.Windows.Application().Run(new MainWindow());
        }
    }
}
