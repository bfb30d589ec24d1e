using System;
using System.Runtime.InteropServices;
using FilterDefinitions;

namespace ImageGear.Formats.PDF
{
	/// <summary>
	/// PDF Name class.
	/// </summary>
    public sealed class ImGearPDFBasName : ImGearPDFBasObj
    {
        #region Wrappers
        [DllImport("IGPDF19nu.dll", EntryPoint="CCosName_Create")]
        private static extern IntPtr Name_Create(IntPtr doc, ushort flags, IntPtr atom);
        [DllImport("IGPDF19nu.dll", EntryPoint="CCosName_GetVal")]
        private static extern IntPtr Name_Get(IntPtr name);
        #endregion Wrappers

        #region Initialization
        /// <summary>
        /// Wraps an existing native name handle. WrapHandle uses this for NAME objects.
        /// </summary>
        internal ImGearPDFBasName( IntPtr Ptr )
        {
            handle = Ptr;
        }
        #endregion Initialization

        #region Constructor
        /// <summary>
        /// Creates a PDF object of type name.
        /// </summary>
        /// <param name="doc">Owner document of the newly created object.</param>
        /// <param name="isIndirect">Indirection flag.</param>
        /// <param name="atom">Atom representation of a PDF name object.</param>
        internal ImGearPDFBasName(PdfDocumentHandle doc, bool isIndirect, ImGearPDFAtom atom)
        {
            try
            {
                // The atom's handle is passed instead of a string, so the atom must already exist.
                handle = Name_Create(doc.handle, ImGearPDF.ToPdfFlag(isIndirect), atom.handle);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }

        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Gets the ImGearPDFAtom of the object.
        /// </summary>
        public ImGearPDFAtom Value
        {
            get
            {
                ImGearPDFAtom retVal = null;
                try
                {
                    // Each read builds a fresh ImGearPDFAtom around the native atom handle, so two
                    // reads give distinct wrapper instances.
                    retVal = new ImGearPDFAtom(Name_Get(handle));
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
