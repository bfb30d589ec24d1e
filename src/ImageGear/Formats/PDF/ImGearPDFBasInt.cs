/*
 * Exposes a native PDF integer object as a read-only managed value. The wrapper only stores a
 * native pointer, and Value reads the integer through a native call each time it is asked for.
 */
using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
	/// <summary>
	/// PDF integer implementation.
	/// </summary>
    public sealed class ImGearPDFBasInt : ImGearPDFBasObj
    {
        #region Initialization
        /// <summary>
        /// Wraps an existing native pointer without checking it; WrapHandle in the base class uses
        /// this when the native type tag is INTEGER.
        /// </summary>
        internal ImGearPDFBasInt(IntPtr Ptr)
        {
            handle = Ptr;
        }
        #endregion Initialization

        #region Wrappers
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosInt_Create")]
        private static extern IntPtr Int_Create(IntPtr doc, ushort flags, int value);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosInt_GetVal")]
        private static extern int Int_Get(IntPtr Int);
        #endregion Wrappers
        #region Properties

        /// <summary>
        /// Gets the PDF integer value.
        /// </summary>
        public int Value
        {
            get
            {
                int retVal = 0;
                try
                {
                    retVal = Int_Get(handle);
                }
                catch (Exception exp)
                {
                    ReportError(exp);
                }
                return retVal;
            }
        }
        #endregion Properties
    }
}
