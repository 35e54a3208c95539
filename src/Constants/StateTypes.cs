/*
 * Declares the access-control state types for the server connection and for doors, with each door
 * state keyed by a DoorStatusId string so that the same ID serves both as the status value and as
 * the state type. Server states use the built-in connection categories. The door positions and the
 * locked and unlocked modes use the built-in door categories, while the credential modes use their
 * own IDs. ServerStateTypes and DoorStateTypes collect the declarations into two arrays.
 */
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Elements;

namespace QualaRix.Constants
{
    internal static class StateTypes
    {
        /// <summary>
        /// The disconnected state is also put in the built-in Warning category, which the connected
        /// state does not have.
        /// </summary>
        public static ACStateType ServerDisconnected = new ACStateType("SS_Disconnected", "Disconnected", ACBuiltInIconKeys.ServerDisconnected,
            null, new[] { TypeCategories.ACBuiltInStateTypeCategories.ServerStatusConnectionNotConnected, TypeCategories.ACBuiltInStateTypeCategories.Warning });
        public static ACStateType ServerConnected = new ACStateType("SS_Connected", "Connected", ACBuiltInIconKeys.ServerConnected,
            null, new[] { TypeCategories.ACBuiltInStateTypeCategories.ServerStatusConnectionConnected });

        /// <summary>
        /// Unknown is filed as an Error and shares its icon with the placeholder state that
        /// StateManager returns while a door's status is still being fetched.
        /// </summary>
        public static ACStateType DoorUnknown = new ACStateType(DoorStatusId.Unknown, "Unknown", ACBuiltInIconKeys.DoorUnknown, 
            null, new[] { TypeCategories.ACBuiltInStateTypeCategories.Error });
        public static ACStateType DoorLocked = new ACStateType(DoorStatusId.Locked, "Locked", ACBuiltInIconKeys.DoorClosedLocked,
            null, new[] { TypeCategories.ACBuiltInStateTypeCategories.DoorStateLocked });
        public static ACStateType DoorUnlocked = new ACStateType(DoorStatusId.Unlocked, "Unlocked", ACBuiltInIconKeys.DoorClosedUnlocked,
            null, new[] { TypeCategories.ACBuiltInStateTypeCategories.DoorStateUnlocked });
        /// <summary>
        /// The five credential modes have no built-in category, so each one uses its own ID as its
        /// category. Each of them also shows the closed-locked icon, so the icon alone does not
        /// tell them apart from Locked.
        /// </summary>
        public static ACStateType DoorFacilityCode = new ACStateType(DoorStatusId.FacilityCode, "Facility Code Only", ACBuiltInIconKeys.DoorClosedLocked,
            null, new[] { DoorStatusId.FacilityCode });
        public static ACStateType DoorCardOnly = new ACStateType(DoorStatusId.CardOnly, "Card Only", ACBuiltInIconKeys.DoorClosedLocked,
            null, new[] { DoorStatusId.CardOnly });
        public static ACStateType DoorPinOnly = new ACStateType(DoorStatusId.PinOnly, "Pin Only", ACBuiltInIconKeys.DoorClosedLocked,
            null, new[] { DoorStatusId.PinOnly });
        public static ACStateType DoorCardAndPin = new ACStateType(DoorStatusId.CardAndPin, "Card and Pin", ACBuiltInIconKeys.DoorClosedLocked,
            null, new[] { DoorStatusId.CardAndPin });
        public static ACStateType DoorCardOrPin = new ACStateType(DoorStatusId.CardOrPin, "Card or Pin", ACBuiltInIconKeys.DoorClosedLocked,
            null, new[] { DoorStatusId.CardOrPin });
        /// <summary>
        /// Open and Closed are positions rather than modes, and they carry the built-in door open
        /// and closed categories.
        /// </summary>
        public static ACStateType DoorOpen = new ACStateType(DoorStatusId.Open, "Open", ACBuiltInIconKeys.DoorOpen,
            null, new[] { TypeCategories.ACBuiltInStateTypeCategories.DoorStateOpen });
        public static ACStateType DoorClosed = new ACStateType(DoorStatusId.Closed, "Closed", ACBuiltInIconKeys.DoorClosed,
            null, new[] { TypeCategories.ACBuiltInStateTypeCategories.DoorStateClosed });

        public static ACStateType[] ServerStateTypes = new ACStateType[] { ServerDisconnected, ServerConnected };
        /// <summary>
        /// Holds all ten door states declared above, Unknown included, covering both the reader
        /// modes and the positions.
        /// </summary>
        public static ACStateType[] DoorStateTypes = { DoorUnknown, DoorLocked, DoorUnlocked, DoorFacilityCode,
            DoorCardOnly, DoorPinOnly, DoorCardAndPin, DoorCardOrPin, DoorOpen, DoorClosed };
    }
}
