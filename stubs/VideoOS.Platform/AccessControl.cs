// Stand-in for the host SDK's access-control keys (namespace VideoOS.Platform.AccessControl): the
// built-in icon keys and type categories that the plug-in names. The host is not rebuilt.
namespace VideoOS.Platform.AccessControl
{
    public static class ACBuiltInIconKeys
    {
        public const string Server = "Server";
        public const string ServerConnected = "ServerConnected";
        public const string ServerDisconnected = "ServerDisconnected";
        public const string Controller = "Controller";
        public const string Door = "Door";
        public const string DoorOpen = "DoorOpen";
        public const string DoorClosed = "DoorClosed";
        public const string DoorOpenLocked = "DoorOpenLocked";
        public const string DoorOpenUnlocked = "DoorOpenUnlocked";
        public const string DoorClosedLocked = "DoorClosedLocked";
        public const string DoorClosedUnlocked = "DoorClosedUnlocked";
        public const string DoorUnknown = "DoorUnknown";
        public const string AccessPoint = "AccessPoint";
        public const string Command = "Command";
    }

    public static class TypeCategories
    {
        public static class ACBuiltInUnitTypeCategories
        {
            public const string Door = "UnitDoor";
            public const string AccessPoint = "UnitAccessPoint";
        }

        public static class ACBuiltInCommandTypeCategories
        {
            public const string GrantAccess = "CommandGrantAccess";
            public const string AccessRequest = "CommandAccessRequest";
        }

        public static class ACBuiltInEventTypeCategories
        {
            public const string Error = "EventError";
        }

        public static class ACBuiltInStateTypeCategories
        {
            public const string Error = "StateError";
            public const string Warning = "StateWarning";
            public const string ServerStatusConnectionConnected = "StateServerConnected";
            public const string ServerStatusConnectionNotConnected = "StateServerNotConnected";
            public const string DoorStateLocked = "StateDoorLocked";
            public const string DoorStateUnlocked = "StateDoorUnlocked";
            public const string DoorStateOpen = "StateDoorOpen";
            public const string DoorStateClosed = "StateDoorClosed";
        }
    }
}
