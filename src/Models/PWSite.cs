/*
 * Holds one site of the access-control server, known only by its id.
 */
namespace QualaRix.Models
{
    internal class PWSite
    {
        public string SiteID { get; set; }
    }
}
