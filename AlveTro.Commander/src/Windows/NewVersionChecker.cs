using System;
using System.Configuration;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Jalrobex.UpdateChecker;

namespace Jalrobex.Windows
{
    /// <summary>
    /// Reads version documents from the update server named in the program's .config file
    /// (appSettings "UpdateServer"). The document of a product is &lt;UpdateServer&gt;&lt;product&gt;.xml:
    /// &lt;VersionInfo&gt;&lt;Version&gt;1.2.3.0&lt;/Version&gt;&lt;URL&gt;download address&lt;/URL&gt;&lt;/VersionInfo&gt;
    /// </summary>
    public class NewVersionChecker
    {
        /// <summary>
        /// Raised when a check started by CheckForNewVersion ends; the sender is its CheckResult.
        /// </summary>
        public event EventHandler NewVersionDetected;

        public string UpdateServer { get; set; } = ConfigurationManager.AppSettings["UpdateServer"];

        /// <summary>
        /// Compares the assembly's version with the latest one of the product, in the background. The
        /// result is raised on the caller's synchronization context when it has one.
        /// </summary>
        public void CheckForNewVersion(Assembly assembly, string product)
        {
            var current = assembly.GetName().Version;
            var context = SynchronizationContext.Current;
            Task.Run(() =>
            {
                var result = new CheckResult();
                Version latest;
                string url;
                if (GetLatestVersionInfo(product, out latest, out url))
                {
                    result.CheckSuccessful = true;
                    result.NewVersion = latest;
                    result.URL = url;
                    result.NewVersionAvailable = latest.CompareTo(current) > 0;
                }
                if (context != null)
                    context.Post(state => NewVersionDetected?.Invoke(result, EventArgs.Empty), null);
                else
                    NewVersionDetected?.Invoke(result, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Reads the latest version of the product; message is its download address, or the reason the
        /// check failed.
        /// </summary>
        public bool GetLatestVersionInfo(string product, out Version latestVersion, out string message)
        {
            latestVersion = null;
            try
            {
                var document = new XmlDocument();
                using (var client = new WebClient())
                    document.LoadXml(client.DownloadString(new Uri(new Uri(UpdateServer), product + ".xml")));
                latestVersion = new Version(document.SelectSingleNode("/VersionInfo/Version").InnerText.Trim());
                message = document.SelectSingleNode("/VersionInfo/URL").InnerText.Trim();
                return true;
            }
            catch (Exception ex)
            {
                EventLogger.LogMessage("Update check of " + product + " failed: " + ex.Message, TraceLevel.Warning);
                message = ex.Message;
                return false;
            }
        }
    }
}
