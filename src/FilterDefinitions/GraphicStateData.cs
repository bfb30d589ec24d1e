/*
 * Declares the data shapes that move across the boundary with the native PDF engine. It holds a
 * sequentially laid out graphics-state class whose fixed-size arrays are marshalled inline, a
 * rectangle with four pointer-sized edges, and page rotations in degrees.
 */
using System;
using System.Runtime.InteropServices;

namespace FilterDefinitions
{
    /// <summary>A graphics state as the PDF engine fills it (PDEGraphicState layout).</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class GraphicStateData
    {
        public IntPtr FillColorSpace;
        /// <summary>
        /// Marshalled inline as exactly eight ints, and the initializer gives the array that same
        /// length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public int[] FillColor = new int[8];
        public IntPtr StrokeColorSpace;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public int[] StrokeColor = new int[8];
        public int DashPhase;
        public int DashCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
        public int[] Dashes = new int[11];
        public int LineWidth;
        public int MiterLimit;
        public int Flatness;
        public int LineCap;
        public int LineJoin;
        public IntPtr RenderIntent;
        public IntPtr ExtGState;
        public uint WasSetFlags;
    }

    /// <summary>A rectangle in device pixels, passed to the PDF engine.</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ImGearRect
    {
        /// <summary>
        /// Each edge is an IntPtr, so it is 4 or 8 bytes wide depending on the process bitness.
        /// </summary>
        public IntPtr Left;
        public IntPtr Top;
        public IntPtr Right;
        public IntPtr Bottom;
    }

    /// <summary>Page rotations, in degrees.</summary>
    internal enum Rotation
    {
        Degrees0 = 0,
        Degrees90 = 90,
        Degrees180 = 180,
        Degrees270 = 270
    }
}
