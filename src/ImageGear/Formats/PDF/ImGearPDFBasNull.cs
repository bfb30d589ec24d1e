/*
 * Wraps the native PDF null object, either around a pointer handed back by the native side or by
 * asking the native side to create one.
 */
using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
	/// <summary>
	/// Represented PDF Null object.
	/// </summary>
    public sealed class ImGearPDFBasNull : ImGearPDFBasObj
    {
        #region Wrappers
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosNull_Create")]
        private static extern IntPtr Null_Create();
        #endregion Wrappers

        #region Initialization

        internal ImGearPDFBasNull(IntPtr Ptr)
        {
            handle = Ptr;
        }
        /// <summary>
        /// Creates the only PDF null object.
        /// </summary>
        public ImGearPDFBasNull()
        {
            try
            {
                // Takes no document and no indirection flag, unlike the constructors of the other
                // typed object classes.
                handle = Null_Create();
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        }
        #endregion Initialization
    }
}
