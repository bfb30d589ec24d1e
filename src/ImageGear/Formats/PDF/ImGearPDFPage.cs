/*
 * Turns a PDF page into raster images through the native PdfPage renderer held in Renderer.
 * Rasterize picks color masks, a palette and a color space from the bit depth. It then widens the
 * width to match the platform's row padding, records the resolution as an integer ratio, and
 * passes the new DIB and region to ImageScanLinesCopy. ImageScanLinesCopy has the renderer draw a
 * tile into a byte buffer, and for DibImage targets it converts the rows line by line into
 * Rasters. Row sizes come from BytesPerScanline, which pads rows to 32 or 64 bits depending on
 * process bitness.
 */
using System;
using App.Pdf.Metadata;
using FilterDefinitions;
using Imaging;
using PageModel;
using PdfConversion;
using Scanline;
using IG = ImageGear.Core;

namespace ImageGear.Formats.PDF
{
	/// <summary><see cref="ImGearPDFPage"/> represents a PDF page.</summary>
	public sealed partial class ImGearPDFPage : IG.ImGearVectorPage, ICloneable, IDisposable
	{
		private enum BufferKind
		{
			Window,
			Memory
		} // enum BufferKind

		private const int PDF_DEFAULT_RESOLUTION = 72;
		internal const int MaxImageSize = 65536;

		/// <summary>
		/// Native renderer whose DrawTile fills pixel buffers in ImageScanLinesCopy; it must be set
		/// before any rasterizing.
		/// </summary>
		private PdfPage m_Renderer;
		private bool m_Disposed;

        internal override PageKind Kind
        {
            get { return PageKind.PDF; }
        }

		internal PdfPage Renderer
		{
			get { return m_Renderer; }
			set { m_Renderer = value; }
		} // Renderer

		internal IG.ImGearRectangle Bounds { get; }

        ~ImGearPDFPage()
        {
            Dispose(false);
        }

        /// <summary>Releases the resources used by the ImGearPDFPage</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

		/// <summary>
		/// Maps a fixed rectangle into the frame of a bitmap rotated by the given angle, mirroring
		/// edges against the bitmap width or height. Example at 180 degrees with a 100 by 200
		/// bitmap: Left 10, Right 30, Top 50, Bottom 70 become Left 70, Right 90, Top 130, Bottom
		/// 150. A rotation value not listed returns a default rectangle.
		/// </summary>
		private ImGearPDFFixedRect get_initial_rect(ImGearPDFFixedRect rect, Rotation rotation, int widthBmp, int heightBmp)
		{
			ImGearPDFFixedRect retVal = new ImGearPDFFixedRect();

			switch (rotation)
			{
				case Rotation.Degrees0:
					retVal.Top      = rect.Top;
					retVal.Left     = rect.Left;
					retVal.Bottom   = rect.Bottom;
					retVal.Right    = rect.Right;
					break;

				case Rotation.Degrees90:
					retVal.Top      = widthBmp - rect.Left;
					retVal.Left     = rect.Bottom;
					retVal.Bottom   = widthBmp - rect.Right;
					retVal.Right    = rect.Top;
					break;

				case Rotation.Degrees180:
					retVal.Top      = heightBmp - rect.Bottom;
					retVal.Left     = widthBmp  - rect.Right;
					retVal.Bottom   = heightBmp - rect.Top;
					retVal.Right    = widthBmp  - rect.Left;
					break;

				case Rotation.Degrees270:
					retVal.Top      = rect.Right;
					retVal.Left     = heightBmp - rect.Top;
					retVal.Bottom   = rect.Left;
					retVal.Right    = heightBmp - rect.Bottom;
					break;
			} //switch (rotation) 

			return retVal;
		} // get_initial_rec

