/*
 * Loads the two plug-in definitions in the way the host does, by finding the concrete types in the
 * assembly and making them through reflection. It then checks the name, the two version strings,
 * the icon, the licence request and the settings' defaults, and shows that validating those
 * defaults fails under the refusing licence.
 */
using QualaRix.Plugin;
using System;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.AccessControl.Plugin;
using Xunit;

namespace QualaRix.Tests
{
    /// <summary>
    /// What the host reads when it loads the plug-in: the two definitions, found in the assembly as
    /// the host finds them, and the settings of the access-control plug-in.
    /// </summary>
    public class PluginDefinitionTests
    {
        /// <summary>
        /// Single throws unless the assembly holds exactly one non-abstract type assignable to T.
        /// nonPublic lets a non-public parameterless constructor be used, as the host may do.
        /// </summary>
        private static T Create<T>() =>
            (T)Activator.CreateInstance(typeof(QualaRixPlugin).Assembly.GetTypes().Single(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract), nonPublic: true);

        [Fact]
        public void Definitions_GiveNameVersionIconLicenceRequestAndThePlugin()
        {
            var mipDefinition = Create<PluginDefinition>();
            var acDefinition = Create<ACPluginDefinition>();
            mipDefinition.Init();
            acDefinition.Init();

            Assert.Equal("XProtect Pro-Watch Integration", mipDefinition.Name);
            // The host-side definition reports a four-part version, while the access-control
            // definition reports only major and minor.
            Assert.Equal("3.0.51.0", mipDefinition.VersionString);
            Assert.Equal("3.0", acDefinition.VersionString);
            Assert.Equal((16, 16), (mipDefinition.Icon.Width, mipDefinition.Icon.Height));
            var licence = Assert.Single(mipDefinition.PluginLicenseRequest);
            Assert.Equal((Licensing.PluginId, "Milestone.CustomDevelopment.ProWatchAccessControl"), (licence.PluginId, licence.LicenseType));
            Assert.IsType<QualaRixPlugin>(Assert.Single(acDefinition.ACPlugins));

            acDefinition.Close();
            mipDefinition.Close();
            // Close empties the plug-in list, so after Close the definition holds no plug-in.
            Assert.Empty(acDefinition.ACPlugins);
        }

        [Fact]
        public void Settings_HaveTheirDefaultsAndFailValidationUnderTheRefusedLicence()
        {
            var plugin = Create<ACPluginDefinition>();
            plugin.Init();
            var definitions = plugin.ACPlugins.Single().GetPropertyDefinitions().ToList();

            Assert.Equal(
            [
                ("ACUser", "user"),
                ("ACPassword", "pass"),
                ("ACProWatchWorkstation", "PW-Workstation"),
                ("ACProWatchApiUrl", "http://localhost:8734/pwapi/v2/"),
                ("ACProWatchEventsUrl", "http://localhost:8735/pwevents/"),
                ("ACProWatchDataUrl", "http://localhost:8736/PWDataService/"),
                ("ACTimeOverrideSeconds", "60"),
            ], definitions.Select(d => (d.Key, d.DefaultValue)));
            // Every default is a well-formed value, so the failure can only come from the licence,
            // which is reported under the key License rather than under any setting.
            var result = plugin.ACPlugins.Single().ValidateProperties(definitions.Select(d => new ACProperty(d.Key, d.DefaultValue)));
            Assert.False(result.IsValid);
            Assert.Equal(("License", "Invalid license"), (result.Key, result.ErrorMessage));
        }
    }
}
