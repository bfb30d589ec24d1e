using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
    /// <summary>A rectangle in PDF user space, in fixed-point (16.16) coordinates.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public class ImGearPDFFixedRect
    {
        /// <summary>The left coordinate.</summary>
        public int Left;
        /// <summary>The top coordinate.</summary>
        public int Top;
        /// <summary>The right coordinate.</summary>
        public int Right;
        /// <summary>The bottom coordinate.</summary>
        public int Bottom;
    }

    /// <summary>A transformation matrix [A B C D H V] in fixed-point (16.16) values.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public class ImGearPDFFixedMatrix
    {
        /// <summary>The A element.</summary>
        public int A;
        /// <summary>The B element.</summary>
        public int B;
        /// <summary>The C element.</summary>
        public int C;
        /// <summary>The D element.</summary>
        public int D;
        /// <summary>The horizontal translation.</summary>
        public int H;
        /// <summary>The vertical translation.</summary>
        public int V;
    }

    /// <summary>A point in PDF user space, in fixed-point (16.16) coordinates.</summary>
    public class ImGearPDFFixedPoint
    {
        /// <summary>The horizontal coordinate.</summary>
        public int H;
        /// <summary>The vertical coordinate.</summary>
        public int V;
    }
}
