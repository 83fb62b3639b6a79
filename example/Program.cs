using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DeviceDriverLib.StandIn;
using DeviceHighDriverLib.TaskRegistration;

namespace DeviceHighDriverLib.Example
{
    /// <summary>
    /// The library's host in brief: opens the rotor registration screen for a new task, on the
    /// stand-in rotor device, in a window. The database is App.config's ROTOR_DB.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var application = new Application();
            var device = new RotorDeviceStandIn();
            var screen = new vmTaskRegistration(null, device, null, false);
            screen.RunTask += device.RunTask;

            var window = new Window { Width = 1200, Height = 800 };
            window.SetBinding(Window.TitleProperty, new Binding("DisplayName") { Source = screen });
            window.SetBinding(ContentControl.ContentProperty, new Binding("CurrentContent") { Source = screen });
            screen.RequestClose += (sender, e) => window.Close();
            application.Run(window);
        }
    }
}
