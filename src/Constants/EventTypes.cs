/*
 * Declares the server connected and connection lost event types and puts both in the
 * ServerEventTypes array.
 */
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Elements;

namespace QualaRix.Constants
{
    internal static class EventTypes
    {
        public static ACEventType ServerConnected = new ACEventType("SE_ServerConnected", "Server connected", null, null, null);
        /// <summary>
        /// Only the connection-lost event has a category, the built-in Error one; the connected
        /// event has none.
        /// </summary>
        public static ACEventType ServerDisconnected = new ACEventType("SE_ServerDisconnected", "Server connection lost", null, null, new string[] { TypeCategories.ACBuiltInEventTypeCategories.Error });
        public static ACEventType[] ServerEventTypes = new ACEventType[] { ServerConnected, ServerDisconnected };
    }
}
