using System;
using System.Runtime.InteropServices;
using System.Text;

using ImageGear.Core;
using PdfConversion;

namespace ImageGear.Formats.PDF
{
    /// <overloads>
    ///<summary>The ImGearPDFAction class represents a PDF action.  This class cannot be inherited.</summary>
    ///</overloads>
    /// 
    /// <summary>Represents a PDF action.</summary>
    /// <remarks>PDF supports the definitions of many different actions.  For more
    /// information see the PDF specification or the Readme file in your samples folder.</remarks>
    public sealed class ImGearPDFAction : ImGearPDFObject
    {
        #region Private Static Methods - CPDAction Wrappers
        #region extern CPDAction

        /// <summary>
        /// All entry points come from the same native library. String arguments are marshalled as
        /// ANSI (LPStr).
        /// </summary>
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDAction_GetType")]
        private static extern System.IntPtr CPDAction_GetType(System.IntPtr pAction);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDAction_Create")]
        private static extern System.IntPtr CPDAction_Create(System.IntPtr pFormat, System.IntPtr pDict);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDAction_CreateFromDestination")]
        private static extern System.IntPtr CPDAction_CreateFromDestination(System.IntPtr pFormat, System.IntPtr pDest, System.IntPtr pPage);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDAction_CreateFromFileName")]
        private static extern System.IntPtr CPDAction_CreateFromFileName(System.IntPtr pFormat, System.IntPtr pDoc, [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDAction_Delete")]
        private static extern void CPDAction_Delete(System.IntPtr pAction);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDAction_GetDict")]
        private static extern System.IntPtr CPDAction_GetDict(System.IntPtr pAction);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDAction_GetDest")]
        private static extern System.IntPtr CPDAction_GetDest(System.IntPtr pAction);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDAction_GetFileSpec")]
        private static extern int CPDAction_GetFileSpec(System.IntPtr pAction, [MarshalAs(UnmanagedType.LPStr)] StringBuilder fileName, int bufSize);

        #endregion
        #endregion
        #region Private Instance Constructors
        /// <summary>
        /// Wraps an existing native action handle. ReleaseHandle deletes it through
        /// CPDAction_Delete.
        /// </summary>
        internal ImGearPDFAction(System.IntPtr value)
        {
            handle = value;
        }
        #endregion

        // methods

        #region Public Instance Methods
        #region Properties
        /// <summary>Gets the type of an action.</summary>
        /// <returns>Returns an <see cref="ImGearPDFAtom"/> Value describing the type of action.</returns>
        /// <seealso cref="GetDictionary()">GetDictionary ()</seealso>
        /// <seealso cref="GetDestination()">GetDestination ()</seealso>
        /// <seealso cref="GetFileName()">GetFileName ()</seealso>
        public ImGearPDFAtom Type
        {
            get
            {
                ImGearPDFAtom atom = null;

                try
                {
                    // A zero result or an exception yields null. Exceptions go to ReportError and
                    // are not rethrown here.
                    IntPtr result = CPDAction_GetType(this.handle);
                    if (result != IntPtr.Zero)
                    {
                        atom = new ImGearPDFAtom(result);
                    }
                }
                catch (Exception exc) { ReportError(exc); }

                return atom;
            }
        }
        #endregion

        internal override void ReleaseHandle()
        {
            // Frees the native action, so the handle must not be used after this.
            CPDAction_Delete(this.handle);
        }

        #region Other not documented public instance methods
        /// <summary>Gets the action's dictionary</summary>
        /// <returns>Returns a <see cref="ImGearPDFBasDict"/> representing the action's dictionary.  This
        /// falue will be a null value if the action doesn't have one defined.  The
        /// action's dictionary can be used to have access to define cos objects defined
        /// in a PDF file representing the action.</returns>
        public ImGearPDFBasDict GetDictionary()
        {
            ImGearPDFBasDict dict = null;
            try
            {
                IntPtr result = CPDAction_GetDict(this.handle);
                if (result != IntPtr.Zero)
                {
                    dict = new ImGearPDFBasDict(result);
                }
            }
            catch (Exception exc) { ReportError(exc); }

            return dict;
        }
        #endregion

        #region Helper Methods
        /// <summary>Gets the action's destination.</summary>
        /// <returns>Returns a <see cref="ImGearPDFDestination"/>, or a null value if the action doesn't have one defined.</returns>
        public ImGearPDFDestination GetDestination()
        {
            ImGearPDFDestination dest = null;
            try
            {
                IntPtr result = CPDAction_GetDest(this.handle);
                if (result != IntPtr.Zero)
                {
                    dest = new ImGearPDFDestination(result);
                }
            }
            catch (Exception exc) { ReportError(exc); }

            return dest;
        }

        /// <summary>Gets the file name of the action's file specification.</summary>
        /// <returns>Returns the file name.</returns>
        public string GetFileName()
        {
            StringBuilder name = null;
            try
            {
                // Two-call pattern: a null buffer with size 0 asks only for the required length.
                int size = CPDAction_GetFileSpec(this.handle, null, 0);

                // One extra character is reserved for the terminator. Example: a size of 12 gives
                // a capacity of 13, and that same 13 is passed as bufSize.
                name = new StringBuilder(StringTableThree.GetString(1958999593), size + 1);

                CPDAction_GetFileSpec(this.handle, name, size + 1);
            }
            catch (Exception exc) { ReportError(exc); }

            return name.ToString();
        }
        #endregion

        #endregion
    }
}
