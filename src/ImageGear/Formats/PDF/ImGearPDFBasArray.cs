using System;
using System.Runtime.InteropServices;

using FilterDefinitions;

namespace ImageGear.Formats.PDF
{
    /// <overloads>
    ///<summary>The ImGearPDFBasArray class represents a PDF array cos object.  This class cannot be inherited.</summary>
    ///</overloads>
    /// 
    /// <summary>Inherits from the <see cref="ImGearPDFBasObj"/> class and represents an array of objects.</summary>
    /// <remarks>A PDF array is an object which stores heterogenous objects (different object types) in an array.
    /// These array objects can be used in conjunction with other properties in the PDF specification for things
    /// such as font masks, masking colors, etc.</remarks>
    public sealed class ImGearPDFBasArray : ImGearPDFBasObj
    {
        #region Private Static ExternDLL Methods - CCosArrayWrappers
        #region extern cosArray
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosArray_GetLength")]
        private static extern int CCosArray_GetLength(System.IntPtr pCosArray);

        /// <summary>
        /// indirect is 0 or 1 from ToPdfFlag. size is the array's initial size.
        /// </summary>
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosArray_Create")]
        private static extern System.IntPtr CCosArray_Create(System.IntPtr pDoc, ushort indirect, uint size);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosArray_Put")]
        private static extern void CCosArray_Put(System.IntPtr pCosArray, int pos, System.IntPtr pCos);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosArray_PutInt")]
        private static extern void CCosArray_PutInt(System.IntPtr pCosArray, int pos, ushort indirect, int value);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosArray_PutFixed")]
        private static extern void CCosArray_PutFixed(System.IntPtr pCosArray, int pos, ushort indirect, int value);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosArray_PutBool")]
        private static extern void CCosArray_PutBool(System.IntPtr pCosArray, int pos, ushort indirect, ushort value);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosArray_PutName")]
        private static extern void CCosArray_PutName(System.IntPtr pCosArray, int pos, ushort indirect, System.IntPtr pName);

        /// <summary>
        /// Get takes an unsigned position, while Put, the typed Put methods and RemoveNth take a
        /// signed int.
        /// </summary>
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosArray_Get")]
        private static extern System.IntPtr CCosArray_Get(System.IntPtr pCosArray, uint pos);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosArray_Remove")]
        private static extern void CCosArray_Remove(System.IntPtr pCosArray, System.IntPtr pCos);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosArray_RemoveNth")]
        private static extern void CCosArray_RemoveNth(System.IntPtr pCosArray, int pos);
        #endregion
        #endregion
        #region Private Instance Constructors
        /// <summary>
        /// Wraps a handle that already exists, without creating a native array.
        /// </summary>
        internal ImGearPDFBasArray(IntPtr value)
        {
            handle = value;
        }
        #endregion

        #region Public Instance Constructors
        internal ImGearPDFBasArray(PdfDocumentHandle theDocument, bool isIndirect, uint size)
        {
            try
            {
                // On failure the handle keeps its default value, and the error goes to
                // ReportError.
                this.handle = ImGearPDFBasArray.CCosArray_Create(theDocument.handle, ImageGear.Formats.PDF.ImGearPDF.ToPdfFlag(isIndirect), size);
            }
            catch (Exception exc) { this.ReportError(exc); }
        }
        #endregion

        #region Public Instance Methods
        #region Properties

        /// <summary>Gets the size of the ImGearPDFBasArray.</summary>
        /// <remarks>The length is read-only.</remarks>
        public int Length
        {
            get
            {
                int sizeReturn = 0;
                try
                {
                    // Returns 0 when the native call throws, so 0 does not by itself mean the
                    // array is empty.
                    sizeReturn = CCosArray_GetLength(handle);
                }
                catch (Exception exc) { this.ReportError(exc); }
                return sizeReturn;
            }
        }
        #endregion

        /// <summary>Puts an ImGearPDFBasObj at a specific location in the ImGearPDFBasArray.</summary>
        /// <param name="index"> is the location where the array element is being inserted.</param>
        /// <param name="value"> is the ImGearPDFBasObj being inserted into the array.</param>
        /// <seealso cref="PutInt(int index, bool isIndirect, int value)">PutInt (int index, bool isIndirect, int value)</seealso>
        /// <seealso cref="PutFixed(int index, bool isIndirect, int value)">PutFixed (int index, bool isIndirect, int value)</seealso>
        /// <seealso cref="PutBool(int index, bool isIndirect, bool value)">PutBool (int index, bool isIndirect, bool value)</seealso>
        /// <seealso cref="PutName(int index, bool isIndirect, ImGearPDFAtom name)">PutName (int index, bool isIndirect, ImGearPDFAtom name)</seealso>
        /// <seealso cref="Get(uint index)">Get (uint index)</seealso>
        public void Put(int index, ImGearPDFBasObj value)
        {
            try
            {
                // A null value throws on value.handle inside the try block, so it is reported
                // rather than propagated.
                ImGearPDFBasArray.CCosArray_Put(handle, index, value.handle);
            }
            catch (Exception exc) { this.ReportError(exc); }
        }

