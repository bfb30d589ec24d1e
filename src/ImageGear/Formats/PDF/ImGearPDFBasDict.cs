using System;
using System.Runtime.InteropServices;
using FilterDefinitions;

namespace ImageGear.Formats.PDF
{
	/// <summary>
	/// PDF Dictionary class.
	/// </summary>
    public sealed class ImGearPDFBasDict : ImGearPDFBasObj
    {
        #region Wrappers
        /// <summary>
        /// Each import binds one CCosDict entry point. The IntPtr arguments are raw native handles
        /// taken from the wrappers' handle fields, so every wrapper passed in must already hold a
        /// live handle.
        /// </summary>
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosDict_Create")]
        private static extern IntPtr Dict_Create(IntPtr doc, ushort flags, uint size);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosDict_Put")]
        private static extern void Dict_Put(IntPtr dict, IntPtr key, IntPtr obj);
        /// <summary>
        /// The ushort flags argument carries the indirection flag produced by ImGearPDF.ToPdfFlag.
        /// </summary>
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosDict_PutInt")]
        private static extern void Dict_PutInt(IntPtr dict, IntPtr key, ushort flags, int value);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosDict_PutFixed")]
        private static extern void Dict_PutFixed(IntPtr dict, IntPtr key, ushort flags, int value);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosDict_PutBool")]
        private static extern void Dict_PutBool(IntPtr dict, IntPtr key, ushort flags, ushort value);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosDict_PutName")]
        private static extern void Dict_PutName(IntPtr dict, IntPtr key, ushort flags, IntPtr name);
        /// <summary>
        /// With no MarshalAs attribute, the bool result is read as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosDict_Known")]
        private static extern bool Dict_Known(IntPtr dict, IntPtr key);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosDict_Get")]
        private static extern IntPtr Dict_Get(IntPtr dict, IntPtr key);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosDict_Remove")]
        private static extern void Dict_Remove(IntPtr dict, IntPtr key);
        #endregion Wrappers

        #region Initialization
        /// <summary>
        /// Wraps an existing native dictionary handle, so nothing is created or copied. WrapHandle
        /// and ImGearPDFBasStream.Dict build dictionaries this way.
        /// </summary>
        internal ImGearPDFBasDict(IntPtr Ptr)
        {
            handle = Ptr;
        }
        #endregion Initialization

