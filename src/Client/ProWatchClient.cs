/*
 * Connects a VideoOS access control plugin to the access control server's API and reports one
 * combined connection state built from two sources. One source is a 30-second REST ping and the
 * other is the events stream; a separate data stream is connected alongside them. Incoming events,
 * alarm dispositions and audit log changes are translated into the plugin's event args and raised
 * as events. The class also loads configuration: controllers, then the doors under them, plus
 * event types and credential holders. Connect builds both stream clients and starts the ping, so
 * it must run before Disconnect. Door commands block the caller until the API call returns.
 */
using QualaRix.Configuration;
using QualaRix.Constants;
using QualaRix.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Alarms;
using VideoOS.Platform.AccessControl.Elements;
using VideoOS.Platform.AccessControl.Plugin;

namespace QualaRix.Client
{
    internal class ProWatchClient
    {
        private SystemProperties _systemProperties;
        /// <summary>
        /// Created once in the constructor and shared by the ping, every query and every door
        /// command; Close closes it.
        /// </summary>
        private ApiClient _apiClient;
        /// <summary>
        /// Both stream clients are rebuilt on every Connect, so Disconnect acts on the pair built
        /// by the most recent Connect.
        /// </summary>
        private ISignalRClient _eventsClient;
        private ISignalRClient _dataClient;

        /// <summary>
        /// The ping runs in timer callbacks and the events client reports through its own
        /// callbacks, so both state setters take this lock before writing a flag and recomputing
        /// the combined state.
        /// </summary>
        private readonly object _connectionStateLock = new object();
        private Timer _apiPingTimer;
        private bool _isApiClientConnected = false;
        private bool _isEventsClientConnected = false;
        /// <summary>
        /// Last combined state announced through Connected or Disconnected; it starts false, before
        /// any announcement.
        /// </summary>
        private bool _isConnectedOverall;
        /// <summary>
        /// Set by Connect so that the next state report always raises an event, even if the
        /// combined state equals the last one announced.
        /// </summary>
        private bool _firstUpdateAfterConnectCalled = false;
        public string ServerId { get; set; }

        // Events
        public event EventHandler Connected = (sender, e) => { };
        /// <summary>
        /// Each event starts with an empty handler, so raising it works when nothing has
        /// subscribed.
        /// </summary>
        public event EventHandler Disconnected = (sender, e) => { };
        public event EventHandler<EventTriggeredEventArgs> EventTriggered = (sender, e) => { };
        public event EventHandler<DoorStateUpdatedEventArgs> StateUpdated = (sender, e) => { };
        public event EventHandler<AlarmUpdatedEventArgs> AlarmDispositionChanged = (sender, e) => { };
        public event EventHandler<CredentialHolderChangedEventArgs> CredentialHolderChanged = (sender, e) => { };

        /// <summary>
        /// A null properties object throws at once; nothing is connected or pinged until Connect.
        /// </summary>
        public ProWatchClient(SystemProperties systemProperties)
        {
            _systemProperties = systemProperties ?? throw new ArgumentNullException(nameof(systemProperties));
            _apiClient = new ApiClient(_systemProperties);
        }

        /// <summary>
        /// The API client is closed synchronously, then Disconnect runs on a thread-pool task whose
        /// exceptions are discarded, so Close returns without waiting for the streams to stop.
        /// </summary>
        public void Close()
        {
            _apiClient.Close();

            // Don't await disconnect, so that it doesn't block the shutdown
            Task.Run(() =>
            {
                try
                {
                    Disconnect();
                }
                catch (Exception){ }
            });
        }