        /// <summary>Puts an integer at a specific location in the ImGearPDFBasArray.</summary>
        /// <param name="index"> is the location where the array element is being inserted.</param>
        /// <param name="isIndirect"> value indicating whether the value being inserted is inserted
        /// as an indirect value.  If a true value is used, the value is inserted as an indirect;
        /// otherwise, the value is inserted as a direct value.</param>
        /// <param name="value"> is the integer value being inserted into the array.</param>
        /// <seealso cref="Put(int index, ImGearPDFBasObj value)">Put (int index, ImGearPDFBasObj value)</seealso>
        /// <seealso cref="PutFixed(int index, bool isIndirect, int value)">PutFixed (int index, bool isIndirect, int value)</seealso>
        /// <seealso cref="PutBool(int index, bool isIndirect, bool value)">PutBool (int index, bool isIndirect, bool value)</seealso>
        /// <seealso cref="PutName(int index, bool isIndirect, ImGearPDFAtom name)">PutName (int index, bool isIndirect, ImGearPDFAtom name)</seealso>
        /// <seealso cref="Get(uint index)">Get (uint index)</seealso>
        public void PutInt(int index, bool isIndirect, int value)
        {
            try
            {
                ImGearPDFBasArray.CCosArray_PutInt(handle, index, ImageGear.Formats.PDF.ImGearPDF.ToPdfFlag(isIndirect), value);
            }
            catch (Exception exc) { this.ReportError(exc); }
        }

        /// <summary>Puts a fixed value at a specific location in the ImGearPDFBasArray.</summary>
        /// <param name="index"> is the location where the array element is being inserted.</param>
        /// <param name="isIndirect"> value indicating whether the value being inserted is inserted
        /// as an indirect value.  If a true value is used, the value is inserted as an indirect;
        /// otherwise, the value is inserted as a direct value.</param>
        /// <param name="value"> is the fixed value being inserted into the array.</param>
        /// <seealso cref="Put(int index, ImGearPDFBasObj value)">Put (int index, ImGearPDFBasObj value)</seealso>
        /// <seealso cref="PutInt(int index, bool isIndirect, int value)">PutInt (int index, bool isIndirect, int value)</seealso>
        /// <seealso cref="PutBool(int index, bool isIndirect, bool value)">PutBool (int index, bool isIndirect, bool value)</seealso>
        /// <seealso cref="PutName(int index, bool isIndirect, ImGearPDFAtom name)">PutName (int index, bool isIndirect, ImGearPDFAtom name)</seealso>
        /// <seealso cref="Get(uint index)">Get (uint index)</seealso>
        public void PutFixed(int index, bool isIndirect, int value)
        {
            try
            {
                // value must already be in 16.16 fixed form. Example: 2.5 goes through
                // ImGearPDF.DoubleToFixed as 163840.
                ImGearPDFBasArray.CCosArray_PutFixed(handle, index, ImageGear.Formats.PDF.ImGearPDF.ToPdfFlag(isIndirect), value);
            }
            catch (Exception exc) { this.ReportError(exc); }
        }

        /// <summary>Puts a boolean value at a specific location in the ImGearPDFBasArray.</summary>
        /// <param name="index"> is the location where the array element is being inserted.</param>
        /// <param name="isIndirect"> value indicating whether the value being inserted is inserted
        /// as an indirect value.  If a true value is used, the value is inserted as an indirect;
        /// otherwise, the value is inserted as a direct value.</param>
        /// <param name="value"> is the boolean value being inserted into the array.</param>
        /// <seealso cref="Put(int index, ImGearPDFBasObj value)">Put (int index, ImGearPDFBasObj value)</seealso>
        /// <seealso cref="PutInt(int index, bool isIndirect, int value)">PutInt (int index, bool isIndirect, int value)</seealso>
        /// <seealso cref="PutFixed(int index, bool isIndirect, int value)">PutFixed (int index, bool isIndirect, int value)</seealso>
        /// <seealso cref="PutName(int index, bool isIndirect, ImGearPDFAtom name)">PutName (int index, bool isIndirect, ImGearPDFAtom name)</seealso>
        /// <seealso cref="Get(uint index)">Get (uint index)</seealso>
        public void PutBool(int index, bool isIndirect, bool value)
        {
            try
            {
                // Both the indirect flag and the stored value are sent to native code as 0 or 1.
                ImGearPDFBasArray.CCosArray_PutBool(handle, index, ImageGear.Formats.PDF.ImGearPDF.ToPdfFlag(isIndirect),
                    ImageGear.Formats.PDF.ImGearPDF.ToPdfFlag(value));
            }
            catch (Exception exc) { this.ReportError(exc); }
        }

