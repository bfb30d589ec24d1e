namespace ImageGear.Formats.PDF
{
    /// <summary>The data of a PDF stream before it is added to a document.</summary>
    public class ImGearPDFStream : ImGearPDFObject
    {
        private byte[] m_Data;

        /// <summary>Creates stream data from bytes.</summary>
        public ImGearPDFStream(byte[] data)
        {
            m_Data = data;
        }

        /// <summary>Gets the data.</summary>
        public byte[] Data
        {
            get { return m_Data; }
        }

        /// <summary>Ends writing the data: the bytes are final.</summary>
        public void Flush()
        {
            m_Data = (byte[])m_Data.Clone();
        }

        internal override void ReleaseHandle()
        {
            m_Data = null;
        }
    }
}
