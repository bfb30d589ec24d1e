/*
 * Wraps a native PDF annotation handle and exposes its subtype, rectangle, flags and underlying
 * object through direct calls into the native library. Each accessor passes the stored handle
 * straight to the native function. If that call throws, the exception goes to ReportError and the
 * accessor returns a fallback: null, the freshly constructed rectangle, or the default flags
 * value. Releasing the wrapper deletes the annotation on the native side, so an instance must not
 * be used after ReleaseHandle runs.
 */
using System;
using System.Runtime.InteropServices;
using ImageGear.Formats.PDF;

namespace App.Pdf.Metadata
{
    /// <summary>
    /// Only wraps a handle it is given and never creates an annotation, so the handle's validity is
    /// the caller's responsibility.
    /// </summary>
    internal sealed class PdfAnnotation : ImGearPDFObject
    {
        #region インポート関数

        //Gets subtype of annotation.
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDAnnotation_GetSubtype")]
        private static extern IntPtr GetSubtype(IntPtr hAnnot);

        //Gets rectangle of annotation.
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDAnnotation_GetRect")]
        private static extern void GetRect(IntPtr hAnnot, [In, Out, MarshalAs(UnmanagedType.LPStruct)] ImGearPDFFixedRect rect);

        //Gets flags of annotation.
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDAnnotation_GetFlags")]
        private static extern AnnotationVisibility GetFlags(IntPtr hAnnot);

        //Sets flags of annotation.
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDAnnotation_SetFlags")]
        private static extern void SetFlags(IntPtr hAnnot, AnnotationVisibility flags);

        //Deletes annotation.
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDAnnotation_Delete")]
        private static extern void DeleteAnnotation(IntPtr hAnnot);

        //Gets underlying PDF object.
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDAnnotation_GetCosObj")]
        private static extern IntPtr GetCosObj(IntPtr hAnnot);

        #endregion

        internal PdfAnnotation(IntPtr hAnnot)
        {
            // The handle is stored unchecked in the inherited field, and every member below hands
            // it straight to native code.
            handle = hAnnot;
        }

        // Get subtype of annotation.
        public ImGearPDFAtom Subtype
        {
            get
            {
                // Starts as null so that a failure in the native call or in the atom constructor
                // makes the getter return null rather than throw.
                ImGearPDFAtom atom = null;
                try
                {
                    IntPtr hAtom = PdfAnnotation.GetSubtype(handle);
                    atom = new ImGearPDFAtom(hAtom);
                }
                catch (System.Exception ex)
                {
                    ReportError(ex);
                }
                return atom;
            }
        }

        // Gets rectangle of annotation.
        public ImGearPDFFixedRect Rect
        {
            get
            {
                // The rectangle is allocated before the call because GetRect writes into it
                // through the In/Out marshaled parameter; on failure the caller gets it back with
                // whatever values its constructor gave it.
                ImGearPDFFixedRect rect = new ImGearPDFFixedRect();
                try
                {
                    PdfAnnotation.GetRect(handle, rect);
                }
                catch (System.Exception ex)
                {
                    ReportError(ex);
                }
                return rect;
            }
        }

        // Get/set flags of annotation.
        public AnnotationVisibility Flags
        {
            get
            {
                // Holds the default value of the flags type, which is returned if the native read
                // throws.
                AnnotationVisibility flags = new AnnotationVisibility();
                try
                {
                    flags = PdfAnnotation.GetFlags(handle);
                }
                catch (System.Exception ex)
                {
                    ReportError(ex);
                }
                return flags;
            }
            set
            {
                try
                {
                    // Errors are reported and swallowed, so after a failed set the caller has no
                    // signal that the flags were left unchanged.
                    PdfAnnotation.SetFlags(handle, value);
                }
                catch (System.Exception ex)
                {
                    ReportError(ex);
                }
            }
        }

        // Deletes annotation.
        internal override void ReleaseHandle()
        {
            // Deletes the annotation itself, not just the wrapper; unlike the other members there
            // is no catch here, so a native failure propagates to the caller.
            PdfAnnotation.DeleteAnnotation(this.handle);
        }

        // Gets underlying PDF object.
        public ImGearPDFBasObj GetCosObject()
        {
            ImGearPDFBasObj obj = null;
            try
            {
                // The raw pointer from the native call is wrapped as a base object; if either step
                // throws, the method returns null.
                obj = ImGearPDFBasObj.WrapHandle(PdfAnnotation.GetCosObj(handle));
            }
            catch (System.Exception ex)
            {
                ReportError(ex);
            }
            return obj;
        }
    }
}
