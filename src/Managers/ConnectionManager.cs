/*
 * Reports the client's connection state to the access control framework. Connect and Disconnect
 * start the client's work on a pool thread and return at once. The outcome arrives later through
 * the client's Connected and Disconnected events, which the handlers turn into connection-state
 * notifications only while the licence is valid. Failures are logged, not thrown.
 */
using System;
using System.Threading.Tasks;
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Plugin;
using QualaRix.Client;
using QualaRix.Plugin;

namespace QualaRix.Managers
{
    public class ConnectionManager : ACConnectionManager
    {
        private ISystem _system;
        private ProWatchClient _client;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionManager"/> class.
        /// </summary>
        /// <param name="system">System object.</param>
        /// <param name="client">Client instance.</param>
        internal ConnectionManager(ISystem system, ProWatchClient client)
        {
            _system = system;
            _client = client;
            // These handlers stay attached until Close; until then the client's events hold a
            // reference to this instance.
            _client.Connected += _client_Connected;
            _client.Disconnected += _client_Disconnected;
        }

        /// <summary>
        /// Close this instance and all referenced resources.
        /// </summary>
        public void Close()
        {
            // Removes exactly the two handlers added in the constructor; without this the client
            // keeps raising state changes through this instance.
            _client.Connected -= _client_Connected;
            _client.Disconnected -= _client_Disconnected;
        }

        /// <summary>
        /// Connects to the AC server.
        /// </summary>
        public override void Connect()
        {
            Task.Run(async () =>
            {
                try
                {
                    // Check that necessary runtimes are installed
                    EnvironmentHelper.EnsureEnvironmentIsReady();

                    // With an invalid licence the task logs and returns before connecting, so no
                    // Connected event follows.
                    if (!Licensing.IsLicenseOk)
                    {
                        Logger.Instance.LogError("License is not valid. Cannot connect to ProWatch services.");
                        return;
                    }

                    await _client.Connect();
                }
                catch (AggregateException ex)
                {
                    // Each inner exception is logged on its own line, so no wrapped failure's
                    // message is lost.
                    foreach (var e in ex.InnerExceptions)
                    {
                        Logger.Instance.LogError($"Failed to connect to ProWatch service: {e.Message}");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogError($"Failed to connect to ProWatch services: {ex.Message}");
                }
            });
        }

        /// <summary>
        /// Disconnects from the AC server.
        /// </summary>
        public override void Disconnect()
        {
            Task.Run(async () =>
            {
                try
                {
                    // Any failure is only logged; the state change, if any, is reported by the
                    // Disconnected handler.
                    await _client.Disconnect();
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogError($"Failed to disconnect from ProWatch events: {ex.Message}");
                }
            });
        }

        private void _client_Connected(object sender, EventArgs e)
        {
            if (Licensing.IsLicenseOk)
            {
                // Connection state is forwarded only while licensed, so an unlicensed plugin never
                // signals a connection.
                FireACSystemConnectionStateChanged(true);
            }
        }

        private void _client_Disconnected(object sender, EventArgs e)
        {
            if (Licensing.IsLicenseOk)
            {
                FireACSystemConnectionStateChanged(false);
            }
        }
    }
}
