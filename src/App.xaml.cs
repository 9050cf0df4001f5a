/*
 * Keeps the command-line arguments from startup in a static field so the main window can read
 * them.
 */
using System.Windows;

namespace Free_Media_Player
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static string[] mArgs;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            mArgs = e.Args;
        }
    }
}
