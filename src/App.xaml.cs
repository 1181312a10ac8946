using System.Windows;

namespace ObsaTra
{
    public partial class App : Application
    {
        /// <summary>
        /// MainWindow's field initializer creates a ProgressDialog first, and WPF makes the first
        /// window created the Application.MainWindow; the dialogs take their Owner from it, so it
        /// is set here.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            var main = new MainWindow();
            this.MainWindow = main;
            main.Show();
        }
    }
}
