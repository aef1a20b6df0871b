using ASCOM.Utilities;
using Pyxis.DeviceManager;

namespace ASCOM.AlveTro
{
    /// <summary>
    /// What the served objects of the local server share.
    /// </summary>
    public static class SharedResources
    {
        /// <summary>
        /// The display name an instance is registered under, as InterfaceSetup titles its tab.
        /// </summary>
        internal static string DisplayName(int key)
        {
            return PyxisManager.GetConnectionManager(key).Pyxis.Name + " (" + key.ToString() + ")";
        }

        /// <summary>
        /// Sets the Profile display name of the key's ProgID from its device's name and the key.
        /// </summary>
        public static void UpdateNames(int key)
        {
            var progId = Server.GetProgId(key);
            if (progId == null) return;

            using (var profile = new Profile { DeviceType = "Rotator" })
            {
                profile.Register(progId, DisplayName(key));
            }
        }
    }
}
