/*
 * Provides one lazily created text logger named after the plugin. It picks the MIP environment
 * type from the host: standalone maps to Integration Studio and Smart Client maps to Smart Client.
 * Any other host makes the factory throw on first use of Instance.
 */
using CustomDevelopment.Common.Logging;
using Common = CustomDevelopment.Common;
using System;
using VideoOS.Platform;

namespace QualaRix
{
    internal static class Logger
    {
        private static readonly Lazy<Common.Logging.ILogger> _logger = new Lazy<Common.Logging.ILogger>(() =>
        {
            if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Standalone)
            {
                return Common.Logging.LoggerFactory.GetLogger(Licensing.PluginName, Common.Logging.LoggerType.Text, MipEnvironmentType.IntegrationStudio);
            }
            else if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.SmartClient) // Smart client
            {
                return Common.Logging.LoggerFactory.GetLogger(Licensing.PluginName, Common.Logging.LoggerType.Text, MipEnvironmentType.SmartClient);
            }

            // With the default Lazy mode this exception is cached, so every later read of Instance
            // rethrows it rather than retrying.
            throw new Exception($"Unsupported environment: {EnvironmentManager.Instance.EnvironmentType}");
        });

        public static Common.Logging.ILogger Instance => _logger.Value;
    }
}
