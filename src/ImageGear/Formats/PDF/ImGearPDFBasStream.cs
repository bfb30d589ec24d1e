/*
 * Wraps a native PDF stream object and gives access to its data bytes and its dictionary. Value
 * reads the data in two calls: the first asks for the length, and the second fills an array of
 * that size. Dict wraps the stream's dictionary pointer as an ImGearPDFBasDict.
 */
using System;
using System.Runtime.InteropServices;
using FilterDefinitions;

namespace ImageGear.Formats.PDF
{
	/// <summary>
	/// PDF Stream class. 
	/// </summary>
    public sealed class ImGearPDFBasStream : ImGearPDFBasObj
    {
        #region Wrappers
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosStream_GetVal")]
        private static extern int Stream_GetVal(IntPtr strm, [MarshalAs(UnmanagedType.LPArray, SizeConst = 0)]byte[] data, int max, ref int datalen);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosStream_GetDict")]
        private static extern IntPtr Stream_GetDict(IntPtr strm);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosStream_Create")]
        private static extern IntPtr Stream_Create( IntPtr doc, IntPtr dict );
        #endregion Wrappers

        #region Initialization
        internal ImGearPDFBasStream( IntPtr Ptr )
        {
            handle = Ptr;
        }
        #endregion Initialization

        #region Constructor
        /// <summary>
        /// Creates a PDF stream object.
        /// </summary>
        /// <param name="doc">Owner document of the newly created object.</param>
        /// <param name="stream">The stream data.</param>
        internal ImGearPDFBasStream(PdfDocumentHandle doc, ImGearPDFStream stream)
        {
            try
            {
                handle = Stream_Create(doc.handle, stream.handle);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Gets the array containing stream data.
        /// </summary>
        public byte[] Value
        {
            get
            {
                byte[] retVal = null;
                try
                {
                    int len = 0;
                    // The first call passes no buffer and a maximum of zero, so the native side
                    // only writes the data length into len; for example, a 120-byte stream leaves
                    // len at 120.
                    Stream_GetVal(handle, null, 0, ref len);

                    // The array is sized exactly to that length, and the second call copies up to
                    // retVal.Length bytes into it; a zero length yields an empty array.
                    retVal = new byte[len];
                    Stream_GetVal(handle, retVal, retVal.Length, ref len);
                }
                catch (Exception exp)
                {
                    ReportError(exp);
                }
                return retVal;
            }
        }

        /// <summary>
        /// Gets the PDF dictionary.
        /// </summary>
        public ImGearPDFBasDict Dict
        {
            get
            {
                ImGearPDFBasDict retVal = null;
                try
                {
                    IntPtr pDict = Stream_GetDict(handle);
                    // Wraps the pointer as a dictionary directly instead of going through
                    // WrapHandle, so no type tag is read.
                    retVal = new ImGearPDFBasDict(pDict);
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
