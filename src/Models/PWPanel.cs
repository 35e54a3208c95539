namespace QualaRix.Models
{
    /// <summary>
    /// A door controller; only panels with Installed set to true become controller units.
    /// </summary>
    internal class PWPanel
    {
        public string PanelID { get; set; }
        public string Description { get; set; }
        public bool? Installed { get; set; }
    }
}
