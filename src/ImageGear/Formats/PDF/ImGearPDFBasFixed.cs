using System;
using System.Runtime.InteropServices;
using FilterDefinitions;

namespace ImageGear.Formats.PDF
{
	/// <summary>
	/// PDF fixed point numbers.
	/// </summary>
    public sealed class ImGearPDFBasFixed : ImGearPDFBasObj
    {
        #region Initialization
        /// <summary>
        /// Wraps an existing native fixed handle. WrapHandle uses this for FIXED objects.
        /// </summary>
        internal ImGearPDFBasFixed(IntPtr Ptr)
        {
            handle = Ptr;
        }
        #endregion Initialization

        #region Wrappers
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosFixed_Create")]
        private static extern IntPtr Fixed_Create(IntPtr Doc, ushort Flags, int Value);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosFixed_GetVal")]
        private static extern int Fixed_GetVal(IntPtr Fixed);
        #endregion Wrappers
        
        #region Constructor
        /// <summary>
        /// Creates a fixed point object.
        /// </summary>
        /// <param name="doc">Owner document of the newly created object.</param>
        /// <param name="isIndirect">Indirection flag.</param>
        /// <param name="value">Value of the newly created object.</param>
        internal ImGearPDFBasFixed(PdfDocumentHandle doc, bool isIndirect, int value)
        {
            try
            {
                // The int is stored as given, and this wrapper applies no scaling.
                handle = Fixed_Create(doc.handle, ImGearPDF.ToPdfFlag(isIndirect), value);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Gets the value of the PDF fixed point object.
        /// </summary>
        public int Value
        {
            get
            {
                // Zero is returned if the read fails and ReportError returns, which cannot be told
                // apart from a stored zero.
                int retVal = 0;
                try
                {
                    retVal = Fixed_GetVal(handle);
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
