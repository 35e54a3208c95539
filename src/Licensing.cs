/*
 * Holds the plugin's licensing identity and lazily builds one shared site license handler from it,
 * logging the handler's state when it is first created. Status checks, Close and IsLicenseOk all
 * go through that handler, so whichever of them runs first triggers its construction.
 * CheckLicenseStatus prefers an error message over a warning and logs whichever it finds. In the
 * Smart Client it also shows that message to the user.
 */
using CustomDevelopment.Common.Handlers.Single;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using VideoOS.Platform;

namespace QualaRix
{
    internal static class Licensing
    {
        public static readonly Guid PluginId = new Guid("63956c6a-e710-4c3a-8e60-6f06285e8396");
        public static readonly string PluginName = "XProtect Pro-Watch Integration";
        public static readonly string LicenseId = "Milestone.CustomDevelopment.ProWatchAccessControl";

        /// <summary>
        /// A Lazy built from a factory alone is thread-safe by default, so the factory and its two
        /// log entries run only once, even with concurrent first access.
        /// </summary>
        private static readonly Lazy<SiteLicenseHandler> lazySiteLicenseHandler =
        new Lazy<SiteLicenseHandler>(() =>
        {
            EnvironmentManager.Instance.Log(false, $"{Assembly.GetExecutingAssembly().GetName().Name}.LazyInitSiteLicenseHandler()", "SiteLicenseHandler init called");
            var sl = new SiteLicenseHandler(new SiteLicenceModel
            {
                PluginId = PluginId,
                Name = PluginName,
                LicenceId = LicenseId
            });
            EnvironmentManager.Instance.Log(false, $"{Assembly.GetExecutingAssembly().GetName().Name}.LazyInitSiteLicenseHandler()", $"SiteLicenseHandler initialized: hasLicense: {sl.HasLicense}, isLicenseOk {sl.IsLicenseOk}, isTrial: {sl.IsTrial}");
            return sl;
        });

        public static SiteLicenseHandler SiteLicenseHandler => lazySiteLicenseHandler.Value;

        public static void CheckLicenseStatus()
        {
            var message = SiteLicenseHandler.GetErrorMessage();
            var iconToUse = MessageBoxIcon.Error;
            // The warning is only asked for when there is no error, so a license with both
            // problems reports just the error, with the Error icon.
            if (string.IsNullOrEmpty(message))
            {
                message = SiteLicenseHandler.GetWarningMessage();
                iconToUse = MessageBoxIcon.Warning;
            }

            if (!string.IsNullOrEmpty(message))
            {
                EnvironmentManager.Instance.Log(true, $"{Assembly.GetExecutingAssembly().GetName().Name}.CheckLicenseStatus()", message);
                if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.SmartClient)
                {
                    // The message box runs on a thread-pool task, so the caller returns without
                    // waiting for the user to press OK.
                    Task.Run(() => MessageBox.Show(message, PluginName, MessageBoxButtons.OK, iconToUse));
                }
            }
        }

        public static void Close() => SiteLicenseHandler.Close();

        public static bool IsLicenseOk => SiteLicenseHandler.IsLicenseOk;
    }
}
