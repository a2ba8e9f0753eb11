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

        [STAThread]
        public static void Main()
        {
            Services.BriroRenService.RefreshAllAccessTokensAsync();
            MainWindow.InitializeBrowser();
            new System.Windows.Application().Run(new MainWindow());
        }
    }
}
