/*
 * Wraps a native PDF string object, creating it from a managed string and reading it back as one.
 * Text crosses the native boundary as LPStr, and lengths are counted in bytes of the system
 * default encoding.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using FilterDefinitions;

namespace ImageGear.Formats.PDF
{
	/// <summary>
	/// PDF string implementation.
	/// </summary>
    public sealed class ImGearPDFBasString : ImGearPDFBasObj
    {
        #region Wrappers
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosString_GetVal")]
        private static extern int String_GetVal(IntPtr Str, [MarshalAs(UnmanagedType.LPStr)] StringBuilder outStr, int max, ref int strlen);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosString_Create")]
        private static extern IntPtr String_Create(IntPtr doc, ushort flags, [MarshalAs(UnmanagedType.LPStr)] string Str, int strlen);
        #endregion Wrappers

        #region Initialization
        internal ImGearPDFBasString( IntPtr Ptr )
        {
            handle = Ptr;
        }
        #endregion Initialization

        #region Constructor
        /// <summary>
        /// Creates a PDF string.
        /// </summary>
        /// <param name="doc">Owner document of the newly created object.</param>
        /// <param name="isIndirect">Inderiction flag.</param>
        /// <param name="value">String value.</param>
        internal ImGearPDFBasString(PdfDocumentHandle doc, bool isIndirect, string value)
        {
            try
            {
                // The length passed is the byte count in Encoding.Default, not value.Length, so
                // multi-byte characters count in full; for example, two characters of two bytes
                // each pass 4.
                handle = String_Create(doc.handle, ImGearPDF.ToPdfFlag(isIndirect), value, Encoding.Default.GetByteCount(value));
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }

        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Gets C# string representation of a PDF string object.
        /// </summary>
        public string Value
        {
            get
            {
                StringBuilder retVal = null;
                try
                {
                    int len = 0;
                    // The first call sends no buffer and a maximum of zero, so the native side
                    // reports the required length through len.
                    String_GetVal(handle, null, 0, ref len);
                    // The builder's capacity is set to that length and then passed as the maximum
                    // for the second call, which fills the builder with the text.
                    retVal = new StringBuilder(len);
                    String_GetVal(handle, retVal, retVal.Capacity, ref len);
                }
                catch (Exception exp)
                {
                    ReportError(exp);
                }
                return retVal.ToString();
            }
        }
        #endregion Properties
    }
}
