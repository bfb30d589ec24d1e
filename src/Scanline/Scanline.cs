using ImageGear.Core;

namespace Scanline
{
    /// <summary>A bitmap whose rows are kept as arrays of 32-bit gray values.</summary>
    internal class DibImage : ImGearDIB
    {
        public DibImage(int width, int height)
            : base(width, height, 32, new ImGearColorSpace(ImGearColorSpaceIDs.MONOCHROME))
        {
            Rasters = new int[height][];
        }

        public int[][] Rasters { get; }
    }

    /// <summary>Conversions between rows of gray values of different depths.</summary>
    internal static class ScanlineConverter
    {
        /// <summary>Allocates a row of 16-bit gray values.</summary>
        public static int[] ConvertGray32To16(int width)
        {
            return new int[width];
        }

        /// <summary>Converts a row of 32-bit little-endian gray values to 16-bit ones (the high halves).</summary>
        public static void ConvertGray32To16(byte[] rowIn, int offset, int[] rowOut, int width)
        {
            for (int i = 0; i < width; i++)
                rowOut[i] = rowIn[offset + 4 * i + 2] | (rowIn[offset + 4 * i + 3] << 8);
        }

        /// <summary>Converts a row of 16-bit gray values to 32-bit ones.</summary>
        public static int[] ConvertGray16To32(int[] row)
        {
            int[] result = new int[row.Length];
            for (int i = 0; i < row.Length; i++)
                result[i] = (row[i] << 16) | row[i];
            return result;
        }
    }
}
