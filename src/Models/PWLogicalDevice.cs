using System.Collections.Generic;

namespace QualaRix.Models
{
    /// <summary>
    /// A logical device of a panel, such as a door, with the hardware it is made of.
    /// </summary>
    internal class PWLogicalDevice
    {
        public string LogDevID { get; set; }
        public string Description { get; set; }
        public PWHardwareTemplate HWTemplate { get; set; }
        public List<PWHardware> LogDevHardware { get; set; }
    }
}
