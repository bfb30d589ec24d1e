using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
    /// <overloads>
    ///<summary>The ImGearPDFBasBool class represents a PDF boolean cos object.  This class cannot be inherited.</summary>
    ///</overloads>
    /// 
    /// <summary>Inherits from the <see cref="ImGearPDFBasObj"/> class and represents an  cosBool structure.</summary>
    public sealed class ImGearPDFBasBool : ImGearPDFBasObj
    {
        #region Private Static ExternDLL Methods - CCosBoolWrappers
        #region extern cosBool
        /// <summary>
        /// A bool return uses the default four-byte Win32 BOOL marshalling.
        /// </summary>
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosBool_GetVal")]
        private static extern bool CCosBool_GetVal(System.IntPtr pCosBool);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosBool_Create")]
        private static extern System.IntPtr CCosBool_Create(System.IntPtr pDoc, ushort indirect, ushort val);
        #endregion
        #endregion
        #region Private Instance Constructors
        internal ImGearPDFBasBool(IntPtr value)
        {
            handle = value;
        }
        #endregion

        #region Public Instance Methods
        #region Properties

        /// <summary>Gets the boolean value of a ImGearPDFBasBool.</summary>
        public bool Value
        {
            get
            {
                // A failed call returns false, which cannot be told apart from a stored false
                // value.
                bool valueReturn = false;
                try
                {
                    valueReturn = CCosBool_GetVal(handle);
                }
                catch (Exception exc) { this.ReportError(exc); }
                return valueReturn;
            }
        }
        #endregion
        #endregion
    }
}
