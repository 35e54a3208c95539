/*
 * Holds shared constants: ProWatch identifiers, event codes and hardware type numbers, the prefix
 * of access-point unit IDs, and the door status ID strings for reader modes and door positions.
 */
namespace QualaRix.Constants
{
    internal static class ProWatchConstants
    {
        public static readonly string UnknownId = "0x000000000000000000000000000000000000";
        public static readonly int[] RexEventCodes = { 608, 609, 610, 611, 612, 613 };
        public static readonly int HardwareTypePanel = 5;
        public static readonly int HardwareTypeReader = 8;
        public static readonly int HardwareTypeInputPoint = 9;
        public static readonly int HardwareTypeOutput = 10;
    }

    internal static class MilestoneConstants
    {
        /// <summary>
        /// StateManager treats unit IDs that start with this as access points, and cuts it off
        /// reader unit IDs to get the reader ID.
        /// </summary>
        public static readonly string AccessPointUnitPrefix = "AP_";
    }

    internal static class DoorStatusId
    {
        /// <summary>
        /// Unknown is in neither array below; StateManager uses it for both the position and the
        /// reader mode of a door that has not been resolved.
        /// </summary>
        public const string Unknown = "DS_Unknown";
        public const string Locked = "DS_Locked";
        public const string Unlocked = "DS_Unlocked";
        public const string FacilityCode = "DS_FacilityCode";
        public const string CardOnly = "DS_CardOnly";
        public const string PinOnly = "DS_PinOnly";
        public const string CardAndPin = "DS_CardAndPin";
        public const string CardOrPin = "DS_CardOrPin";
        public const string Open = "DS_Open";
        public const string Closed = "DS_Closed";
        /// <summary>
        /// Locked and Unlocked count as reader modes here, next to the five credential modes, so a
        /// door has one mode and, separately, one position.
        /// </summary>
        public static readonly string[] Modes = { Locked, Unlocked, FacilityCode, CardOnly, PinOnly, CardAndPin, CardOrPin };
        public static readonly string[] Positions = { Open, Closed };
    }
}
