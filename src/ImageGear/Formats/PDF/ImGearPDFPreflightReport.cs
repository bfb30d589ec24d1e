using PdfConversion;
using IG = ImageGear.Core;

namespace ImageGear.Formats.PDF
{
    /// <summary><B>ImGearPDFPreflightReport</B> represents a PDF preflight report.</summary>
    public sealed partial class ImGearPDFPreflightReport
    {
        private ImGearPDFPreflightReportCodes m_Code;
        /// <summary>
        /// This default text stays in place unless a constructor sets another; the lookup runs for
        /// every instance.
        /// </summary>
        private string m_Description = PrimaryStrings.Lookup(1958999592);
        private ImGearPDFPreflightReport[] m_Records = null;

        //don't allow instations outside the library
        internal ImGearPDFPreflightReport() { }

        /// <summary>
        /// Gets a description of the report item.
        /// </summary>
        public string Description
        {
            get { return m_Description; }
        }

        /// <summary>
        /// Gets a code of the report item.
        /// </summary>
        public ImGearPDFPreflightReportCodes Code
        {
            get { return m_Code; }
        }

        /// <summary>
        /// Gets an array of the <see cref="ImGearPDFPreflightReport"/> objects that is a subreport of this one.
        /// </summary>
        public ImGearPDFPreflightReport[] Records
        {
            // The array itself is returned, not a copy, so callers can replace entries. It is null
            // until records are assigned.
            get { return m_Records; }
        }
    } //class ImGearPDFPreflightReport
} //namespace ImageGear.Formats.PDF
