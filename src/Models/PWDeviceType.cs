/*
 * Holds a device type's ID and description plus a nested category enum. Its values are set
 * explicitly and do not follow declaration order (Portal is 137, OutputPoint after it is 10), so
 * numeric casts depend on these exact codes.
 */
namespace QualaRix.Models
{
    internal class PWDeviceType
    {
        public string DeviceID { get; set; }
        public string Description { get; set; }
        public enum pwCategory
        {
            None = 0,
            Channel = 3,
            Panel = 4,
            Reader = 8,
            InputPoint = 9,
            AlarmTypes = 11,
            Portal = 137,
            OutputPoint = 10,
            Workstations = 18,
            IntrusionGroup = 136,
            GalaxyZone = 134,
            Keypad = 148,
            RemoteIO = 146,
            Subpanel = 5,
            IntrusionZoneList = 135
        }
    }
}
