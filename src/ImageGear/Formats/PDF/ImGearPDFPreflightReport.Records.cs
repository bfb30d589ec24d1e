/*
 * Builds a report node from a code and a description, with recordCount null child slots; a
 * negative count throws OverflowException.
 */
namespace ImageGear.Formats.PDF
{
    public sealed partial class ImGearPDFPreflightReport
    {
        internal ImGearPDFPreflightReport(ImGearPDFPreflightReportCodes code, string description, int recordCount)
        {
            m_Code = code;
            m_Description = description;
            m_Records = new ImGearPDFPreflightReport[recordCount];
        }
    }
}
