namespace QualaRix.Models
{
    internal class PWReaderStatusObject
    {
        /// <summary>
        /// The name is lower case, so serializer name matching has to allow for it.
        /// </summary>
        public PWReaderStatus readerStatus { get; set; }
        public string TransStatusText { get; set; }
    }

    internal class PWReaderStatus
    {
        // Reader ID   	drReader 	PK 	string 	The ID of the reader that this status object is associated with.
        public string ReaderID { get; set; }
        // Mode 		short 		Reader mode code. See EDOC label and value in Table 8 between TE_READER_MODE_LOCKED and TE_READER_MODE_NOT_ENROLLED
        public PWReaderMode Mode { get; set; }
    }
}
