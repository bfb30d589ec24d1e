using System.Runtime.InteropServices;
using App.Pdf.Metadata;

namespace ImageGear.Formats.PDF
{
    /// <summary>Device color values exchanged with the PDF engine.</summary>
    public static class ImGearPDFDeviceN
    {
        /// <summary>A color: its model and up to four 8-bit channel values.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public class HPPDFDeviceNBasicStruct
        {
            /// <summary>The color model.</summary>
            public ColorModel Space;

            /// <summary>The channel values.</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public int[] Value = new int[4];
        }
    }
}