        #region Constructor
        /// <summary>
        /// Creates a new empty PDF Dictionary
        /// </summary>
        /// <param name="Doc">The target document.</param>
        /// <param name="IsIndirect">Indicates whether the dictionary is indirect.</param>
        /// <param name="Size">Initial value for the size of the dictionary.</param>
        internal ImGearPDFBasDict(PdfDocumentHandle Doc, bool IsIndirect, uint Size)
        {
            try
            {
                // The indirection flag and the size go straight to the native call. If the call
                // throws and ReportError returns, handle keeps its default value.
                handle = Dict_Create(Doc.handle, ImGearPDF.ToPdfFlag(IsIndirect), Size);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// Adds a key/value pair to a PDF Dictionary.
        /// </summary>
        /// <param name="key">Name of the key.</param>
        /// <param name="value">The value of the key.</param>
        /// <remarks>
        /// If the dictionary already has an item with the specified key the 
        /// key is overwritten. Neither the key nor the value is copied; 
        /// both key and value are reference-counted. Its' the caller's responsibility
        /// to make sure that the name object used as the key does not leak. 
        /// </remarks>
        public void Put(ImGearPDFAtom key, ImGearPDFBasObj value)
        {
            try
            {
                // Only the two handles cross to the native side. See the remarks for how the key
                // and value are shared afterwards.
                Dict_Put(handle, key.handle, value.handle);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        }
        /// <summary>
        /// Puts a PDF integer value into the PDF Dictionary.
        /// </summary>
        /// <param name="key">The key of the PDF integer object to be put into the dictionary.</param>
        /// <param name="isIndirect">Indicates whether the PDF integer object is indirect.</param>
        /// <param name="value">The PDF integer value to be put into the dictionary.</param>
        /// <remarks>
        /// If the dictionary already has an item with the specified key the 
        /// key is overwritten. Neither the key nor the value is copied; 
        /// both key and value are reference-counted. Its' the caller's responsibility
        /// to make sure that the name object used as the key does not leak. 
        /// </remarks>
        public void PutInt(ImGearPDFAtom key, bool isIndirect, int value)
        {
            try
            {
                Dict_PutInt(handle, key.handle, ImGearPDF.ToPdfFlag(isIndirect), value);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }

        }

        /// <summary>
        /// Puts a PDF fixed value into the PDF Dictionary.
        /// </summary>
        /// <param name="key">The key of the PDF fixed object to be put into the dictionary.</param>
        /// <param name="isIndirect">Indicates whether the PDF fixed object is indirect.</param>
        /// <param name="value">The PDF fixed value to be put into the dictionary.</param>
        /// <remarks>
        /// If the dictionary already has an item with the specified key the 
        /// key is overwritten. Neither the key nor the value is copied; 
        /// both key and value are reference-counted. Its' the caller's responsibility
        /// to make sure that the name object used as the key does not leak. 
        /// </remarks>
        public void PutFixed(ImGearPDFAtom key, bool isIndirect, int value)
        {
            try
            {
                // The int is handed over unchanged as the fixed value. No scaling or conversion
                // happens on this side.
                Dict_PutFixed(handle, key.handle, ImGearPDF.ToPdfFlag(isIndirect), value);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        }

        /// <summary>
        /// Puts a PDF boolean value into the PDF Dictionary.
        /// </summary>
        /// <param name="key">The key of the PDF boolean object to be put into the dictionary.</param>
        /// <param name="isIndirect">Indicates whether the PDF boolean object is indirect.</param>
        /// <param name="value">The PDF boolean value to be put into the dictionary.</param>
        /// <remarks>
        /// If the dictionary already has an item with the specified key the 
        /// key is overwritten. Neither the key nor the value is copied; 
        /// both key and value are reference-counted. Its' the caller's responsibility
        /// to make sure that the name object used as the key does not leak. 
        /// </remarks>
        public void PutBool(ImGearPDFAtom key, bool isIndirect, bool value)
        {
            try
            {
                // The value goes through the same ToPdfFlag conversion as the indirection flag, so
                // both reach the native side as ushort.
                Dict_PutBool(handle, key.handle, ImGearPDF.ToPdfFlag(isIndirect), ImGearPDF.ToPdfFlag(value));
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        }

        /// <summary>
        /// Puts a PDF name into the PDF Dictionary.
        /// </summary>
        /// <param name="key">The key of the PDF name object to be put into the dictionary.</param>
        /// <param name="isIndirect">Indicates whether the PDF name object is indirect.</param>
        /// <param name="name">The PDF name value to be put into the dictionary.</param>
        /// <remarks>
        /// If the dictionary already has an item with the specified key the 
        /// key is overwritten. Neither the key nor the value is copied; 
        /// both key and value are reference-counted. Its' the caller's responsibility
        /// to make sure that the name object used as the key does not leak. 
        /// </remarks>
        public void PutName(ImGearPDFAtom key, bool isIndirect, ImGearPDFAtom name)
        {
            try
            {
                // Unlike Put, the value here is an atom handle rather than a PDF object handle.
                Dict_PutName(handle, key.handle, ImGearPDF.ToPdfFlag(isIndirect), name.handle);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        }

        /// <summary>
        /// Tests whether the specified keyword is used inside PDF Dictionary.
        /// </summary>
        /// <param name="key">Name of the key.</param>
        /// <returns> True if the key is in use. Else False.</returns>
        public bool Known(ImGearPDFAtom key)
        {
            // Starts false, so a failed native call reads as "key not present" when ReportError
            // returns.
            bool retVal = false;
            try
            {
                retVal = Dict_Known(handle, key.handle);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
            return retVal;
        }

        /// <summary>
        /// Gets a PDF value for a specified name.
        /// </summary>
        /// <param name="key">Name of the key.</param>
        /// <returns>Value of the key as an ImGearPDFBasObj object.</returns>
        public ImGearPDFBasObj Get(ImGearPDFAtom key )
        {
            ImGearPDFBasObj retVal = null;
            try
            {
                // WrapHandle picks the wrapper class from the native object type and yields null
                // for types it does not map, so callers must check the result for null.
                retVal = ImGearPDFBasObj.WrapHandle(Dict_Get(handle, key.handle));
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
            return retVal;
        }

        /// <summary>
        /// Removes a name/value pair from the PDF Dictionary.
        /// </summary>
        /// <param name="key">Name of the key.</param>
        public void Remove(ImGearPDFAtom key)
        {
            try
            {
                Dict_Remove(handle, key.handle);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        }
        #endregion Methods
    }
}
