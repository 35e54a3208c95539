namespace QualaRix.Models
{
    /// <summary>
    /// A badge photo record whose BlobValue is the Base64 text that CredentialHolder decodes.
    /// </summary>
    internal class PWBadgePhoto
    {
        public string BlobID { get; set; }
        public PWBlobType BlobType { get; set; }
        public string BlobValue { get; set; }  // Holds Base64 string of the image
    }
}
