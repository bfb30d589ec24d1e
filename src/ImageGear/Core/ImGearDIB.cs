namespace ImageGear.Core
{
    /// <summary>A device-independent bitmap: rows of pixels, top row first, each row padded to 32 bits.</summary>
    public class ImGearDIB
    {
        private readonly byte[] m_Data;

        /// <summary>Creates a bitmap filled with zeros.</summary>
        public ImGearDIB(int width, int height, int bitDepth, ImGearColorSpace colorSpace)
        {
            Width = width;
            Height = height;
            BitDepth = bitDepth;
            ColorSpace = colorSpace;
            BytesPerRow = ((width * bitDepth + 31) & ~31) >> 3;
            m_Data = new byte[BytesPerRow * height];
        }

        /// <summary>Gets the width in pixels.</summary>
        public int Width { get; }

        /// <summary>Gets the height in pixels.</summary>
        public int Height { get; }

        /// <summary>Gets the number of bits per pixel.</summary>
        public int BitDepth { get; }

        /// <summary>Gets the number of bytes of a row.</summary>
        public int BytesPerRow { get; }

        /// <summary>Gets the color space.</summary>
        public ImGearColorSpace ColorSpace { get; }

        /// <summary>Gets or sets the palette (bit depths 1 and 8).</summary>
        public ImGearRGBQuad[] Palette { get; set; }

        /// <summary>Gets or sets the resolution.</summary>
        public ImGearResolution ImageResolution { get; set; }

        /// <summary>Gets the whole pixel buffer.</summary>
        public ImGearArrayRef GetImage()
        {
            return new ImGearArrayRef(m_Data);
        }

        /// <summary>Gets one row of pixels: the pixel buffer and the offset of the row in it.</summary>
        public ImGearArrayRef GetRaster(int row)
        {
            return new ImGearArrayRef(m_Data, row * BytesPerRow);
        }
    }
}
