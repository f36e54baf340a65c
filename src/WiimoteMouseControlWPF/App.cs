using System;
using System.Windows;

namespace WiimoteMouseControlWPF
{
    public class App : Application
    {
        public App()
        {
        }

            /// <summary>
            /// WPF requires the UI thread to be single-threaded apartment, so Main carries
            /// STAThread.
            /// </summary>
            [STAThread()]
                    public static void Main()
        {
            var m_app = new App();
            m_app.InitializeComponent();
            m_app.Run();
        }

            public void InitializeComponent()
        {

            StartupUri = new System.Uri("Window1.xaml", UriKind.Relative);
        }
    }
}