        private void ImageScanLinesCopy(IG.ImGearDIB dib, IG.IImGearRectangle ignoringRectangle, IG.ImGearOrientationModes orientation, ImGearPDFSmoothFlags smoothFlags)
        {
			// Drawing always starts at the origin. Only the width and height of the given
			// rectangle are used; its position is ignored.
			IG.ImGearRectangle activeArea = new IG.ImGearRectangle(0, 0, ignoringRectangle.Width, ignoringRectangle.Height);

            IG.ImGearArrayRef data;
			// For a DibImage, the renderer writes into a temporary buffer of padded rows
			// (BytesPerScanline times height). Otherwise it writes straight into the DIB's own
			// image array, whose content must be a byte array for the cast below.
			if (dib is DibImage)
			{
				int len = BytesPerScanline(dib.Width, dib.BitDepth) * dib.Height;
				data = new IG.ImGearArrayRef(new byte[len]);
			} // if (dib is DibImage)
			else
			{
				data = dib.GetImage();
			} //else .. if (dib is DibImage)

			m_Renderer.DrawTile(smoothFlags, (uint) dib.BitDepth, activeArea, orientation, (byte[]) data.Content, data.Content.Length);

			if (dib is DibImage)
			{
                DibImage pdfDIB = (DibImage)dib;

				int rowSize = BytesPerScanline(pdfDIB.Width, pdfDIB.BitDepth);
				byte[] rowIn = new byte[rowSize];
				// One int buffer sized to the width is reused for every row.
				int[] rowOut = ScanlineConverter.ConvertGray32To16(pdfDIB.Width);

                // Each row is sliced from the temporary buffer at scanLineIndex times rowSize and
                // passed through the two ScanlineConverter steps. The result becomes that row of
                // the DibImage's Rasters.
                for (int scanLineIndex = 0; scanLineIndex < pdfDIB.Height; ++scanLineIndex)
                {
                    Array.Copy(data.Content, scanLineIndex * rowSize, rowIn, 0, rowSize);

                    ScanlineConverter.ConvertGray32To16(
                        rowIn, 0,
                        rowOut, pdfDIB.Width);

                    pdfDIB.Rasters[scanLineIndex] = ScanlineConverter.ConvertGray16To32(rowOut);
                } // for (int scanLineIndex = 0; scanLineIndex < pdfDIB.Height; ++scanLineIndex)
			} //if (dib is DibImage)
		} // ImageScanLinesCopy	

		/// <summary>
		/// Maps a rectangle into a rotated bitmap's frame for reading. The +1 terms treat edges as
		/// inclusive, and at 0 degrees the rectangle is returned as cast.
		/// </summary>
		private IG.ImGearRectangle TransformRectangleRead(IG.IImGearRectangle rectangle, Rotation rotation, int widthBmp, int heightBmp)
		{
			IG.ImGearRectangle ret = (IG.ImGearRectangle) rectangle;

			switch (rotation)
			{
				case Rotation.Degrees0 :
				break;

				case Rotation.Degrees90 :
					ret.Top    = rectangle.Left;
					ret.Left   = heightBmp - rectangle.Bottom + 1;
					ret.Bottom = rectangle.Right;
					ret.Right  = heightBmp - rectangle.Top + 1;
				break; 

				case Rotation.Degrees180 :
					ret.Right  = widthBmp  - rectangle.Left + 1;
					ret.Left   = widthBmp  - rectangle.Right + 1;
					ret.Top    = heightBmp - rectangle.Bottom + 1;
					ret.Bottom = heightBmp - rectangle.Top + 1;
				break;

				case Rotation.Degrees270 :
					ret.Right  = rectangle.Bottom;
					ret.Bottom = widthBmp - rectangle.Left + 1;
					ret.Left   = rectangle.Top;
					ret.Top    = widthBmp - rectangle.Right + 1;
				break;
			} //switch (rotation)

			return ret;		
		} //TransformRectangleRead 

		/// <summary>
		/// Bytes per row, padded to a 32-bit boundary; depths 9 to 15 count as 16. Example: width
		/// 10 at 24 bits is 240 bits, rounded up to 256, giving 32 bytes.
		/// </summary>
		private int get_bytes_per_scanline(int width, int bitDepth)
		{
			if (bitDepth > 8 && bitDepth < 16)
				bitDepth = 16;

			return (((width * bitDepth) + 31) & ~31) >> 3;
		} //get_bytes_per_scanline

