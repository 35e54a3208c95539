/*
 * Supplies access-control states for the server unit and for door units, driven by events from
 * ProWatchClient. GetStates answers from a cache of DoorState keyed by door ID; on a miss it
 * returns an unknown placeholder at once and starts a background fetch, serialized by a semaphore,
 * that fills the cache and fires a state change. StateUpdated events update the cache and, when
 * flagged, schedule a timed revert per door, where a later update restarts the timer but keeps the
 * first saved state. Connect and disconnect clear the door cache, set the server state and
 * invalidate all states, and every entry point does nothing without a valid licence.
 */
using QualaRix.Client;
using QualaRix.Constants;
using QualaRix.Plugin;
using QualaRix.Wrappers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Elements;
using VideoOS.Platform.AccessControl.Plugin;
using static VideoOS.Platform.AccessControl.Elements.ACCommandType;

namespace QualaRix.Managers
{
    /// <summary>
    /// Door states, the server state and pending reverts live in instance fields that client
    /// events, background fetches and revert tasks reach from different threads, each guarded by
    /// its own lock or by a concurrent collection.
    /// </summary>
    public class StateManager:ACStateManager
    {
        private ISystem _system;


        private ProWatchClient _client;

        /// <summary>
        /// Guarded by _serverStateLock and null until SetServerState or GetServerState first
        /// assigns it.
        /// </summary>
        private ACState _serverState;
        /// <summary>
        /// Guards _doorStates; every read and write goes through GetDoorState, UpdateDoorState,
        /// SetDoorState or ClearStates.
        /// </summary>
        private object _stateLock = new object();
        private Dictionary<string, DoorState> _doorStates = new Dictionary<string, DoorState>();
        /// <summary>
        /// A count of one makes background refreshes run one at a time, so a second refresh for the
        /// same door finds the first one's result cached and skips the fetch.
        /// </summary>
        private readonly SemaphoreSlim _resolveStateSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Cancelled by Close, which stops refreshes still waiting on the semaphore and discards
        /// fetch results that arrive afterwards.
        /// </summary>
        private readonly CancellationTokenSource _resolveStateCancellationTokenSource = new CancellationTokenSource();

        private object _serverStateLock = new object();

        /// <summary>
        /// Keyed by door ID, an entry lives from its first scheduling until its delay runs out
        /// without being cancelled.
        /// </summary>
        private ConcurrentDictionary<string, StateRevertParams> _scheduledReverts = new ConcurrentDictionary<string, StateRevertParams>();

        /// <summary>
        /// Subscribes to the client events here, and Close must be called to detach them.
        /// </summary>
        internal StateManager(ISystem system, ProWatchClient client)
        {
            _system = system;

            _client = client;
            _client.Connected += _client_Connected;
            _client.Disconnected += _client_Disconnected;
            _client.StateUpdated += _client_StateUpdated;
        }