        /// <summary>
        /// The first-update flag is set before the clients are built, so whichever channel reports
        /// first, success or failure, announces a state. The events client's connect and disconnect
        /// callbacks drive the events flag. The data client is given no such callback, so it never
        /// affects the combined state. The returned task covers only the two stream connections;
        /// the ping starts at once and reports on its own schedule.
        /// </summary>
        public Task Connect()
        {
            _firstUpdateAfterConnectCalled = true;
            _eventsClient = new EventsClientCore(_systemProperties,
                                                 () => { SetEventsClientConnectionState(true); },
                                                 () => { SetEventsClientConnectionState(false); },
                                                 OnEvent,
                                                 OnAlarmDisposition);
            _dataClient = new DataClient(_systemProperties, OnAuditLogDataChanged);

            Logger.Instance.LogDebug("ProWatchClient: Attempt to connect");

            var eventsClientTask = _eventsClient.ConnectAsync();
            var dataClientTask = _dataClient.ConnectAsync();

            StartApiClientPing();

            return Task.WhenAll(eventsClientTask, dataClientTask);
        }

        /// <summary>
        /// The ping timer is stopped and disposed before this returns, while the returned task
        /// completes once both streams have disconnected. The API flag keeps whatever value the
        /// last ping set.
        /// </summary>
        public Task Disconnect()
        {
            Logger.Instance.LogDebug("ProWatchClient: Attempt to disconnect");

            var eventsClientTask = _eventsClient.DisconnectAsync();
            var dataClientTask = _dataClient.DisconnectAsync();

            StopApiClientPing();

            return Task.WhenAll(eventsClientTask, dataClientTask);
        }

        /// <summary>
        /// Writing the flag and recomputing inside one lock keeps this update from interleaving
        /// with an events-channel update between the write and the comparison.
        /// </summary>
        private void SetApiClientConnectionState(bool isConnected)
        {
            lock (_connectionStateLock)
            {
                _isApiClientConnected = isConnected;
                UpdateConnectionState();
            }
        }

        private void SetEventsClientConnectionState(bool isConnected)
        {
            lock (_connectionStateLock)
            {
                _isEventsClientConnected = isConnected;
                UpdateConnectionState();
            }
        }

