using ImageGear.Core;
using ImageGear.Formats.PDF;

namespace ImageGear.Formats
{
    /// <summary>The base of a format driver: its identity, control parameters and the operations on a stream.</summary>
    public abstract class FormatDriverBase : IImGearFormat
    {
        /// <summary>The format identifier.</summary>
        protected ImGearFormats m_ID;
        /// <summary>The short name.</summary>
        protected string m_Name;
        /// <summary>The full name.</summary>
        protected string m_FullName;
        /// <summary>The default file extension.</summary>
        protected string m_DefaultExtension;
        /// <summary>The MIME type.</summary>
        protected string m_MIMEType;
        /// <summary>The control parameters.</summary>
        protected ImGearControlParameters m_Parameters = new ImGearControlParameters();

        /// <summary>Gets the format identifier.</summary>
        public ImGearFormats ID
        {
            get { return m_ID; }
        }

        /// <summary>Gets the short name.</summary>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>Gets the full name.</summary>
        public string FullName
        {
            get { return m_FullName; }
        }

        /// <summary>Gets the default file extension.</summary>
        public string DefaultExtension
        {
            get { return m_DefaultExtension; }
        }

        /// <summary>Gets the MIME type.</summary>
        public string MIMEType
        {
            get { return m_MIMEType; }
        }

        /// <summary>Builds the options from the control parameters.</summary>
        public abstract ExportOptionsBase BuildOptions();

        /// <summary>Gets whether the stream holds this format.</summary>
        public abstract bool Recognize(ByteStream stream);

        /// <summary>Gets the number of pages of the stream.</summary>
        public abstract int GetPageCount(ByteStream stream, ExportOptionsBase options);

        /// <summary>Loads a page of the stream.</summary>
        public abstract ImGearPage LoadPage(ByteStream stream, int page, PageSpec pageSpec, ExportOptionsBase options);

        /// <summary>Loads a page of the stream as pixels.</summary>
        public abstract ImGearRasterPage LoadRasterPage(ByteStream stream, int page, PageSpec pageSpec, ExportOptionsBase options);

        /// <summary>Loads a range of pages of the stream as a document.</summary>
        public abstract ImGearDocument LoadDocument(ByteStream stream, int firstPage, int pageCount, PageSpec pageSpec, ExportOptionsBase options);

        /// <summary>Gets whether a page can be saved with a compression.</summary>
        public abstract bool SavePage(ImGearPage page, ImGearCompressions compression, ImGearSaveOptions options);
    }
}
