using System.Windows;
using AzMailerInstaller.Classes;

namespace AzMailerInstaller
{
    public partial class App : Application
    {
        /// <summary>
        /// The commands come as the arguments; those the shell split apart are joined with one
        /// space into the same text again. The window runs them on Loaded and shuts down.
        /// </summary>
        private void App_Startup(object sender, StartupEventArgs e)
        {
            PubString.args = e.Args;
            new Windows.Printer(string.Join(" ", e.Args)).Show();
        }
    }
}
