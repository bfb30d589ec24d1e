/*
 * Builds the page's pixel bounds from its crop box and rotation, and rasterizes the page. The
 * constructor fixes Bounds, which RasterizePage scales by the requested resolution to size its
 * output. ImageScanLinesCopy has the renderer draw an area straight into a bitmap's own buffer.
 * Clone opens a second renderer on the same document and page so the copy can outlive this one,
 * and Dispose releases the renderer once.
 */
using System;
using FilterDefinitions;
using IG = ImageGear.Core;

namespace ImageGear.Formats.PDF
{
    public sealed partial class ImGearPDFPage
    {
        private readonly IG.ImGearMetadataFormats m_Format;

        internal ImGearPDFPage(PdfPage page, IG.ImGearMetadataFormats format)
        {
            m_Renderer = page;
            m_Format = format;

            // Crop box edges are 16.16 fixed values, so a 200-unit width arrives as 200 * 65536
            // and FixedRoundToInt turns it back into 200.
            ImGearPDFFixedRect box = page.CropBox;
            int width = ImGearPDF.FixedRoundToInt(box.Right - box.Left);
            int height = ImGearPDF.FixedRoundToInt(box.Top - box.Bottom);
            Rotation rotation = page.PageRotation;
            // A quarter or three-quarter turn swaps the sides: a 200 by 100 crop box gives Bounds
            // 100 wide and 200 high.
            if (rotation == Rotation.Degrees90 || rotation == Rotation.Degrees270)
                Bounds = new IG.ImGearRectangle(0, 0, height, width);
            else
                Bounds = new IG.ImGearRectangle(0, 0, width, height);

            Metadata.Format = format;
            Metadata.Child = new IG.ImGearMetadataTree(format, 15);
        }

        private IG.ImGearRasterPage RasterizePage(int bitDepth, int resolutionX, int resolutionY)
        {
            IG.ImGearSize size = new IG.ImGearSize();
            // Bounds is in units of PDF_DEFAULT_RESOLUTION, so a 200-unit width rendered at twice
            // that resolution gives 400 pixels, rounded to the nearest whole pixel.
            size.cX = (int)Math.Round(Bounds.Width * (double)resolutionX / PDF_DEFAULT_RESOLUTION);
            size.cY = (int)Math.Round(Bounds.Height * (double)resolutionY / PDF_DEFAULT_RESOLUTION);
            return Rasterize(new IG.ImGearDoublePoint(), size, bitDepth, resolutionX, resolutionY);
        }

        private void ImageScanLinesCopy(IG.ImGearDIB dib, IG.ImGearDoubleRectangle area, double scaleX, double scaleY)
        {
            IG.ImGearArrayRef data = dib.GetImage();
            // The renderer writes into the bitmap's own byte buffer, so the row stride passed has
            // to match the bitmap's width and bit depth.
            m_Renderer.RenderTile(ImGearPDFSmoothFlags.NONE, (uint)dib.BitDepth, area, (byte[])data.Content, BytesPerScanline(dib.Width, dib.BitDepth), scaleX, scaleY);
        }

        /// <summary>Creates a copy of the page that stays usable when this one is disposed.</summary>
        public ImGearPDFPage Clone()
        {
            // The copy gets a new renderer on the same document, page number and page handle, and
            // its metadata child tree is cloned rather than shared.
            PdfPage page = PdfPage.Open(m_Renderer.Document, m_Renderer.PageNumber);
            page.SetPdPage(m_Renderer.handle);
            ImGearPDFPage copy = new ImGearPDFPage(page, m_Format);
            copy.Metadata.Child = Metadata.Child.Clone();
            return copy;
        }

        /// <summary>
        /// The renderer is disposed only on an explicit dispose, and a second call does nothing
        /// because m_Disposed is already set.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing && m_Renderer != null)
                    m_Renderer.Dispose();
                m_Renderer = null;
            }
            m_Disposed = true;
        }
    }
}