        /// <summary>
        /// Same as above but padded to 64 bits: width 3 at 8 bits gives 8 bytes here, against 4
        /// with 32-bit padding.
        /// </summary>
        private int get_bytes_per_scanline64(int width, int bitDepth)
        {
			if (bitDepth > 8 && bitDepth < 16)
				bitDepth = 16;

            return (((width * bitDepth) + 63) & ~63) >> 3;
        }

        private bool is64()
        {
            return IntPtr.Size == 8;
        }

        private int BytesPerScanline(int width, int bitDepth)
        {
            if (is64())
                return get_bytes_per_scanline64(width, bitDepth);

            return get_bytes_per_scanline(width, bitDepth);
        }

        /// <summary>
        /// In a 64-bit process, grows the width until 32-bit and 64-bit padding give the same row
        /// size. Example at 8 bits: width 3 gives 4 versus 8 bytes, width 4 gives 4 versus 8, and
        /// width 5 gives 8 and 8, so 5 is returned. A 32-bit process gets the width unchanged.
        /// </summary>
        private int widthInPixels(int width, int bitDepth)
        {
            if (is64())
            {
                while (get_bytes_per_scanline64(width, bitDepth) != get_bytes_per_scanline(width, bitDepth))
                    ++width;
            }

            return width;
        }

		/// <summary>
		///  Rasterizes the <see cref="ImGearPDFPage"/> with the specified bit depth and resolution.
		/// </summary>
		/// <param name="bitDepth">The bit depth of converting.</param>
		/// <param name="resolutionX">The horizontal resolution. </param>
		/// <param name="resolutionY">The vertical resolution. </param>
		/// <returns>An <see cref="ImGearRasterPage"/> object containing converted bitmap.</returns>
		public IG.ImGearRasterPage Rasterize(int bitDepth, int resolutionX, int resolutionY)
		{
			return RasterizePage(bitDepth, resolutionX, resolutionY);
		}

