/*
 * Registers the plugin with the platform under the licensing ID, reporting the executing
 * assembly's version. Init first waits for the environment on the calling thread. It then checks
 * license status on a background task, so that check does not delay Init. License requests and
 * Close both use the shared site license handler.
 */
using QualaRix.Properties;
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Reflection;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.License;

namespace QualaRix
{
    internal class QualaRixMipDefinition : PluginDefinition
    {
        public override Guid Id => Licensing.PluginId;

        public override string Name => "XProtect Pro-Watch Integration";

        public override string Manufacturer => "Northwind Video";

        public override string VersionString => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public override Image Icon => Properties.Resources.Server;

        public override void Init()
        {
            EnvironmentHelper.EnsureEnvironmentIsReady();
            Task.Run(() =>
            {
                // Returns at once here, since the wait in Init has already seen the event set.
                EnvironmentHelper.EnsureEnvironmentIsReady();
                Licensing.CheckLicenseStatus();
            });
        }

        public override void Close()
        {
            Licensing.SiteLicenseHandler.Close();
        }

        public override Collection<LicenseInformation> PluginLicenseRequest => Licensing.SiteLicenseHandler.GetLicenseInformations();
    }
}
