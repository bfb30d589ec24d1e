/*
 * Wraps the native PDF engine and native path-name objects as ImGearPDFObject subclasses that hold
 * a native handle. A PdfEngine is set up in one pass: it creates the native engine for a thread,
 * registers four resource folders under one base directory, then initializes PDF support. Every
 * instance call that touches the handle catches exceptions and passes them to ReportError instead
 * of throwing. The ReleaseHandle overrides free the native objects, while the static Lock, Unlock
 * and HandleCatch forward straight to native calls without needing an engine instance.
 */
using System;
using System.Runtime.InteropServices;

using ImageGear.Formats.PDF;

namespace App.Pdf.Native
{
    class PdfEngine : ImGearPDFObject
    {
        /// <summary>
        /// The four folder names are resolved once into static fields and are appended to the base
        /// directory in the constructor.
        /// </summary>
        static readonly string FirstResourceFolder = PdfConversion.PathStrings.GetText(1958999606);
        static readonly string SecondResourceFolder = PdfConversion.SecondaryStrings.Lookup(1958999579);
        static readonly string ThirdResourceFolder = PdfConversion.StringTableThree.GetString(1958999564);
        static readonly string DefaultResourceFolder = PdfConversion.TertiaryStrings.Lookup(1958999553);

        /// <summary>
        /// The order matters: the handle must exist before resource paths are added, and the paths
        /// are registered before InitializePdf. Any exception goes to ReportError, so construction
        /// completes and the remaining steps of the try block are skipped. This includes a
        /// NullReferenceException from a null resourcesLocation, which is thrown after the handle
        /// is already created.
        /// </summary>
        public PdfEngine(int threadId, string resourcesLocation)
        {
            try
            {
                // The maj_ver argument is passed as 0.
                handle = CPDFEngine_Create(0, threadId);
                string resourceDir = resourcesLocation;
                // Appends the EngineStrings suffix only when the location does not already end
                // with the TertiaryStrings suffix; the folder names below are then concatenated
                // directly onto resourceDir.
                if (!resourcesLocation.EndsWith(PdfConversion.TertiaryStrings.Lookup(1958999593)))
                {
                    resourceDir += PdfConversion.EngineStrings.GetString(1958999554);
                }
                // Indexes 0, 1 and 2 receive the three specific folders and -1 receives the
                // default folder; each path is marshalled as a single-byte ANSI string (LPStr).
                CPDFEngine_AddResourcePath(handle, 0, resourceDir + FirstResourceFolder);
                CPDFEngine_AddResourcePath(handle, 1, resourceDir + SecondResourceFolder);
                CPDFEngine_AddResourcePath(handle, 2, resourceDir + ThirdResourceFolder);
                CPDFEngine_AddResourcePath(handle, -1, resourceDir + DefaultResourceFolder);

                InitializePdf();
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        /// <summary>
        /// Returns 0 when the native call throws, so a result of 0 can also mean the read failed.
        /// </summary>
        public int InitCount
        {
            get
            {
                int counter = 0;
                try
                {
                    counter = CPDFEngine_GetInitCount(handle);
                }
                catch (Exception e)
                {
                    ReportError(e);
                }
                return counter;
            }
        }

        /// <summary>
        /// Same pattern as InitCount: a thrown native call yields 0.
        /// </summary>
        public int ThreadId
        {
            get
            {
                int tid = 0;
                try
                {
                    tid = CPDFEngine_GetThreadID(handle);
                }
                catch (Exception e)
                {
                    ReportError(e);
                }
                return tid;
            }
        }

        /// <summary>
        /// Frees only the native engine and does not call TerminatePdf first.
        /// </summary>
        internal override void ReleaseHandle()
        {
            try
            {
                CPDFEngine_Delete(handle);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDFEngine_GetInitCount")]
        private static extern int CPDFEngine_GetInitCount(IntPtr h);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDFEngine_GetThreadID")]
        private static extern int CPDFEngine_GetThreadID(IntPtr h);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDFEngine_Create")]
        private static extern IntPtr CPDFEngine_Create(
            uint maj_ver,
            int threadId);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDFEngine_AddResourcePath")]
        private static extern void CPDFEngine_AddResourcePath(
                               IntPtr h,
                               int index,
                               [MarshalAs(UnmanagedType.LPStr)]
                               string path);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDFEngine_Delete")]
        private static extern IntPtr CPDFEngine_Delete(IntPtr h);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDF_HandleCatch")]
        private static extern void CPDF_HandleCatch();

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDF_Lock")]
        private static extern void CPDF_Lock();

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDF_Unlock")]
        private static extern void CPDF_Unlock();

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDFEngine_InitializePDF")]
        private static extern void CPDFEngine_InitializePDF(IntPtr h);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDFEngine_TerminatePDF")]
        private static extern void CPDFEngine_TerminatePDF(IntPtr h);

        /// <summary>
        /// These static wrappers need no engine handle; nothing here pairs Lock with Unlock, so
        /// callers keep that order themselves.
        /// </summary>
        internal static void HandleCatch()
        {
            CPDF_HandleCatch();
        }

        internal static void Lock()
        {
            CPDF_Lock();
        }

        internal static void Unlock()
        {
            CPDF_Unlock();
        }

        /// <summary>
        /// The constructor already calls this, so a second call issues another native initialize on
        /// the same handle.
        /// </summary>
        public void InitializePdf()
        {
            try
            {
                CPDFEngine_InitializePDF(handle);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        public void TerminatePdf()
        {
            try
            {
                CPDFEngine_TerminatePDF(handle);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }
    }

    /// <summary>
    /// Wraps an existing native path-name pointer. ReleaseHandle deletes that pointer, which makes
    /// this wrapper its owner, so the pointer should not be freed elsewhere.
    /// </summary>
    class PathNameHandle : ImGearPDFObject
    {
        [DllImport("IGPDF19nu.dll", EntryPoint = "CASPathName_Delete")]
        private static extern void CASPathName_Delete(IntPtr h);

        public PathNameHandle(IntPtr h)
        {
            handle = h;
        }

        internal override void ReleaseHandle()
        {
            try
            {
                CASPathName_Delete(handle);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }
    }
}
