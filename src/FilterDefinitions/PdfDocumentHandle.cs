using System;
using System.Runtime.InteropServices;
using System.Text;
using ImageGear.Core;
using ImageGear.Formats.PDF;

namespace FilterDefinitions
{
    /// <summary>A PDF document opened in the PDF engine.</summary>
    internal class PdfDocumentHandle : ImGearPDFObject
    {
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDDoc_OpenFromBuffer")]
        private static extern IntPtr NativeOpenFromBuffer(byte[] data, int length, [MarshalAs(UnmanagedType.LPStr)] string password);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDDoc_GetNumPages")]
        private static extern int NativeGetNumPages(IntPtr document);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDDoc_Delete")]
        private static extern void NativeDelete(IntPtr document);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDF_GetHostEncoding")]
        private static extern int NativeGetHostEncoding();

        /// <summary>
        /// Instances are made only by OpenFromStream.
        /// </summary>
        private PdfDocumentHandle()
        {
        }

        public static int HostEncoding
        {
            get { return NativeGetHostEncoding(); }
        }

        public int PageCount
        {
            get
            {
                // Returns 0 when the native call throws.
                int count = 0;
                try
                {
                    count = NativeGetNumPages(handle);
                }
                catch (Exception e)
                {
                    ReportError(e);
                }
                return count;
            }
        }

        /// <summary>Opens the PDF held by a stream (all of it, whatever its position).</summary>
        public static PdfDocumentHandle OpenFromStream(ByteStream stream, string password)
        {
            PdfDocumentHandle document = new PdfDocumentHandle();
            try
            {
                // The whole stream is read from its start. The caller's position is saved and
                // restored, so it is left unchanged when the read succeeds.
                long position = stream.GetPosition();
                stream.SetPosition(0);
                byte[] data = stream.ReadBytes((int)stream.GetLength());
                stream.SetPosition(position);
                document.handle = NativeOpenFromBuffer(data, data.Length, password);
            }
            catch (Exception e)
            {
                document.ReportError(e);
            }
            // A zero handle means either the engine refused the data or an exception was reported
            // above. The engine's error text, up to 256 characters, is thrown as FILEINVALID, so a
            // failed open never returns a document.
            if (document.handle == IntPtr.Zero)
            {
                StringBuilder message = new StringBuilder(256);
                CPDFBase_GetErrorStatus(IntPtr.Zero, message, 256u);
                ImGearException.ThrowError(ImGearErrorCodes.FILEINVALID, message.ToString());
            }
            return document;
        }

        /// <summary>Converts the PostScript held by a stream to PDF and opens it.</summary>
        public static PdfDocumentHandle OpenPostScriptStream(ByteStream stream, int pageWidth, int pageHeight, string jobOptionsFile, bool autoPosition)
        {
            // Converted PostScript is opened without a password.
            return OpenFromStream(ImGearPDF.ConvertPostScriptStream(stream, pageWidth, pageHeight, jobOptionsFile, autoPosition), null);
        }

        public PdfPage GetPage(int index)
        {
            return PdfPage.Open(this, index);
        }

        internal override void ReleaseHandle()
        {
            try
            {
                NativeDelete(handle);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }
    }
}
