/*
 * Common base for managed wrappers of native PDF objects. It maps a native pointer to the matching
 * typed wrapper, reports the native basic type, and deletes the native object when the handle is
 * released. Dictionary lookups pass the pointers they get back through WrapHandle, so callers
 * receive the concrete subclass; each subclass only stores the pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
	/// <summary>
	/// Base PDF class from which all other PDF objects are derived.
	/// </summary>
    public abstract class ImGearPDFBasObj : ImGearPDFObject
    {
        #region Wrappers
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosObj_GetType")]
        private static extern ImGearPDFBasicType ObjType_Get(IntPtr pdfObj);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CCosObj_Delete")]
        private static extern IntPtr Obj_Delete( IntPtr pdfObj );
        #endregion Wrappers
           
        #region Methods
        /// <summary>
        /// Constructor for the class ImGearPDFBasObj.
        /// </summary>
        internal ImGearPDFBasObj()
        {
        }
        #endregion Methods


		#region Internal Methods
		/// <summary>
		/// Frees the native object through the native delete call; a failure there is routed
		/// through ReportError instead of leaving this method directly.
		/// </summary>
		internal override void ReleaseHandle() 
        {
            try
            {
                Obj_Delete( handle );
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        }

        /// <summary>
        /// Factory method that will attempt to create the correct object type for the returned pointer 
        /// </summary>
        /// <param name="obj">Native object pointer</param>
        /// <returns>derived clas of ImGearPDFBasObj</returns>
        internal static ImGearPDFBasObj WrapHandle( IntPtr obj )
        {
            // The native type tag picks the wrapper. For example, a dictionary value tagged
            // INTEGER comes back as ImGearPDFBasInt around the same pointer.
            switch (ObjType_Get(obj))
            {
                case ImGearPDFBasicType.NULL:
                    return new ImGearPDFBasNull( obj );
                case ImGearPDFBasicType.STRING:
                    return new ImGearPDFBasString( obj );
                case ImGearPDFBasicType.NAME:
                    return new ImGearPDFBasName( obj );
                case ImGearPDFBasicType.ARRAY:
                    return new ImGearPDFBasArray( obj );
                case ImGearPDFBasicType.DICTIONARY:
                    return new ImGearPDFBasDict( obj );
                case ImGearPDFBasicType.STREAM:
                    return new ImGearPDFBasStream(obj);
				case ImGearPDFBasicType.INTEGER:
                    return new ImGearPDFBasInt(obj);
                case ImGearPDFBasicType.FIXED:
                    return new ImGearPDFBasFixed(obj);
                case ImGearPDFBasicType.BOOLEAN:
                    return new ImGearPDFBasBool(obj);
            }
            // A type tag that matches none of the listed cases yields null, so callers must check
            // the result.
            return null;
        }
		#endregion Internal Methods

		#region Properties
		/// <summary>
		/// Gets PDF object basic type .
		/// </summary>
		public ImGearPDFBasicType Type 
        {
            get
            {
                // NULL is what the getter reports when the native query throws and ReportError
                // returns.
                ImGearPDFBasicType retVal = ImGearPDFBasicType.NULL;
                try
                {
                    retVal = ObjType_Get(handle);
                }
                catch (Exception exp)
                {
                    ReportError(exp);
                }
                return retVal;
            }
        }
		#endregion Properties

    } // class
}
