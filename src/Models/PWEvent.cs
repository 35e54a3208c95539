/*
 * Holds one event message from the events service as deserialised. It records its id, code,
 * description and text, and when it happened. It also records the hardware it came from, with that
 * hardware's category, and the logical device and badge it concerns.
 */
using System;

namespace QualaRix.Models
{
    /// <summary>
    /// An event message from the events service.
    /// </summary>
    internal class PWEvent
    {
        public string EventID { get; set; }
        public int EventCode { get; set; }
        public string EventDesc { get; set; }
        public string Message { get; set; }
        public DateTime EventDate { get; set; }
        public string HardwareID { get; set; }
        public PWDeviceType.pwCategory HardwareType { get; set; }
        public PWLogicalDevice LogicalDevice { get; set; }
        public PWBadge Badge { get; set; }
    }
}
