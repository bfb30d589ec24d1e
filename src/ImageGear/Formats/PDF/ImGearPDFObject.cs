/*
 * Base class for PDF wrappers that own a native handle from the PDF library. Subclasses store the
 * handle returned by a native create call and free it in ReleaseHandle, which Dispose invokes at
 * most once. ReportError turns a caught exception into an ImGearException, and prefers the native
 * error text when a handle exists.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Imaging;
using PdfConversion;
using IG = ImageGear.Core;

namespace ImageGear.Formats.PDF
{
    /// <summary><B>ImGearPDFObject</B> represents a PDF object.</summary>
    public abstract class ImGearPDFObject : IDisposable
    {
        internal const string LibraryName = "IGPDF19nu.dll";
        /// <summary>
        /// Native object pointer. Zero means no object was created or it has been released.
        /// </summary>
        internal IntPtr handle;

        private bool m_Disposed;

        [DllImport(LibraryName, CharSet = CharSet.Ansi)] internal static extern int CPDFBase_GetErrorStatus(IntPtr pHandle,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder pMessage, uint nLength);

        /// <summary>Initializes a new instance of the ImGearPDFObject class.</summary>
        internal ImGearPDFObject()
        {
            handle = IntPtr.Zero;
        }

        internal static ProductLicense License = new ProductLicense(StringTableTwo.GetString(1958999592), IG.ImGearVersion.VersionString);

        /// <summary>Finalizes an instance of the ImGearPDFObject class.</summary>
        ~ImGearPDFObject()
        {
            Dispose(false);
        }

        /// <summary>Releases the resources used by the ImGearPDFObject.</summary>
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// m_Disposed makes repeat calls do nothing. ReleaseHandle runs only on the explicit
        /// Dispose path; from the finalizer, only the field is cleared.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                    ReleaseHandle();

                handle = IntPtr.Zero;
            }

            m_Disposed = true;
        }

        internal abstract void ReleaseHandle();

        /// <summary>
        /// With a live handle, the native status message (at most 256 characters) replaces the
        /// managed exception's text. Both paths report error code EXTERNAL.
        /// </summary>
        internal void ReportError(Exception e)
        {
            if (handle != IntPtr.Zero)
            {
                StringBuilder message = new StringBuilder(256);
                CPDFBase_GetErrorStatus(handle, message, 256u);
                IG.ImGearException.ThrowError(IG.ImGearErrorCodes.EXTERNAL, message.ToString());
            }
            else
                IG.ImGearException.ThrowError(IG.ImGearErrorCodes.EXTERNAL, e.Message);
        }
    }
}