        /// <summary>Puts a name at a specific location in the ImGearPDFBasArray.</summary>
        /// <param name="index"> is the location where the array element is being inserted.</param>
        /// <param name="isIndirect"> value indicating whether the value being inserted is inserted
        /// as an indirect value.  If a true value is used, the value is inserted as an indirect;
        /// otherwise, the value is inserted as a direct value.</param>
        /// <param name="name"> is the name being inserted into the array.</param>
        /// <seealso cref="Put(int index, ImGearPDFBasObj value)">Put (int index, ImGearPDFBasObj value)</seealso>
        /// <seealso cref="PutInt(int index, bool isIndirect, int value)">PutInt (int index, bool isIndirect, int value)</seealso>
        /// <seealso cref="PutFixed(int index, bool isIndirect, int value)">PutFixed (int index, bool isIndirect, int value)</seealso>
        /// <seealso cref="PutBool(int index, bool isIndirect, bool value)">PutBool (int index, bool isIndirect, bool value)</seealso>
        /// <seealso cref="Get(uint index)">Get (uint index)</seealso>
        public void PutName(int index, bool isIndirect, ImGearPDFAtom name)
        {
            try
            {
                // name.handle is passed through unchanged. An atom built with the parameterless
                // constructor therefore passes -1.
                ImGearPDFBasArray.CCosArray_PutName(handle, index, ImageGear.Formats.PDF.ImGearPDF.ToPdfFlag(isIndirect), name.handle);
            }
            catch (Exception exc) { this.ReportError(exc); }
        }

        /// <summary> Gets a ImGearPDFBasObj from a specified location.</summary>
        /// <param name="index"> location of the ImGearPDFBasObj to retrieve.</param>
        /// <returns>Returns the ImGearPDFBasObj stored at the ImGearPDFBasArray's specified location.</returns>
        /// <seealso cref="Put(int index, ImGearPDFBasObj value)">Put (int index, ImGearPDFBasObj value)</seealso>
        /// <seealso cref="PutInt(int index, bool isIndirect, int value)">PutInt (int index, bool isIndirect, int value)</seealso>
        /// <seealso cref="PutFixed(int index, bool isIndirect, int value)">PutFixed (int index, bool isIndirect, int value)</seealso>
        /// <seealso cref="PutBool(int index, bool isIndirect, bool value)">PutBool (int index, bool isIndirect, bool value)</seealso>
        /// <seealso cref="PutName(int index, bool isIndirect, ImGearPDFAtom name)">PutName (int index, bool isIndirect, ImGearPDFAtom name)</seealso>
        public ImGearPDFBasObj Get(uint index)
        {
            ImGearPDFBasObj theObject = null;
            try
            {
                // WrapHandle chooses the wrapper for the returned handle. The result stays null if
                // the native call throws.
                theObject = ImGearPDFBasObj.WrapHandle(ImGearPDFBasArray.CCosArray_Get(handle, index));
            }
            catch (Exception exc) { this.ReportError(exc); }

            return theObject;
        }

        /// <summary>Removes a ImGearPDFBasObj from a ImGearPDFBasArray.</summary>
        /// <param name="value"> the ImGearPDFBasObj to remove.</param>
        /// <remarks>The comparison is based on the objects contained in the array.</remarks>
        public void Remove(ImGearPDFBasObj value)
        {
            try
            {
                // Matches by object, whereas RemoveAt matches by position.
                ImGearPDFBasArray.CCosArray_Remove(handle, value.handle);
            }
            catch (Exception exc) { this.ReportError(exc); }
        }

        /// <summary>Removes an ImGearPDFBasObj from a ImGearPDFBasArray at a specified location.</summary>
        /// <param name="index"> the location where the array element is being removed.</param>
        /// <remarks>The comparison is based on the location in the array.</remarks>
        public void RemoveAt(int index)
        {
            try
            {
                ImGearPDFBasArray.CCosArray_RemoveNth(handle, index);
            }
            catch (Exception exc) { this.ReportError(exc); }
        }
        #endregion
    }
}
