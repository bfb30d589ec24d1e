using System;
using System.Runtime.InteropServices;

using ImageGear.Core;
using PdfConversion;

namespace ImageGear.Formats.PDF
{
    /// <overloads>
    ///<summary>The ImGearPDFAtom class represents an atom PDF object.  This class cannot be inherited.</summary>
    ///</overloads>
    /// 
    /// <summary>Represents an atom in a PDF file.</summary>
    public class ImGearPDFAtom : ImGearPDFObject
    {
        #region Private Static ExternDLL Methods - AtomWrappers
        // AtomWrappers

        [DllImport("IGPDF19nu.dll", EntryPoint = "AtomGetString")]
        [return: MarshalAs(UnmanagedType.LPStr)]
        private static extern string AtomGetString(System.IntPtr pString);

        [DllImport("IGPDF19nu.dll", EntryPoint = "AtomFromString")]
        private static extern System.IntPtr AtomFromString([MarshalAs(UnmanagedType.LPStr)] string pString);

        #endregion
        #region Private Instance Constructors
        internal ImGearPDFAtom(IntPtr value)
        {
            handle = value;
        }
        #endregion

        #region Public Instance Constructors
        /// <summary>Constructor to create an Atom object.</summary>
        /// <remarks>An empty atom is created.</remarks>
        /// <seealso cref="ImGearPDFAtom(string value)">ImGearPDFAtom (string value)</seealso>
        public ImGearPDFAtom()
        {
            // -1 marks an empty atom without calling into the native library.
            this.handle = new IntPtr(-1);
        }

        /// <summary>Constructor to create an Atom with a specified string.</summary>
        /// <remarks>An atom is created from specified string.</remarks>
        /// <seealso cref="ImGearPDFAtom()">ImGearPDFAtom ()</seealso>
        public ImGearPDFAtom(string value)
        {
            // The handle comes from the native string-to-atom lookup.
            this.handle = ImGearPDFAtom.AtomFromString(value);
        }
        #endregion

        #region Public Instance Methods
        #region Properties

        /// <summary>Gets or sets the string content of an atom.</summary>
        public string String
        {
            get
            {
                // This initial value is returned when the native call throws.
                string stringReturn = PathStrings.GetText(1958999594);
                try
                {
                    stringReturn = AtomGetString(handle);				
                }
                catch(Exception exc) {this.ReportError(exc);}
                return stringReturn;
            }
            set
            {
                try
                {
                    // The setter swaps in a different atom handle. It does not change the atom the
                    // old handle referred to.
                    handle = AtomFromString(value);
                }
                catch(Exception exc) {this.ReportError(exc);}
            }
        }
        #endregion

        /// <summary>
        /// Does nothing, so atom handles are never freed through this wrapper.
        /// </summary>
        internal override void ReleaseHandle()
        {
        }
        #endregion
    }
}
