namespace QualaRix.Models
{
    /// <summary>
    /// A user of the ProWatch API; the client compares UserName with the configured admin user.
    /// </summary>
    internal class PWUser
    {
        public string UserName { get; set; }
    }
}
