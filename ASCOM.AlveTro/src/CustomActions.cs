namespace ASCOM.AlveTro
{
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Reflection;
    using System.Threading;
    using Microsoft.Win32;
    using System.Configuration.Install;
    using System;
    using System.Runtime.InteropServices;
    /// <summary>
    /// Custom actions that are called by the WIX setup project
    /// </summary>
    [ComVisible(false)] // Don't show up as components
    [RunInstaller(true)]
    public class CustomActions : Installer
    {
        private IContainer components;

        // /codebase is required to set some attribute which isn't recommended
        // in any regular installation in GAC
        // but is actually what we are doing, to get around the reference hint copying problem.
        private string regasm32 = root + @"\Microsoft.NET\Framework\v4.0.30319\regasm.exe";
        /// <summary>
        /// root is static, so it is set before these instance fields even though it is declared
        /// below them.
        /// </summary>
        private string regasm64 = root + @"\Microsoft.NET\Framework64\v4.0.30319\regasm.exe";
        /// <summary>
        /// The trailing space separates the switch from the quoted path appended after it.
        /// </summary>
        private string install = @" /codebase ";
        private string uninstall = @" /unregister ";
        /// <summary>
        /// Quoting keeps an assembly path containing spaces as a single regasm argument.
        /// </summary>
        private string target = @"""" + Assembly.GetExecutingAssembly().Location + @"""";

        public CustomActions()
            : base()
        {
        }
        /// <summary>
        /// The Windows system root, taken from %systemroot%.
        /// </summary>
        private static string root = Environment.ExpandEnvironmentVariables(@"%systemroot%");
        /// <summary>
        /// Called when Installing
        /// </summary>
        /// <param name="stateSaver"></param>

        public override void Install(System.Collections.IDictionary stateSaver)
        {
            base.Install(stateSaver);
            // The 32-bit and 64-bit frameworks each get their own registration, so both regasm
            // tools run here.
            if (Environment.Is64BitOperatingSystem)
            {
                //Deal with the 64 bit environment
                Process.Start(this.regasm32, this.install + this.target);
                Process.Start(this.regasm64, this.install + this.target);
            }
            else
            {
                Process.Start(this.regasm32, this.install + this.target);
            }
            return;
        }

        /// <summary>
        /// Called when Uninstalling
        /// </summary>
        /// <param name="savedState"></param>

        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            if (Environment.Is64BitOperatingSystem)
            {
                Process.Start(this.regasm64, this.uninstall + this.target);
                Process.Start(this.regasm32, this.uninstall + this.target);
                // Process.Start returns without waiting for regasm to exit, so this four-second
                // pause is the only wait before the base uninstall runs.
                Thread.Sleep(4000);
            }
            else
            {
                Process.Start(this.regasm32, this.uninstall + this.target);
                Thread.Sleep(4000);
            }
            base.Uninstall(savedState);

        }

        protected override void Dispose(bool disposing)
        {
            // components stays null unless InitializeComponent has run.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

    }
}
