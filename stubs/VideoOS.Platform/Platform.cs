// Stand-in for the video-management host's plug-in SDK (namespace VideoOS.Platform): the plug-in
// definition base, the host's environment and the licence request type. The host program is not
// rebuilt; these are the members the plug-in calls, so that it builds and runs without the host.
using System;
using System.Collections.ObjectModel;
using System.Drawing;

namespace VideoOS.Platform
{
    public abstract class PluginDefinition
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract string Manufacturer { get; }
        public abstract string VersionString { get; }
        public abstract Image Icon { get; }
        public abstract void Init();
        public abstract void Close();
        public abstract Collection<License.LicenseInformation> PluginLicenseRequest { get; }
    }

    public enum EnvironmentType
    {
        Standalone,
        SmartClient
    }

    /// <summary>
    /// The host's environment: always Standalone here, since no host runs the plug-in.
    /// </summary>
    public class EnvironmentManager
    {
        public static EnvironmentManager Instance { get; } = new EnvironmentManager();

        public EnvironmentType EnvironmentType { get; } = EnvironmentType.Standalone;

        public void Log(bool error, string source, string message)
        {
            Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {(error ? "ERROR" : "INFO")} [{source}] {message}");
        }
    }
}

namespace VideoOS.Platform.License
{
    public class LicenseInformation
    {
        public Guid PluginId { get; set; }
        public string Name { get; set; }
        public string LicenseType { get; set; }
    }
}
