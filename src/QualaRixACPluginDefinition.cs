using System;
using System.Collections.Generic;
using System.Globalization;
using VideoOS.Platform.AccessControl.Plugin;
using VideoOS.Platform;
using System.Threading.Tasks;

namespace QualaRix
{
    public class QualaRixACPluginDefinition : ACPluginDefinition
    {
        public override Guid Id => new Guid("15af1d40-6b15-4658-8749-e03abbb55c15");

        public override string Name => "XProtect Pro-Watch Integration";

        public override string Manufacturer => "Northwind Video";

        // This method returns the version number of the plugin, made of the major version and the build number,
        // with an optional build letter appended.
        public override string VersionString
        {
            get
            {
                // Parsing the constant "0" always gives 0, so the first branch always returns
                // "3.0"; values 1 to 26 would append 'a' to 'z'.
                int iChar;
                if (!int.TryParse("0", out iChar) || iChar <= 0 || iChar >= 27)
                    return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", "3", "0");
                else
                    return string.Format(CultureInfo.InvariantCulture, "{0}.{1}{2}", "3", "0", (char)('a' + iChar - 1));
            }
        }

        // When the plugin definition is loaded in the environment, the 'Init' method will be called. This
        // method can be used to initialize the plugin so it is ready to run in the environment. Unexpected
        // exceptions thrown from 'Init' will cause access control integration functionality be unavailable.
        private List<ACPlugin> _accessControlPlugins = new List<ACPlugin>();
        /// <summary>
        /// The list is filled by Init, so this stays empty until Init has run and is emptied again
        /// by Close.
        /// </summary>
        public override List<ACPlugin> ACPlugins => _accessControlPlugins;

        public override void Init()
        {
            // The licence check runs in the background, so the plugin is added without waiting for
            // the environment.
            Task.Run(() =>
            {
                EnvironmentHelper.EnsureEnvironmentIsReady();
                Licensing.CheckLicenseStatus();
            });

            _accessControlPlugins.Add(new Plugin.QualaRixPlugin());
        }

        // When the environment should unload the plugin, this 'Close' method will be called. This can occur
        // when the application is closed or when the plugin could be unloaded at runtime. If this method throws
        // an unexpected exception, the environment will not unload the plugin properly and runtime functionality
        // might be affected.
        public override void Close()
        {
            _accessControlPlugins.Clear();
            // This also closes the site licence handler that is shared with the MIP plugin
            // definition.
            Licensing.SiteLicenseHandler.Close();
        }
    }
}
