namespace QualaRix.Models
{
    /// <summary>
    /// One piece of hardware of a logical device, such as a reader or an input point.
    /// </summary>
    internal class PWHardware
    {
        public string HardwareID { get; set; }
        public string HardwareDesc { get; set; }
        public PWDeviceType.pwCategory HardwareType { get; set; }
        public bool? Installed { get; set; }
        public string DeviceTypeDesc { get; set; }
    }
}
