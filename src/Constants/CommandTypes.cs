using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Elements;
using VideoOS.Platform.AccessControl.Plugin;

namespace QualaRix.Constants
{
    internal static class CommandTypes
    {
        // Unlock the door and maintain returning to the _current_ Reader Mode once it's relocked (typically Card and Pin)
        public static ACCommandType DoorUnlock = new ACCommandType("DC_Unlock", "Unlock", ACBuiltInIconKeys.Command, socVersion: 0);

        // Lock the door and maintain returning to the _current_ Reader Mode once it's relocked (typically Card and Pin)
        public static ACCommandType DoorLock = new ACCommandType("DC_Lock", "Lock", ACBuiltInIconKeys.Command, socVersion: 0);

        // Unlock the door momentarily and return to the _current_ Reader Mode once it's relocked (typically Card and Pin)
        public static ACCommandType DoorMomentary = new ACCommandType("DC_Momentary", "Momentary Unlock", ACBuiltInIconKeys.Command,
            categories: new[] { TypeCategories.ACBuiltInCommandTypeCategories.GrantAccess, TypeCategories.ACBuiltInCommandTypeCategories.AccessRequest},
            socVersion: 0); // Not using ACS built-in command -> implementation version 0 otherwise recording & notification service don't work

        // Mask the door and cardholders can be let in
        public static ACCommandType Mask = new ACCommandType("DC_Mask", "Mask", ACBuiltInIconKeys.Command, socVersion: 0);

        // Return the door to its configured Reader Mode
        public static ACCommandType UnMask = new ACCommandType("DC_Unmask", "UnMask", ACBuiltInIconKeys.Command, socVersion: 0);

        /// <summary>
        /// No comment describes this command, and its behavior is not shown in these types.
        /// </summary>
        public static ACCommandType TimeOverride = new ACCommandType("DC_TimeOverride", "TimeOverride", ACBuiltInIconKeys.Command, socVersion: 0);

        /// <summary>
        /// All door commands offered to operators; a command missing from this list is not offered.
        /// </summary>
        public static ACCommandType[] DoorCommands = new ACCommandType[] { DoorLock, DoorUnlock, DoorMomentary, Mask, UnMask, TimeOverride };
    }
}
