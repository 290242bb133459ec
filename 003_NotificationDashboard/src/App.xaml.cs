using System.Threading;
using System.Windows;
using Microsoft.SharePoint.Client;

namespace NotificationDashboard
{
    /// <summary>
    /// The application that the Silverlight plug-in starts; the web part's init params carry the
    /// SharePoint site and the dashboard's ShowIgnored and Orientation settings.
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            this.Startup += this.Application_Startup;
            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // MainPage reads ApplicationContext.Current.Url, so the context is set up first, on the
            // UI thread's synchronization context.
            ApplicationContext.Init(e.InitParams, SynchronizationContext.Current);
            this.RootVisual = new MainPage(e.InitParams);
        }
    }
}