        public void Close()
        {
            _client.Connected -= _client_Connected;
            _client.Disconnected -= _client_Disconnected;
            _client.StateUpdated -= _client_StateUpdated;
            // Only the refresh token is cancelled here, so revert tasks already scheduled keep
            // running to their timeout.
            _resolveStateCancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Because this is an iterator, nothing runs, not even the licence check, until the caller
        /// enumerates it, and the background fetches start as the caller advances. Without a
        /// licence it yields no states at all.
        /// </summary>
        public override IEnumerable<ACState> GetStates(IEnumerable<string> operationableInstanceIds)
        {
            if (!Licensing.IsLicenseOk)
            {
                yield break;
            }

            // The unit list is read once per enumeration and is reused for the lookups and for
            // finding reader IDs.
            List<ACUnit> units = _system.ConfigurationManager.GetACUnits();

            foreach (string id in operationableInstanceIds)
            {
                Logger.Instance.LogDebug($"Processing state for unit ID: {id}");
                // For the server ID this returns the cached server state, which stays Disconnected
                // until the client connects.
                if (id == _client.ServerId)
                {
                    yield return GetServerState();
                    continue;
                }

                // IDs with no configured unit are skipped, so the result can hold fewer states
                // than IDs were asked for.
                ACUnit thisUnit = units.FirstOrDefault(u => u.Id == id);
                if (thisUnit == null)
                {
                    // door not found
                    continue;
                }

                // Controllers get a state with no state type IDs, carrying only an icon and the
                // unit properties.
                if (thisUnit.InstanceTypeId == "T_DoorController")
                {
                    // don't show states for controllers
                    yield return new ACState(id, null, ACBuiltInIconKeys.Controller, thisUnit.Properties);
                    continue;
                }

                // ACS only has a single event group per door. There is no way to distinguish between first car in/us
                // for doors where we configure both. The dev team has discussed adding an access point entity to the
                // runtime configuration but right now there's no way to show which event group the state belongs to.
                // To that end, ignore the access units and return curated states for physical doors and
                // map them back to readers when accepting commands.
                if (id.StartsWith(MilestoneConstants.AccessPointUnitPrefix))
                {
                    // Access points (created for doors with only one reader) currently don't support events and states.
                    yield return new ACState(id, null, ACBuiltInIconKeys.AccessPoint, thisUnit.Properties);
                    continue;
                }

                // A cached state is returned as it stands, and nothing is fetched from the server.
                DoorState doorState = GetDoorState(id);
                if (doorState != null)
                {
                    yield return doorState.ToACState(id, thisUnit.Properties);
                }
                else
                {
                    // defer door state resolution to background task so we're not blocked
                    yield return new ACState(id, null, ACBuiltInIconKeys.DoorUnknown);
                    // The reader ID is resolved now from the same unit list, so the background
                    // task needs no configuration lookup. Each miss starts a task, but the recheck
                    // in RefreshStateAsync makes every task after the first successful one do
                    // nothing.
                    string readerId = GetReaderIdForDoor(id, units);
                    Task.Run(() => RefreshStateAsync(id, thisUnit.Properties, readerId, _resolveStateCancellationTokenSource.Token));
                }
            }
        }

        /// <summary>
        /// Fetches the status of one door through its reader, caches it and fires a change, unless
        /// another refresh has already cached the door.
        /// </summary>
        private async Task RefreshStateAsync(string doorId, IEnumerable<ACProperty> doorProperties, string readerId, CancellationToken cancellationToken)
        {
            if (!Licensing.IsLicenseOk)
            {
                return;
            }

            try
            {
                // This sits outside the try/finally, so a cancelled wait, which was never granted
                // the semaphore, does not release it.
                await _resolveStateSemaphore.WaitAsync(cancellationToken);
                try
                {
                    // This repeats the lookup under the semaphore because an earlier queued
                    // refresh may have filled the cache while this one was waiting.
                    DoorState state = GetDoorState(doorId);
                    if (state == null)
                    {
                        // we don't have a state yet, get one
                        try
                        {
                            state = await _client.GetDoorStatusAsync(readerId);
                            // A result that arrives after Close is thrown away here, before it
                            // reaches the cache; the catch below then logs that exception.
                            cancellationToken.ThrowIfCancellationRequested();
                            // A null status caches nothing, so the next GetStates call for this
                            // door starts another fetch.
                            if (state != null)
                            {
                                SetDoorState(doorId, state);
                                base.FireStatesChanged(new ACState[] { state.ToACState(doorId, doorProperties) });
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Instance.LogError($"Failed to refresh door status for {doorId}: {ex.Message}");
                        }
                    }
                }
                finally
                {
                    // The semaphore is released even when the fetch fails, so one failing door
                    // does not block refreshes of the others.
                    _resolveStateSemaphore.Release();
                }
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Applies a pushed status change to the cache and reports the new state, saving the
        /// previous state for a revert first when the change is temporary.
        /// </summary>
        private void _client_StateUpdated(object sender, DoorStateUpdatedEventArgs e)
        {
            if (!Licensing.IsLicenseOk)
            {
                return;
            }

            // The revert target is taken from the cache before the update below, so it is the
            // state from before the temporary change. An uncached door goes back to closed, with
            // the reader mode that the revert reads from the server, as GetDoorStatusAsync gives it.
            if (e.ShouldRevert)
            {
                DoorState originalState = GetDoorState(e.DoorId) ?? new DoorState(DoorStatusId.Closed, DoorStatusId.Unknown);
                // A new DoorState is built from the two values instead of passing the cached
                // object, which UpdateDoorState changes on the next line.
                ScheduleRevert(e.DoorId, new DoorState(originalState.Position, originalState.ReaderMode), e.TimeoutMs);
            }

            // A door that is not cached yet starts as Unknown/Unknown, and the pushed position and
            // mode are then applied to it.
            DoorState doorState = UpdateDoorState(e.DoorId, e.DoorPosition, e.ReaderMode);

            // The unit can be null for a door that is not configured, and the state is then sent
            // without properties.
            ACUnit unit = _system.ConfigurationManager.GetACUnit(e.DoorId);

            Logger.Instance.LogDebug($"Updated DoorState for {e.DoorId} to [{doorState}]");
            base.FireStatesChanged(new ACState[] { doorState.ToACState(e.DoorId, unit?.Properties) });
        }

        private void _client_Connected(object sender, EventArgs e)
        {
            if (!Licensing.IsLicenseOk)
            {
                return;
            }

            // The cache is cleared before states are invalidated, so that later GetStates calls
            // find it empty and fetch fresh statuses; pending reverts are not touched.
            ClearStates();
            SetServerState(StateTypes.ServerConnected, fireStateChange: true);
            base.FireStatesInvalidated();
        }

        private void _client_Disconnected(object sender, EventArgs e)
        {
            if (!Licensing.IsLicenseOk)
            {
                return;
            }

            // This mirrors the connect handler but marks the server Disconnected, and door states
            // are dropped so stale statuses are not served while offline.
            ClearStates();
            SetServerState(StateTypes.ServerDisconnected, fireStateChange: true);
            base.FireStatesInvalidated();
        }

        /// <summary>
        /// Returns null when the door is not cached, which callers treat as a cue to fetch or to
        /// use a default.
        /// </summary>
        private DoorState GetDoorState(string id)
        {
            lock (_stateLock)
            {
                _doorStates.TryGetValue(id, out DoorState state);
                return state;
            }
        }

        /// <summary>
        /// Applies a position and reader mode to the cached door under the lock, creating an
        /// Unknown/Unknown entry first if needed. It returns what DoorState.Update returns, and a
        /// null door ID throws.
        /// </summary>
        private DoorState UpdateDoorState(string doorId, string doorPosition, string readerMode)
        {
            lock(_stateLock)
            {
                if (doorId == null)
                {
                    throw new ArgumentNullException(nameof(doorId), "UpdateState: Door ID cannot be null");
                }

                if (!_doorStates.ContainsKey(doorId))
                {
                    _doorStates[doorId] = new DoorState(DoorStatusId.Unknown, DoorStatusId.Unknown);
                }

                Logger.Instance.LogDebug($"Current door state for {doorId} is {_doorStates[doorId]}");

                return _doorStates[doorId].Update(doorPosition, readerMode);
            }
        }

        /// <summary>
        /// Replaces the whole cached entry, unlike UpdateDoorState, which goes through
        /// DoorState.Update.
        /// </summary>
        private void SetDoorState(string doorId, DoorState state)
        {
            lock (_stateLock)
            {
                _doorStates[doorId] = state;
            }
        }

        /// <summary>
        /// Reverts a door after timeoutMs unless another temporary change comes first. For example,
        /// with a 5000 ms timeout, changes at 0 s and 3 s cancel the first delay and start a new
        /// one, so the door reverts at 8 s to the state saved before the change at 0 s.
        /// </summary>
        private void ScheduleRevert(string doorId, DoorState originalState, int timeoutMs)
        {
            if (_scheduledReverts.TryGetValue(doorId, out var scheduledRevert))
            {
                // cancel existing revert task if one is already scheduled for this door
                CancellationTokenSource cts = scheduledRevert.Cts;
                cts.Cancel();
                // The old delay task holds the token of the source it started with, so it sees
                // that source cancelled; the source is disposed, then a fresh one is stored.
                cts.Dispose();
                
                // The new source is stored on the same StateRevertParams object, which the earlier
                // task also holds, but that task already copied its own token.
                scheduledRevert.Cts = new CancellationTokenSource();
                
                // we don't want to override the original state here
                originalState = scheduledRevert.DoorState;
            }
            else
            {
                // look for reader ID
                List<ACUnit> units = _system.ConfigurationManager.GetACUnits();
                ACUnit doorUnit = units.FirstOrDefault(u => u.Id == doorId);
                string readerId = GetReaderIdForDoor(doorId, units);

                scheduledRevert = new StateRevertParams()
                {
                    ReaderId = readerId,
                    Cts = new CancellationTokenSource(),
                    DoorState = originalState,
                    DoorProperties = doorUnit?.Properties
                };
                _scheduledReverts[doorId] = scheduledRevert;
            }

            // The token is copied into a local so the task keeps this round's token even after a
            // later call replaces scheduledRevert.Cts.
            CancellationToken token = scheduledRevert.Cts.Token;
            Task.Run(async () =>
            {
                try
                {
                    // A cancelled delay throws OperationCanceledException, which skips the revert
                    // and is logged below.
                    await Task.Delay(timeoutMs, token);

                    // Check if the task was cancelled during the delay
                    if (!token.IsCancellationRequested)
                    {
                        // The entry is removed before the server is queried, so a change that
                        // arrives during the query schedules a new revert with its own saved
                        // state.
                        _scheduledReverts.TryRemove(doorId, out _);
                        // Without a reader ID the door reverts to the saved state without asking
                        // the server.
                        if (scheduledRevert.ReaderId != null)
                        {
                            try
                            {
                                DoorState latestState = await _client.GetDoorStatusAsync(scheduledRevert.ReaderId);

                                // The reader mode might be changed since we started the revert, such as unit being commanded
                                // back to mask. Use the latest ReaderState
                                if (latestState != null && latestState.ReaderMode != DoorStatusId.Unknown)
                                {
                                    // Only the reader mode is taken from the server, the saved
                                    // position is kept, and an Unknown mode from the server is
                                    // ignored.
                                    originalState.Update(originalState.Position, latestState.ReaderMode);
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.Instance.LogError($"Failed to get latest door status for {doorId} during revert: {ex.Message}");
                            }
                        }

                        // The reverted values are written into the cache, while the event below is
                        // built from originalState and not from the cache entry.
                        UpdateDoorState(doorId, originalState.Position, originalState.ReaderMode);
                        Logger.Instance.LogDebug($"Reverted state for door {doorId} to original state: {originalState}");
                        base.FireStatesChanged(new ACState[] { originalState.ToACState(doorId, scheduledRevert.DoorProperties) });

                    }
                }
                catch (OperationCanceledException ex)
                {
                    // Task was cancelled
                    Logger.Instance.LogDebug($"Revert for door {doorId} was cancelled: {ex.Message}");
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogError($"Error during state revert for door {doorId}: {ex.Message}");
                }
            });
        }

        /// <summary>
        /// Only door states are cleared; the server state and scheduled reverts are left as they
        /// are.
        /// </summary>
        private void ClearStates()
        {
            lock (_stateLock)
            {
                _doorStates.Clear();
            }
        }

        /// <summary>
        /// The state is built outside the lock, swapped in under it, and fired after it is
        /// released, so the lock is never held during the event.
        /// </summary>
        private void SetServerState(ACStateType stateType, bool fireStateChange)
        {
            ACState serverState = new ACState(_client.ServerId, new string[] { stateType.Id }, stateType.IconKey);
            lock (_serverStateLock)
            {
                _serverState = serverState;
            }

            if (fireStateChange)
            {
                base.FireStatesChanged(new ACState[] { serverState });
            }
        }

        /// <summary>
        /// The first query before any connect event stores and returns a Disconnected state.
        /// </summary>
        private ACState GetServerState()
        {
            lock (_serverStateLock)
            {
                if (_serverState == null)
                {
                    _serverState = new ACState(_client.ServerId, new string[] { StateTypes.ServerDisconnected.Id }, StateTypes.ServerDisconnected.IconKey);
                }

                return _serverState;
            }
        }

        /// <summary>
        /// Returns the ID of the first child unit of the door whose "Type" property is "Reader",
        /// without the prefix, so that "AP_1234" gives "1234". It returns null when the door has no
        /// such child.
        /// </summary>
        internal string GetReaderIdForDoor(string doorId, IEnumerable<ACUnit> units)
        {
            // Reader units are named as "AP_<readerId>" where AP represents Access Point
            string readerId = units.FirstOrDefault(
                u => 
                    u.ParentUnitId == doorId &&
                    u.Properties.FirstOrDefault(p => p.Key == "Type")?.Value == "Reader")?
                .Id.Substring(MilestoneConstants.AccessPointUnitPrefix.Length);

            return readerId;
        }

        /// <summary>
        /// Holds the revert record for one door: Cts is replaced on every reschedule, while
        /// DoorState keeps the state saved by the first one.
        /// </summary>
        private class StateRevertParams
        {
            public string ReaderId { get; set; }
            public CancellationTokenSource Cts { get; set; }
            public DoorState DoorState { get; set; }
            public IEnumerable<ACProperty> DoorProperties { get; set; }
        }
    }
}
