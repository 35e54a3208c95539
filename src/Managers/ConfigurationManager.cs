/*
 * Holds the access control configuration for the plugin and rebuilds it from the client on
 * request. StartFetchConfiguration cancels any fetch still running and starts
 * FetchConfigurationAsync on a pool thread. That method checks the licence and the credentials,
 * then loads door controllers, doors and event types in that order, reporting progress through the
 * base class status event. It then hands the result of BuildConfiguration back through the same
 * event. A configuration passed to the constructor or to ApplyConfiguration is stored under a lock
 * and read by GetACUnits and GetACUnit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Elements;
using VideoOS.Platform.AccessControl.Plugin;
using QualaRix.Client;
using QualaRix.Configuration;
using QualaRix.Constants;
using QualaRix.Plugin;

namespace QualaRix.Managers
{
    /// <summary>
    /// This class managed the configuration of the ProWatch AC system in the plugin
    /// </summary>
    public class ConfigurationManager : ACConfigurationManager
    {
        /// <summary>
        /// Guards only the replacement and cancellation of _fetchConfigurationCts, so a start and a
        /// cancel on different threads always act on the same source.
        /// </summary>
        private readonly object _ctsLock = new object();
        /// <summary>
        /// Guards _configuration; readers copy the reference under it and then work on the copy
        /// outside the lock.
        /// </summary>
        private readonly object _configurationLock = new object();

        private ISystem _system;
        /// <summary>
        /// Source for the most recently started fetch, or null before the first
        /// StartFetchConfiguration; every start replaces it.
        /// </summary>
        private CancellationTokenSource _fetchConfigurationCts;
        private SystemProperties _systemProperties;
        private ProWatchClient _client;
        private ACConfiguration _configuration;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationManager"/> class.
        /// </summary>
        /// <param name="system">The system.</param>
        /// <param name="systemProperties">The ProWatch system properties.</param>
        /// <param name="client">The client.</param>
        internal ConfigurationManager(ISystem system, SystemProperties systemProperties, ProWatchClient client, ACConfiguration configuration)
        {
            _system = system;
            _client = client;
            _systemProperties = systemProperties;

            // With no saved configuration, a fresh random GUID becomes the server id, so
            // BuildConfiguration's server unit gets a new id; with a saved one, ApplyConfiguration
            // reuses the saved server's id instead.
            if (configuration == null)
            {
                // No configuration previously defined; use new GUID as configuration Id
                _client.ServerId = System.Guid.NewGuid().ToString();
            }
            else
            {
                ApplyConfiguration(configuration);
            }
        }

        /// <summary>
        /// Close this instance and all referenced resources.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Applies the configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public override void ApplyConfiguration(ACConfiguration configuration)
        {
            // Taking the server id from the applied configuration makes later fetches and the
            // server events in EventManager reuse the same server unit id.
            _client.ServerId = configuration.ACServer.Id;
            lock (_configurationLock)
            {
                _configuration = configuration;
            }
        }

        /// <summary>
        /// Gets all the access control units defined in the ProWatch system.
        /// </summary>
        /// <returns></returns>
        public List<ACUnit> GetACUnits()
        {
            ACConfiguration configuration = null;
            lock (_configurationLock)
            {
                // Copying the reference under the lock lets the filtering below run without the
                // lock while a concurrent ApplyConfiguration swaps in a new object.
                configuration = _configuration;
            }
            // Returns null rather than an empty list when no configuration is stored or it has no
            // element array, so callers must handle null.
            if (configuration == null)
            {
                return null;
            }

            ACElement[] elements = configuration.ACElements;
            if (elements == null)
            {
                return null;
            }

            // Keeps only elements that are ACUnit instances, in their order within the
            // configuration.
            return elements.Where(e => e is ACUnit).Cast<ACUnit>().ToList();
        }

        /// <summary>
        /// Gets the AC unit with the given Id from the ACS system unit configuration
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ACUnit GetACUnit(string id)
        {
            ACConfiguration configuration = null;
            lock (_configurationLock)
            {
                configuration = _configuration;
            }
            // Yields null when no configuration is stored, when it has no elements, or when no id
            // matches; string == compares ordinally, and if several elements share an id the first
            // one wins.
            ACElement unit = configuration?.ACElements?.FirstOrDefault(e => e.Id == id);
            // If the first element with that id is not an ACUnit, for example an event type
            // reusing the id, the result is null even when a later unit has the same id.
            return unit as ACUnit;
        }

        #region FetchConfiguration

        /// <summary>
        /// Cancels the fetching of the configuration and triggers download of the new ACS system unit configuration
        /// </summary>
        public override void StartFetchConfiguration()
        {
            CancellationToken cancellationToken;
            lock (_ctsLock)
            {
                // Cancelling the previous source first makes an older fetch stop at its next
                // checkpoint and report cancellation instead of a configuration.
                _fetchConfigurationCts?.Cancel();
                _fetchConfigurationCts = new CancellationTokenSource();
                // The token is captured inside the lock, so the task below keeps its own token
                // even if another start replaces the field meanwhile.
                cancellationToken = _fetchConfigurationCts.Token;
            }

            // Start a thread to retrieve the configuration
            Task.Run(async () =>
            {
                // FetchConfigurationAsync catches errors inside its own try, so this handler
                // covers the licence check and logging that run before that try. It also covers
                // any exception thrown while reporting status from its catch blocks.
                try
                {
                    await FetchConfigurationAsync(cancellationToken);
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogError($"Error in StartFetchConfiguration: {ex.Message}");
                    FireFetchConfigurationStatusChanged(new ACFetchConfigurationStatusChangedEventArgs("Error fetching configuration"));
                }
            });
        }

        private async Task FetchConfigurationAsync(CancellationToken cancellationToken)
        {
            Logger.Instance.LogDebug("FetchConfigurationAsync called");

            // The licence is checked before any network call; on failure an error status is
            // reported and the server is never contacted.
            if (!Licensing.IsLicenseOk)
            {
                FireFetchConfigurationStatusChanged(new ACFetchConfigurationStatusChangedEventArgs("Invalid license."));
                return;
            }

            try
            {
                // Progress runs 0.0, 0.25, 0.5 and 0.75 ahead of each stage; success is reported
                // with the configuration itself rather than a final fraction.
                FireFetchConfigurationStatusChanged(new ACFetchConfigurationStatusChangedEventArgs(0.0, "Connecting to Honeywell ProWatch system..."));

                // Validate credentials
                if (!await _client.CheckCredentials())
                {
                    FireFetchConfigurationStatusChanged(new ACFetchConfigurationStatusChangedEventArgs("Failed to validate credentials."));
                    return;
                }

                // The token is not passed to the client calls, so cancellation is noticed only at
                // these checkpoints after each call returns. It then surfaces as
                // OperationCanceledException below.
                cancellationToken.ThrowIfCancellationRequested();

                // Get door controllers
                FireFetchConfigurationStatusChanged(new ACFetchConfigurationStatusChangedEventArgs(0.25, "Retrieving door controllers..."));

                var doorControllers = await _client.GetDoorControllersAsync();
                cancellationToken.ThrowIfCancellationRequested();

                // Get doors
                FireFetchConfigurationStatusChanged(new ACFetchConfigurationStatusChangedEventArgs(0.5, "Retrieving doors..."));
                // Doors are requested with the controllers just fetched, so this stage must follow
                // the controller stage.
                var doors = await _client.GetDoorsAsync(doorControllers);
                cancellationToken.ThrowIfCancellationRequested();

                // Get event types
                FireFetchConfigurationStatusChanged(new ACFetchConfigurationStatusChangedEventArgs(0.75, "Retrieving event types..."));
                var eventTypes = await _client.GetEventTypesAsync();
                cancellationToken.ThrowIfCancellationRequested();

                // Build the AC configuration
                var config = BuildConfiguration(doorControllers, doors, eventTypes);

                // A null result is reported as a failure status. An ACConfigurationException from
                // BuildConfiguration instead reaches the general catch below, and its message
                // becomes the status.
                if (config != null)
                {
                    FireFetchConfigurationStatusChanged(new ACFetchConfigurationStatusChangedEventArgs(config));
                }
                else
                {
                    FireFetchConfigurationStatusChanged(new ACFetchConfigurationStatusChangedEventArgs("Failed to build configuration."));
                }
            }
            catch (OperationCanceledException)
            {
                // This clause must stay before the general catch; C# rejects a catch for a derived
                // exception placed after its base.
                FireFetchConfigurationStatusChanged(new ACFetchConfigurationStatusChangedEventArgs("Fetching configuration canceled."));
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError($"Error fetching configuration: {ex.Message}");
                FireFetchConfigurationStatusChanged(new ACFetchConfigurationStatusChangedEventArgs(ex.Message ?? ""));
            }
        }

        /// <summary>
        /// Assembles the full element list in this order: fixed type, event, state and command
        /// definitions, then the fetched event types and two element types derived from them, then
        /// the fetched units and finally a server unit. CreateACConfiguration then validates the
        /// whole list.
        /// </summary>
        private ACConfiguration BuildConfiguration(IEnumerable<ACUnit> doorControllers,
            IEnumerable<ACUnit> doors,
            IEnumerable<ACEventType> eventTypes)
        {
            List<ACElement> elements = new List<ACElement>();
            elements.Add(ElementTypes.ServerType);
            elements.Add(ElementTypes.DoorControllerType);
            elements.AddRange(EventTypes.ServerEventTypes);
            elements.AddRange(eventTypes);
            elements.AddRange(StateTypes.ServerStateTypes);
            elements.AddRange(StateTypes.DoorStateTypes);
            elements.AddRange(CommandTypes.DoorCommands);

            // The door type gets the ids of fetched event types ending in an underscore plus the
            // input-point constant, and the access point type below gets those ending in the
            // reader constant. An id matching neither suffix stays in the configuration but is
            // attached to neither type; both queries are deferred and run when enumerated.
            var doorEventTypeIds = eventTypes.Where(e => e.Id.EndsWith($"_{ProWatchConstants.HardwareTypeInputPoint}")).Select(e => e.Id);
            elements.Add(ElementTypes.CreateDoorType(doorEventTypeIds));

            var accessPointEventTypeIds = eventTypes.Where(e => e.Id.EndsWith($"_{ProWatchConstants.HardwareTypeReader}")).Select(e => e.Id);
            elements.Add(ElementTypes.CreateAccessPointType(accessPointEventTypeIds));

            elements.AddRange(doorControllers);
            elements.AddRange(doors);

            // The server unit uses _client.ServerId, the id that ApplyConfiguration restores and
            // EventManager uses as the source of server events; its name includes the workstation
            // name from the system properties.
            var server = new ACServer(_client.ServerId, $"Honeywell ProWatch Server at {_systemProperties.ProWatchWorkstationName}", ACBuiltInIconKeys.Server, null, "T_Server");
            elements.Add(server);

            try
            {
                // The configuration is stamped with the current UTC time.
                return ACConfiguration.CreateACConfiguration(DateTime.UtcNow, elements);
            }
            catch (ACConfigurationException x)
            {
                Logger.Instance.LogError("ProWatchACPlugin.ConfigurationManager", $"Error building configuration: {x.Message}");
                // Rethrown after logging, so FetchConfigurationAsync reports the message as the
                // fetch error.
                throw;
            }
        }

        /// <summary>
        /// Cancels the current fetching of ACS system unit configuration.
        /// </summary>
        public override void CancelFetchConfiguration()
        {
            lock (_ctsLock)
            {
                // Only signals the token; the running fetch reports cancellation itself at its
                // next checkpoint. The source stays in the field, so a following
                // StartFetchConfiguration cancels it again without effect and replaces it.
                _fetchConfigurationCts?.Cancel();
            }
        }

        #endregion FetchConfiguration
    }
}
