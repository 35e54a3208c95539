/*
 * Forwards client events to the access control framework while the licence is valid. Each event
 * raised by the client is passed on unchanged as a one-element batch. The client's connect and
 * disconnect notifications become server connected and disconnected events built here, with the
 * client's server id as their source.
 */
using System;
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Elements;
using VideoOS.Platform.AccessControl.Plugin;
using QualaRix.Client;
using QualaRix.Constants;
using QualaRix.Plugin;

namespace QualaRix.Managers
{
    /// <summary>
    /// This class manages events from a ProWatch ACS system 
    /// </summary>
    public class EventManager : ACEventManager
    {
        private ISystem _system;
        private ProWatchClient _client;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventManager"/> class.
        /// </summary>
        /// <param name="system">The system.</param>
        /// <param name="client">The client.</param>
        internal EventManager(ISystem system, ProWatchClient client)
        {
            _system = system;
            _client = client;
            // Attached on construction; Close must run to detach all three handlers from the
            // client.
            _client.EventTriggered += new EventHandler<EventTriggeredEventArgs>(_client_EventTriggered);
            _client.Connected += new EventHandler(_client_Connected);
            _client.Disconnected += new EventHandler(_client_Disconnected);
        }

        /// <summary>
        /// Close this instance and all referenced resources.
        /// </summary>
        public void Close()
        {
            _client.EventTriggered -= _client_EventTriggered;
            _client.Connected -= _client_Connected;
            _client.Disconnected -= _client_Disconnected;
        }

        private void _client_EventTriggered(object sender, EventTriggeredEventArgs e)
        {
            if (Licensing.IsLicenseOk)
            {
                // The event type id is logged before forwarding; unlicensed events are dropped
                // without logging.
                Logger.Instance.LogDebug($"Event triggered: {e.Event.EventTypeId}");
                FireEventsOccurred(new ACEvent[] { e.Event });
            }

        }

        private void _client_Connected(object sender, EventArgs e)
        {
            if (Licensing.IsLicenseOk)
            {
                FireServerEvent(EventTypes.ServerConnected);
            }
        }

        private void _client_Disconnected(object sender, EventArgs e)
        {
            if (Licensing.IsLicenseOk)
            {
                FireServerEvent(EventTypes.ServerDisconnected);
            }
        }

        private void FireServerEvent(ACEventType eventType)
        {
            // Each synthetic event gets a new GUID id, the current UTC time and _client.ServerId
            // as source, matching the server unit id built by ConfigurationManager. The event
            // type's name is passed as text, and the remaining fields are left empty or null.
            ACEvent acEvent = new ACEvent(System.Guid.NewGuid().ToString(),
                eventType.Id,
                _client.ServerId,
                DateTime.UtcNow,
                eventType.Name,
                "",
                null,
                null,
                null);

            FireEventsOccurred(new ACEvent[] { acEvent });
        }
    }
}
