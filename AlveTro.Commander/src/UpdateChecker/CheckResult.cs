using System;

namespace Jalrobex.UpdateChecker
{
    /// <summary>
    /// The outcome of one update check: whether the version document could be read, and what it offers.
    /// </summary>
    public class CheckResult
    {
        public bool CheckSuccessful { get; set; }
        public bool NewVersionAvailable { get; set; }
        public Version NewVersion { get; set; }
        public string URL { get; set; }
    }
}
