/*
 * Gets the native library's default graphic state and returns it as an ImGearPDEGraphicState. The
 * native call fills a managed state structure passed In/Out, which is then wrapped. The class
 * never holds a native handle, so releasing it does nothing.
 */
using System;
using System.Runtime.InteropServices;
using ImageGear.Formats.PDF;

namespace App.Pdf.Native
{
    internal class GraphicStateFactory : ImGearPDFObject
    {
        // Gets default graphic state.
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDEGeneral_GetDefaultGState")]
        private static extern void GetDefaultGState([In, Out] FilterDefinitions.GraphicStateData state);

        public GraphicStateFactory()
        {
        }

        /// <summary>
        /// Nothing to free, because no handle is ever assigned.
        /// </summary>
        internal override void ReleaseHandle()
        {
        }

        /// <summary>
        /// Any exception is silently discarded, without ReportError, and the method returns null.
        /// </summary>
        public static ImGearPDEGraphicState CreateDefaultState()
        {
            ImGearPDEGraphicState state = null;
            try
            {
                FilterDefinitions.GraphicStateData stateData = new FilterDefinitions.GraphicStateData();
                // The structure must be allocated first, because the native call fills its fields
                // in place.
                GraphicStateFactory.GetDefaultGState(stateData);
                state = new ImGearPDEGraphicState(stateData);
            }
            catch (System.Exception)
            {
            }
            return state;
        }
    }
}
