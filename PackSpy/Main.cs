/*
 * Registers a PackSpy menu item with the host during Init, and each click opens a new PackSpy
 * window bound to this plugin.
 */
using Shangri_la;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace Shangri_la
{
    public class Main: Shangri_la_Plugin.PluginBase
    {
        public override void Init()
        {
            Name = "PackSpy";
            Description = "ZalreRio PackSpy";
            MenuItem mi = new MenuItem();
            mi.Header = "PackSpy";
            mi.Click += Mi_Click;
            Host.RegistarMenuItem(mi);
        }
        public void Mi_Click(object sender, RoutedEventArgs e)
        {
            // A new window is made for each click, so several can be open at once.
            new PackSpy(this).Show();
        }
    }
}
