/*
 * Points the AppDomain's APP_CONFIG_FILE setting at a config file under Bundles\Configs and
 * registers a handler that loads assemblies the runtime can't find from Bundles\Libs beside the
 * executable. A tray icon, when created, is kept in a field so OnExit can dispose it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.Drawing;

namespace SMAP_Developer_Ver2
{
    public partial class App : System.Windows.Application
    {
        private NotifyIcon? _notifyIcon;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Bundles\Configs", "SMAP_Developer_Ver2.exe.config");

            AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", configPath);
            AppDomain.CurrentDomain.AssemblyResolve += LoadFromLibsFolder;
        }

        private Assembly? LoadFromLibsFolder(object? sender, ResolveEventArgs args)
        {
            string libPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Bundles\Libs");


            string assemblyName = new AssemblyName(args.Name).Name + ".dll";
            string fullPath = Path.Combine(libPath, assemblyName);

            if (File.Exists(fullPath))
            {
                return Assembly.LoadFrom(fullPath);
            }
            // Returning null tells the runtime this handler could not resolve the assembly.
            return null;
        }

        private void SetupTrayIcon()
        {
            _notifyIcon = new NotifyIcon
            {
                Icon = new Icon("SMAP_Developer_Ver2/logoicon.ico"),
                Visible = true,
                Text = "Synapse"
            };
        }

        // Cleanup
        protected override void OnExit(ExitEventArgs e)
        {
            // The null-conditional call covers runs where SetupTrayIcon never created the icon.
            _notifyIcon?.Dispose();
            base.OnExit(e);
        }
    }
}
