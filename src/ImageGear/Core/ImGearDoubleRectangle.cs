using System.Runtime.InteropServices;

namespace ImageGear.Core
{
    /// <summary>A rectangle with double coordinates (passed to the PDF engine as is).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ImGearDoubleRectangle
    {
        /// <summary>The left coordinate.</summary>
        public double Left;

        /// <summary>The top coordinate.</summary>
        public double Top;

        /// <summary>The right coordinate.</summary>
        public double Right;

        /// <summary>The bottom coordinate.</summary>
        public double Bottom;
    }
}
