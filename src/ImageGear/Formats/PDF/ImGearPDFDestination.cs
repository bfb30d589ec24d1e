/*
 * Wraps a native destination pointer: the constructor stores it in the inherited handle, and
 * ReleaseHandle later passes that handle to the native delete entry point.
 */
using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
    /// <summary>A destination: a view of a page that an action goes to.</summary>
    public sealed class ImGearPDFDestination : ImGearPDFObject
    {
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDDestination_Delete")]
        private static extern void Destination_Delete(IntPtr destination);

        internal ImGearPDFDestination(IntPtr Ptr)
        {
            handle = Ptr;
        }

        internal override void ReleaseHandle()
        {
            // A failing native call, such as a missing library, goes to ReportError rather than
            // out of ReleaseHandle.
            try
            {
                Destination_Delete(handle);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        }
    }
}