        /// <summary>
        /// Callers hold _connectionStateLock. The combined state is true only when both flags are
        /// true. Example: the API flag is true, the events flag turns false, and the last announced
        /// state was true; the combined state becomes false, the log line shows "Disconnected", and
        /// Disconnected fires. Handlers run while the lock is still held.
        /// </summary>
        private void UpdateConnectionState()
        {
            bool isConnectedOverall = _isApiClientConnected && _isEventsClientConnected;

            if(isConnectedOverall != _isConnectedOverall || _firstUpdateAfterConnectCalled)
            {
                Logger.Instance.Log(string.Format(
                    "ProWatchClient {0} - API connected: {1}, Events connected: {2}",
                    isConnectedOverall ? "Connected" : "Disconnected",
                    _isApiClientConnected,
                    _isEventsClientConnected
                ));
                // Clearing the flag here limits the forced announcement to one per Connect; after
                // that, events fire only on real changes.
                _firstUpdateAfterConnectCalled = false;
                _isConnectedOverall = isConnectedOverall;

                if(_isConnectedOverall)
                {
                    Connected?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    Disconnected?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// A due time of zero runs the first ping immediately, then every 30 seconds. A ping counts
        /// as success whenever GetUsersAsync returns without throwing; its result is not inspected.
        /// </summary>
        private void StartApiClientPing()
        {
            _apiPingTimer = new Timer(
                async _ =>
                {
                    try
                    {
                        await _apiClient.GetUsersAsync();
                        SetApiClientConnectionState(true);
                    }
                    catch (Exception ex)
                    {
                        // Any exception, whether network, authentication or parsing, marks the API
                        // as disconnected.
                        Logger.Instance.LogError("Failed to ping Pro-Watch API: " + ex.Message);
                        SetApiClientConnectionState(false);
                    }
                },
                null,
                TimeSpan.Zero,
                TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// The schedule is switched off before Dispose. The null-conditional calls make a stop
        /// before any start, or a second stop, do nothing.
        /// </summary>
        private void StopApiClientPing()
        {
            _apiPingTimer?.Change(Timeout.Infinite, Timeout.Infinite);
            _apiPingTimer?.Dispose();
            _apiPingTimer = null;
        }

        /// <summary>
        /// Only reader and input point events go further; every event is logged first. Each event
        /// that passes is raised as an ACEvent whose type ID joins the event code and the integer
        /// hardware category with an underscore, the same code_type pattern GetEventTypesAsync
        /// builds. The door state update runs after EventTriggered and only for hardware attached
        /// to a logical device.
        /// </summary>
        private void OnEvent(PWEvent pwEvent)
        {
            Logger.Instance.Log($"Event received: EvCode [{pwEvent.EventCode}], EvDesc [{pwEvent.EventDesc}], " +
                                $"LogDev [{pwEvent.LogicalDevice?.LogDevID}], Hw [{pwEvent.HardwareID}], Badge [{pwEvent.Badge?.BadgeID}]");

            if (pwEvent.HardwareType != PWDeviceType.pwCategory.Reader && pwEvent.HardwareType != PWDeviceType.pwCategory.InputPoint)
            {
                return;
            }

            string eventSourceId = null;
            // Reader events use the prefixed hardware ID, which is the same ID GetDoorsAsync gives
            // access point units. Input point events use the logical device ID, which is the door
            // unit's ID, and null when the input point belongs to no logical device.
            if (pwEvent.HardwareType == PWDeviceType.pwCategory.Reader)
            {
                // Example: a reader with hardware ID H becomes AccessPointUnitPrefix + H, the ID
                // GetDoorsAsync gives that reader's access point unit.
                eventSourceId = MilestoneConstants.AccessPointUnitPrefix + pwEvent.HardwareID;
            }
            else
            {
                eventSourceId = pwEvent.LogicalDevice?.LogDevID;
            }

            // A badge equal to UnknownId is dropped, so the event carries an empty credential list
            // rather than that placeholder.
            var badgeIds = new List<string>();
            if (pwEvent.Badge != null && pwEvent.Badge.BadgeID != ProWatchConstants.UnknownId)
            {
                badgeIds.Add(pwEvent.Badge.BadgeID);
            }

            // ToUniversalTime treats a date of Unspecified kind as local time before converting
            // it.
            var eventArgs = new ACEvent(
                pwEvent.EventID,
                $"{pwEvent.EventCode}_{(int)pwEvent.HardwareType}",
                eventSourceId,
                pwEvent.EventDate.ToUniversalTime(),
                pwEvent.Message,
                pwEvent.EventDesc,
                badgeIds,
                null,
                null);

            EventTriggered?.Invoke(this, new EventTriggeredEventArgs(eventArgs));
            // Hardware that belongs to no logical device has no door whose state could change.
            if (pwEvent.LogicalDevice != null)
            {
                // Door state is keyed by the logical device ID even for reader events, because
                // door units in GetDoorsAsync use that ID.
                UpdateDoorState(pwEvent.LogicalDevice.LogDevID, pwEvent.EventCode);
            }
        }

        /// <summary>
        /// Codes outside the switch leave both modes null, and nothing is raised. Codes 500, 608
        /// and 611 set open and unlocked with a 5000 ms revert timeout. Codes 601 to 607 set only
        /// the lock mode. Codes 900, 902 and 903 set only open, and 10900, 10902 and 10903 set only
        /// closed. Example: code 602 raises lockMode Locked with doorMode null, revert disabled and
        /// 0 ms.
        /// </summary>
        private void UpdateDoorState(string logDevId, int eventCode)
        {
            string doorMode = null;
            string lockMode = null;
            bool revertTimeoutEnabled = false;
            int revertTimeoutMs = 0;

            switch (eventCode)
            {
                case 500:
                case 608:
                case 611:
                    doorMode = DoorStatusId.Open;
                    lockMode = DoorStatusId.Unlocked;
                    revertTimeoutEnabled = true;
                    revertTimeoutMs = 5000;
                    break;
                case 601:
                    lockMode = DoorStatusId.Unlocked;
                    break;
                case 602:
                    lockMode = DoorStatusId.Locked;
                    break;
                case 603:
                    lockMode = DoorStatusId.FacilityCode;
                    break;
                case 604:
                    lockMode = DoorStatusId.CardOnly;
                    break;
                case 605:
                    lockMode = DoorStatusId.PinOnly;
                    break;
                case 606:
                    lockMode = DoorStatusId.CardAndPin;
                    break;
                case 607:
                    lockMode = DoorStatusId.CardOrPin;
                    break;
                case 900:
                case 902:
                case 903:
                    doorMode = DoorStatusId.Open;
                    break;
                case 10900:
                case 10902:
                case 10903:
                    doorMode = DoorStatusId.Closed;
                    break;
            }

            if(doorMode != null || lockMode != null)
            {
                StateUpdated?.Invoke(
                    this,
                    new DoorStateUpdatedEventArgs(logDevId, doorMode, lockMode, revertTimeoutEnabled, revertTimeoutMs));
            }
        }

        /// <summary>
        /// A null disposition is logged and dropped. An ACK state becomes alarm state 4 and a CLEAR
        /// state becomes 11; any other state raises nothing. The update is keyed by the
        /// disposition's EventID.
        /// </summary>
        private void OnAlarmDisposition(PWEventDisposition pwAlarmDisposition)
        {
            if (pwAlarmDisposition == null)
            {
                Logger.Instance.LogError("Alarm disposition received is null.");
                return;
            }

            Logger.Instance.Log(
                $"Alarm disposition: EvId [{pwAlarmDisposition.EventID}] [{pwAlarmDisposition.HardwareID}] " +
                $"State [{pwAlarmDisposition.AlarmState}] EvCode [{pwAlarmDisposition.EventCode}] Desc [{pwAlarmDisposition.EventDesc}]"
            );

            int? newState = null;
            switch(pwAlarmDisposition.AlarmState)
            {
                case pwAlarmState.ACK:
                    newState = 4;
                    break;
                case pwAlarmState.CLEAR:
                    newState = 11;
                    break;
            }

            if(newState.HasValue)
            {
                AlarmDispositionChanged?.Invoke(
                    this,
                    new AlarmUpdatedEventArgs(pwAlarmDisposition.EventID, new ACAlarmUpdateRequest() { State = newState }));
            }
        }

        /// <summary>
        /// Entries are grouped by key1, which is treated as a badge ID, so each distinct value
        /// raises one CredentialHolderChanged however many entries it has. Example: entries with
        /// key1 A, A, B raise two events, one for A and one for B.
        /// </summary>
        private void OnAuditLogDataChanged(List<PWAuditLog> data)
        {
            var groups = data.GroupBy(d => d.key1);

            foreach (var group in groups)
            {
                var badgeID = group.Key;

                Logger.Instance.Log($"Audit log data changed for badge ID: {badgeID}");
                CredentialHolderChanged?.Invoke(this, new CredentialHolderChangedEventArgs(badgeID));
            }
        }

        /// <summary>
        /// Returns true only when some user name equals the configured AdminUser exactly; string
        /// equality here is ordinal and case-sensitive. API exceptions are not caught and reach the
        /// caller.
        /// </summary>
        public async Task<bool> CheckCredentials()
        {
            var users = await _apiClient.GetUsersAsync();
            return users != null && users.Any(u => u.UserName == _systemProperties.AdminUser);
        }

        /// <summary>
        /// Walks every site and adds each panel whose Installed equals true as a controller unit
        /// with no parent. Sites without panels are skipped. An exception anywhere ends the walk,
        /// but the units gathered before it are still returned. Panel IDs become unit IDs, and
        /// GetDoorsAsync later passes them back to fetch logical devices.
        /// </summary>
        public async Task<IEnumerable<ACUnit>> GetDoorControllersAsync()
        {
            var units = new List<ACUnit>();
            try
            {
                var sites = await _apiClient.GetSitesAsync();

                if (sites == null || !sites.Any())
                {
                    Logger.Instance.LogError("No sites found in ProWatch.");
                    return units;
                }

                foreach (var site in sites)
                {
                    var panels = await _apiClient.GetPanelsAsync(site.SiteID);

                    if (panels == null || !panels.Any())
                    {
                        Logger.Instance.Log($"No panels found for site {site.SiteID}");
                        continue;
                    }

                    foreach (var panel in panels.Where(p => p.Installed == true))
                    {
                        units.Add(new ACUnit(panel.PanelID, panel.Description, ACBuiltInIconKeys.Controller, null, "T_DoorController", null));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogException(ex, "Failed to get panels from ProWatch");
            }

            return units;
        }

        /// <summary>
        /// Each controller is handled in its own try, so a failure for one panel is logged and the
        /// next panel is still read. A logical device becomes a door only when it has at least one
        /// reader with Installed equal to true. Its access point units are built from all of its
        /// readers. Each door is added before its access points, so a parent always precedes its
        /// children in the list.
        /// </summary>
        public async Task<IEnumerable<ACUnit>> GetDoorsAsync(IEnumerable<ACUnit> doorControllers)
        {
            var units = new List<ACUnit>();

            if (doorControllers == null || !doorControllers.Any())
            {
                Logger.Instance.LogError("No door controllers provided to GetDoorsAsync.");
                return units;
            }

            foreach (var doorController in doorControllers)
            {
                try
                {
                    var logicalDevices = await _apiClient.GetLogicalDevicesForPanelAsync(doorController.Id, true);

                    if (logicalDevices == null || !logicalDevices.Any())
                    {
                        Logger.Instance.Log($"No logical devices found for panel {doorController.Id} ({doorController.Name})");
                        continue;
                    }

                    foreach (var logicalDevice in logicalDevices)
                    {
                        if (logicalDevice.LogDevHardware == null)
                        {
                            continue;
                        }

                        // Only reader hardware counts toward making a door; input points on the
                        // same logical device add no units.
                        var installedReaders = logicalDevice.LogDevHardware.Where(h => h.HardwareType == PWDeviceType.pwCategory.Reader && h.Installed == true);

                        if (installedReaders.Any())
                        {
                            var properties = new List<ACProperty>
                            {
                                new ACProperty("ID", logicalDevice.LogDevID),
                                new ACProperty("Name", logicalDevice.Description),
                                new ACProperty("Type", logicalDevice.HWTemplate?.Description),
                                new ACProperty("Panel", doorController.Name),
                            };

                            // The door unit uses LogDevID, which matches the source ID of input
                            // point events and the key of door state updates.
                            var door = new ACUnit(logicalDevice.LogDevID, logicalDevice.Description, ACBuiltInIconKeys.Door, properties, "T_Door", doorController.Id);
                            units.Add(door);

                            var accessPoints = logicalDevice.LogDevHardware.Where(h => h.HardwareType == PWDeviceType.pwCategory.Reader).Select(h =>
                            {
                                return new ACUnit(
                                    MilestoneConstants.AccessPointUnitPrefix + h.HardwareID,
                                    h.HardwareDesc ?? "",
                                    ACBuiltInIconKeys.AccessPoint,
                                    new ACProperty[]
                                    {
                                        new ACProperty("ID", h.HardwareID),
                                        new ACProperty("Name", h.HardwareDesc),
                                        new ACProperty("Type", h.DeviceTypeDesc),
                                    },
                                    "T_AccessPoint",
                                    door.Id);
                            }).ToList();

                            units.AddRange(accessPoints);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogException(ex, $"Failed to get logical devices for panel {doorController.Id} ({doorController.Name})");
                }
            }

            return units;
        }

        public async Task<IEnumerable<ACEventType>> GetEventTypesAsync()
        {
            var eventTypes = new List<ACEventType>();
            try
            {
                var events = await _apiClient.GetEventTypesAsync();

                if (events == null || !events.Any())
                {
                    Logger.Instance.LogError("No event types found in ProWatch.");
                    return eventTypes;
                }

                // Event types are filtered to reader and input point hardware, then deduplicated
                // on code and hardware type, keeping the first description. Example: two entries
                // for code 601 on readers yield one type "601_<reader type>".
                var profferEvents = events.Where(et => et.HardwareType == ProWatchConstants.HardwareTypeReader || et.HardwareType == ProWatchConstants.HardwareTypeInputPoint)
                                          .GroupBy(et => new { et.EventCode, et.HardwareType })
                                          .Select(g => g.First());
                eventTypes.AddRange(profferEvents.Select(e => new ACEventType($"{e.EventCode}_{e.HardwareType}", $"{e.EventCode}: {e.Description}", null, null, null)));
            }
            catch (Exception ex)
            {
                Logger.Instance.LogException(ex, $"Failed to get event types from ProWatch API");
            }

            return eventTypes;
        }

        /// <summary>
        /// Nothing here catches exceptions, so API failures reach the caller. Badge types are
        /// fetched once and shared by every result; photos are not loaded for search results.
        /// </summary>
        public async Task<ACCredentialHolderSearchResults> SearchCredentialHoldersAsync(string searchString, int searchLimit)
        {
            var badgeTypes = await _apiClient.GetBadgeTypesAsync();

            var badges = await _apiClient.GetBadgesAsync();
            if (badges == null || !badges.Any())
            {
                Logger.Instance.Log("No badges found in ProWatch.");
                return new ACCredentialHolderSearchResults(new List<ACCredentialHolderSearchResult>(), false);
            }

            // Matching is case-sensitive and checks only the first and last names; a null name
            // matches nothing. An empty search string returns every badge.
            badges = badges.Where(b => string.IsNullOrEmpty(searchString) || (b.FirstName?.Contains(searchString) ?? false) || (b.LastName?.Contains(searchString) ?? false));

            // searchMore reports whether matches exceed the limit. Example: 12 matches with limit
            // 10 give 10 results and true; exactly 10 matches give false.
            var searchMore = badges.Count() > searchLimit;
            return new ACCredentialHolderSearchResults(badges.Take(searchLimit).Select(b => new Wrappers.CredentialHolder(b, badgeTypes, null).ToACCredentialHolderSearchResult()).ToList(), searchMore);
        }

        /// <summary>
        /// Every failure returns null after logging, including the empty-ID ArgumentException
        /// thrown inside the try. Callers therefore see null alike for bad input, a missing badge
        /// and API errors.
        /// </summary>
        public async Task<ACCredentialHolder> GetCredentialHolderAsync(string credentialHolderId)
        {
            try
            {
                if (string.IsNullOrEmpty(credentialHolderId))
                {
                    throw new ArgumentException("Credential holder ID cannot be null or empty.", nameof(credentialHolderId));
                }

                var badge = await _apiClient.GetBadgeAsync(credentialHolderId, false);
                if (badge == null)
                {
                    Logger.Instance.LogError($"GetCredentialHolderAsync: Badge with ID '{credentialHolderId}' not found.");
                    return null;
                }

                // A failed photo or badge type lookup is logged and left null, so the holder is
                // still built from the badge alone.
                string photoBlob = null;
                try
                {
                    photoBlob = await _apiClient.GetBadgePhotoAsync(credentialHolderId);
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogException(ex, $"Failed to get badge photo for credential holder ID '{credentialHolderId}'");
                }

                IEnumerable<PWBadgeType> badgeTypes = null;
                try
                {
                    badgeTypes = await _apiClient.GetBadgeTypesAsync();
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogException(ex, $"Failed to get badge types for credential holder ID '{credentialHolderId}'");
                }

                var credentialHolder = new Wrappers.CredentialHolder(badge, badgeTypes, photoBlob);
                return credentialHolder.ToACCredentialHolder();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogException(ex, $"Failed to get credential holder with ID '{credentialHolderId}'");
                return null;
            }
        }

        /// <summary>
        /// An empty or null ID throws before any call. Otherwise the ACK state is sent, and API
        /// exceptions propagate.
        /// </summary>
        public async Task AcknowledgeAlarm(string eventId)
        {
            if (string.IsNullOrEmpty(eventId))
            {
                throw new ArgumentException("Event ID cannot be null or empty.", nameof(eventId));
            }

            await _apiClient.PutAlarmStateAsync(eventId, pwAlarmState.ACK);
        }

        /// <summary>
        /// Same validation as AcknowledgeAlarm, sending the CLEAR state instead.
        /// </summary>
        public async Task ClearAlarm(string eventId)
        {
            if (string.IsNullOrEmpty(eventId))
            {
                throw new ArgumentException("Event ID cannot be null or empty.", nameof(eventId));
            }

            await _apiClient.PutAlarmStateAsync(eventId, pwAlarmState.CLEAR);
        }

        /// <summary>
        /// A null status gives Unknown for both parts. For any other status the door mode is
        /// reported as Closed, and only the lock mode follows reader.Mode. A mode outside the seven
        /// listed stays Locked.
        /// </summary>
        public async Task<Wrappers.DoorState> GetDoorStatusAsync(string operationableInstanceId)
        {
            PWReaderStatus reader = await _apiClient.GetHardwareStatusReader(operationableInstanceId);
            if(reader == null)
            {
                Logger.Instance.LogError("Failed to get hardware status for reader: " + operationableInstanceId);
                return new Wrappers.DoorState(DoorStatusId.Unknown, DoorStatusId.Unknown);
            }

            string doorMode = DoorStatusId.Closed;

            string lockMode = DoorStatusId.Locked;
            switch (reader.Mode)
            {
                case PWReaderMode.Unlocked:
                    lockMode = DoorStatusId.Unlocked;
                    break;
                case PWReaderMode.Locked:
                    lockMode = DoorStatusId.Locked;
                    break;
                case PWReaderMode.FacilityCode:
                    lockMode = DoorStatusId.FacilityCode;
                    break;
                case PWReaderMode.CardOnly:
                    lockMode = DoorStatusId.CardOnly;
                    break;
                case PWReaderMode.PinOnly:
                    lockMode = DoorStatusId.PinOnly;
                    break;
                case PWReaderMode.CardAndPin:
                    lockMode = DoorStatusId.CardAndPin;
                    break;
                case PWReaderMode.CardOrPin:
                    lockMode = DoorStatusId.CardOrPin;
                    break;
            }

            return new Wrappers.DoorState(doorMode, lockMode);
        }

        /// <summary>
        /// Blocks the calling thread until the command completes. GetAwaiter().GetResult() rethrows
        /// the original exception rather than wrapping it in an AggregateException. The same holds
        /// for the other command methods below.
        /// </summary>
        public void Lock(string operationableInstanceId)
        {
            _apiClient.PostLockCommandAsync(operationableInstanceId).GetAwaiter().GetResult();
        }

        public void Unlock(string operationableInstanceId)
        {
            _apiClient.PostUnlockCommandAsync(operationableInstanceId).GetAwaiter().GetResult();
        }

        public void MomentaryUnlock(string operationableInstanceId)
        {
            _apiClient.PostMomentaryUnlockCommandAsync(operationableInstanceId).GetAwaiter().GetResult();
        }

        public void Reenable(string operationableInstanceId)
        {
            _apiClient.PostReenableCommandAsync(operationableInstanceId).GetAwaiter().GetResult();
        }
        public void Mask(string operationableInstanceId)
        {
            _apiClient.PostMaskCommandAsync(operationableInstanceId).GetAwaiter().GetResult();
        }

        public void UnMask(string operationableInstanceId)
        {
            _apiClient.PostUnMaskCommandAsync(operationableInstanceId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The override duration comes from the configured ProWatchTimeOverrideSeconds, not from
        /// the caller.
        /// </summary>
        public void TimeOverride(string operationableInstanceId)
        {
            _apiClient.PostTimeOverrideCommandAsync(operationableInstanceId, _systemProperties.ProWatchTimeOverrideSeconds).GetAwaiter().GetResult();
        }
    }
}
