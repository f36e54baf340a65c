/*
 * Starts the WPF application by hand: the STAThread Main builds App, sets Window1.xaml as the
 * startup window, and runs it.
 */
using System;
using System.Windows;

namespace WiimoteMouseControlWPF
{
    public class App : Application
    {
        public App()
        {
        }

            [STAThread()]
                    public static void Main()
        {
            var app = new App();
            app.InitializeComponent();
            app.Run();
        }

            public void InitializeComponent()
        {

            StartupUri = new System.Uri("Window1.xaml", UriKind.Relative);
        }
    }
}
