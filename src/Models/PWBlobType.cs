/*
 * Plain data holder describing a blob type: its ID, description, storage and file formats, owner,
 * path, date, EDOC type and label tag.
 */
using System;

namespace QualaRix.Models
{
    internal class PWBlobType
    {
        public string BlobTypeID { get; set; }
        public string Description { get; set; }
        public string StoreFormat { get; set; }
        public string FileFormat { get; set; }
        public string BlobUser { get; set; }
        public string BlobPath { get; set; }
        public DateTime BlobDate { get; set; }
        public string EDOCType { get; set; }
        public string LabelTag { get; set; }
    }
}