		/// <summary>
		///  Rasterizes the <see cref="ImGearPDFPage"/> with the specified bit depth, resolution, location and size.
		/// </summary>
		/// <param name="location">The location that will be rasterized.</param>
		/// <param name="size">The size of the region that will be rasterized.</param>
		/// <param name="bitDepth">The bit depth of converting.</param>
		/// <param name="resolutionX">The horizontal resolution. </param>
		/// <param name="resolutionY">The vertical resolution. </param>
		/// <returns>An <see cref="ImGearRasterPage"/> object containing converted bitmap.</returns>
		public IG.ImGearRasterPage Rasterize(IG.ImGearDoublePoint location, IG.ImGearSize size,
					int bitDepth, double resolutionX, double resolutionY)
		{
            // Size and resolution must be positive; each check reports BADARGUMENT before anything
            // is allocated.
            if (size.cX <= 0 || size.cY <= 0)
                IG.ImGearException.ThrowError(IG.ImGearErrorCodes.BADARGUMENT, SecondaryStrings.Lookup(1958999580));

            if (resolutionX <= 0 || resolutionY <= 0)
                IG.ImGearException.ThrowError(IG.ImGearErrorCodes.BADARGUMENT, StringTableThree.GetString(1958999558));

            IG.ImGearColorSpaceIDs colorSpaceID = IG.ImGearColorSpaceIDs.RGB;
			int[] colorMasks = null;
			IG.ImGearRGBQuad[] palette = null;

			// Bit depth picks the layout. 1 gives a two-entry black and white palette (i times
			// 0xFF yields 0 and 255), 8 gives a 256-step gray ramp, 24 gives RGB with no palette
			// and 32 gives CMYK. Any other depth reports FILEINVALID.
			switch (bitDepth)
			{
				case 1:
					colorMasks = new int[1];  colorMasks[0] = 1;
					colorSpaceID = IG.ImGearColorSpaceIDs.MONOCHROME;	
					palette = new ImageGear.Core.ImGearRGBQuad[2];

					for (int i = 0; i < palette.Length; i++)
					{
						palette[i].Red 	    = (byte) (i * 0xFF);
						palette[i].Green 	= (byte) (i * 0xFF);
						palette[i].Blue 	= (byte) (i * 0xFF);
					}
					break;

				case 8:
					colorMasks = new int[1]; colorMasks[0] = 8;
					colorSpaceID = IG.ImGearColorSpaceIDs.MONOCHROME;
					palette = new ImageGear.Core.ImGearRGBQuad[256];
					
					for (int i = 0; i < palette.Length; i++)
					{
						palette[i].Red 	    = (byte) i;
						palette[i].Green 	= (byte) i;
						palette[i].Blue 	= (byte) i;
					}
					break;

				case 24:
					colorMasks = new int[3]{8, 8, 8};
					colorSpaceID = IG.ImGearColorSpaceIDs.RGB;
					break;

				case 32:
					colorMasks = new int[4]{8, 8, 8, 8};
					colorSpaceID = IG.ImGearColorSpaceIDs.CMYK;
					break;

				default :
					IG.ImGearException.ThrowError(IG.ImGearErrorCodes.FILEINVALID);
					break;
            } // switch (bitDepth)
               
	 
            // Resolution in dots per inch divided by points per inch gives pixels per PDF point.
            double resX = resolutionX / ImGearPDF.PointsPerInch;
            double resY = resolutionY / ImGearPDF.PointsPerInch;
          
            
			IG.ImGearDoubleRectangle rect = new IG.ImGearDoubleRectangle();
			rect.Left   = location.X;
			rect.Right  = location.X + size.cX;
			rect.Top    = location.Y;
			rect.Bottom = location.Y + size.cY;

			int activeAreaWidth  = size.cX;
            int activeAreaHeight = size.cY;

			// Only the width is widened to match row padding; the height stays as requested.
			activeAreaWidth = widthInPixels (activeAreaWidth, bitDepth);
            IG.ImGearRasterPage retVal = new IG.ImGearRasterPage(
                activeAreaWidth, activeAreaHeight,
				new ImageGear.Core.ImGearColorSpace(colorSpaceID),
                colorMasks, true);

			retVal.DIB.Palette = palette;

			// A fractional resolution is stored as an integer ratio. For example, 150.5 gets scale
			// 10 and is stored as 1505 over 10, while 300 gets 1 and is stored as 300 over 1.
			int xScale = get_res_scale (resolutionX);
			int yScale = get_res_scale (resolutionY);

            retVal.DIB.ImageResolution = new IG.ImGearResolution(
                (int)Math.Round(resolutionX * xScale), xScale,
				(int)Math.Round(resolutionY * yScale), yScale,
                IG.ImGearResolutionUnits.INCH);

            this.ImageScanLinesCopy (retVal.DIB, rect, resX, resY);

            // transfer metadata
            retVal.Metadata.Child = this.Metadata.Child.Clone();

			return retVal;
		}

		/// <summary>
		/// Finds the smallest power of ten that makes res a whole number within 0.0001. Tracing
		/// 150.5: at power 1 the fraction is 0.5, and at power 10 it is 0, so 10 is returned. After
		/// 20 unsuccessful multiplications it reports BADVALUE. The outer loop body runs once,
		/// since it always returns.
		/// </summary>
		private int get_res_scale (double res)
		{
			double power = 1;
			int    MAX_POWER = 20;
			double epsilon = 0.0001;

			for (;;)
			{
				int i = 0;

				while (i < MAX_POWER)
				{
					double fraction = res * power;
					fraction -= Math.Floor (fraction);

					if (fraction < epsilon || fraction > 1 - epsilon)
						break;

					power *= 10;
					++i;
				} //while (i < MAX_POWER)

				if (i >= MAX_POWER)
				{
					IG.ImGearException.ThrowError (IG.ImGearErrorCodes.BADVALUE, PrimaryStrings.Lookup (1958999576), 13, (int) res);
				}

				return (int) power;
			} //for ever
		} //get_res_scale 

		#region ICloneable Members

		/// <summary>
		/// The ICloneable form forwards to the typed Clone.
		/// </summary>
		object ICloneable.Clone()
		{
			return Clone();
		}

		#endregion
	} //class ImGearPDFPage
} //namespace ImageGear.Formats.PDF
