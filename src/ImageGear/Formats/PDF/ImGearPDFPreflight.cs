using System;
using System.Text;
using System.Runtime.InteropServices;
using IG = ImageGear.Core;

namespace ImageGear.Formats.PDF
{
    /// <summary><B>ImGearPDFPreflight</B> represents a PDF preflight object.</summary>
    public sealed class ImGearPDFPreflight : ImGearPDFObject
    {
        [DllImport(ImGearPDFObject.LibraryName)] private static extern IntPtr CPDFPreflight_Create(IntPtr pContent);
        [DllImport(ImGearPDFObject.LibraryName)] private static extern void CPDFPreflight_Delete(IntPtr pHandle);
        [DllImport(ImGearPDFObject.LibraryName)] private static extern IntPtr CPDFPreflight_VerifyCompliance(IntPtr pHandle, ImGearPDFPreflightProfile profile, int startPage, int pageCount);
        [DllImport(ImGearPDFObject.LibraryName)] private static extern void CPDFPreflightReport_Delete(IntPtr pHandle);
        [DllImport(ImGearPDFObject.LibraryName)] private static extern int CPDFPreflightReport_GetDescriptionLength();
        [DllImport(ImGearPDFObject.LibraryName)] private static extern int CPDFPreflightReport_GetDescription(IntPtr pReport, [MarshalAs(UnmanagedType.LPStr)] StringBuilder pDescription);
        [DllImport(ImGearPDFObject.LibraryName)] private static extern ImGearPDFPreflightReportCodes CPDFPreflightReport_GetCode(IntPtr pReport);
        [DllImport(ImGearPDFObject.LibraryName)] private static extern int CPDFPreflightReport_GetRecordCount(IntPtr pReport);
        [DllImport(ImGearPDFObject.LibraryName)] private static extern IntPtr CPDFPreflightReport_GetRecord(IntPtr pReport, int index);

        /// <summary>
        /// Creates a preflight object that checks a document.
        /// </summary>
        /// <param name="document">The <see cref="ImGearPDFDocument"/> to check.</param>
        public ImGearPDFPreflight(ImGearPDFDocument document)
        {
            // If Create throws, the handle is still zero, so ReportError uses the managed message
            // and raises EXTERNAL.
            try
            {
                handle = CPDFPreflight_Create(document.Handle.handle);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        internal override void ReleaseHandle()
        {
            CPDFPreflight_Delete(handle);
        }

        /// <summary>
        /// Checks the <see cref="ImGearPDF"/> object for compliance with the specified <see cref="ImGearPDFPreflightProfile"/>.
        /// </summary>
        /// <param name="profile">The <see cref="ImGearPDFPreflightProfile"/> for validation.</param>
        /// <param name="startPage">The index of the first page to validate.</param>
        /// <param name="pageCount">The number of pages to validate.</param>
        /// <returns>An <see cref="ImGearPDFPreflightReport"/> object. It's recursive structure that describes all problems related to a PDF item.</returns>
        public ImGearPDFPreflightReport VerifyCompliance(ImGearPDFPreflightProfile profile, int startPage, int pageCount)
        {
            // Stays null when the library returns a zero report pointer.
            ImGearPDFPreflightReport report = null;
            try
            {
                IntPtr p = CPDFPreflight_VerifyCompliance(handle, profile, startPage, pageCount);
                report = get_report(p);
                // Runs only after get_report has copied the whole tree into managed objects. Only
                // the top-level native report is deleted here; child records are not deleted
                // separately.
                CPDFPreflightReport_Delete(p);
            }
            catch (Exception e)
            {
                ReportError(e);
            }

            return report;
        }

        /// <summary>
        /// Recursively copies a native report and its records into managed objects. A zero pointer
        /// yields null, so individual Records entries can be null.
        /// </summary>
        private ImGearPDFPreflightReport get_report(IntPtr p)
        {
            if (p != IntPtr.Zero)
            {
                ImGearPDFPreflightReportCodes code = CPDFPreflightReport_GetCode(p);
                // The capacity comes from the library's fixed description length and is queried
                // again for every report and subreport.
                StringBuilder description = new StringBuilder(CPDFPreflightReport_GetDescriptionLength());
                CPDFPreflightReport_GetDescription(p, description);
                int count = CPDFPreflightReport_GetRecordCount(p);

                ImGearPDFPreflightReport report = new ImGearPDFPreflightReport(code, description.ToString(), count);

                for (int index = 0; index < count; ++index)
                {
                    ImGearPDFPreflightReport subreport = get_report(CPDFPreflightReport_GetRecord(p, index));
                    report.Records[index] = subreport;
                }

                return report;
            }

            return null;
        }         
    } //class ImGearPDFPreflight
} //namespace ImageGear.Formats.PDF
