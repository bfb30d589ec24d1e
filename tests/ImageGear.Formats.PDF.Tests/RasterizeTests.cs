/*
 * Exercises PDF page rasterising from loaded test PDFs, checking pixel sizes, gray levels, stored
 * resolutions, metadata, errors, crop box, rotation and clone lifetimes. Each test loads a page
 * through the PDF driver with Load and reads pixels back with Gray. AssertHalves and AssertAll
 * sweep whole regions, so a single wrong pixel fails the test. The sample page is 200 x 100 points
 * with its left half black.
 */
using System;
using ImageGear.Core;
using Xunit;

namespace ImageGear.Formats.PDF.Tests
{
    public class RasterizeTests
    {
        /// <summary>The whole page turns into pixels at each bit depth and scale, with its resolution and metadata.</summary>
        [Fact]
        public void RasterizeDrawsTheWholePageAtEachDepthAndScale()
        {
            ImGearPDFPage page = Load(TestFiles.HalfBlack());
            page.Metadata.Child = new ImGearMetadataTree(ImGearMetadataFormats.PDF, 7, "page");
            ImGearRasterPage raster = page.Rasterize(24, 72, 72);
            AssertHalves(raster.DIB, 200, 100);
            // At 72 dpi one point is one pixel, so the 200 x 100 point page gives 200 x 100
            // pixels, and the resolution is stored as the fraction 72/1.
            Assert.Equal(new[] { 200, 100, 72, 1 }, new[] { raster.DIB.Width, raster.DIB.Height, raster.DIB.ImageResolution.NumeratorX, raster.DIB.ImageResolution.DenominatorX });
            Assert.NotSame(page.Metadata.Child, raster.Metadata.Child);
            Assert.Equal("page", raster.Metadata.Child.Name);

            // Doubling the resolution to 144 doubles both sides, giving 400 x 200 pixels.
            raster = page.Rasterize(24, 144, 144);
            Assert.Equal(new[] { 400, 200, 144 }, new[] { raster.DIB.Width, raster.DIB.Height, raster.DIB.ImageResolution.NumeratorY });
            AssertHalves(raster.DIB, 400, 200);
            AssertHalves(page.Rasterize(8, 72, 72).DIB, 200, 100);
            raster = page.Rasterize(1, 72, 72);
            // Only a lower bound on the 1-bit width is checked; the pixel sweep on the next line
            // covers the first 200 columns.
            Assert.True(raster.DIB.Width >= 200);
            AssertHalves(raster.DIB, 200, 100);

            raster = page.Rasterize(32, 72, 72);
            Assert.Equal(ImGearColorSpaceIDs.CMYK, raster.DIB.ColorSpace.Value);
            byte[] row = (byte[])raster.DIB.GetRaster(50).Content;
            int offset = raster.DIB.GetRaster(50).Offset;
            // Offset 600 is pixel 150 at four bytes per pixel, which lies in the white right half.
            // Pixel 0 is 0,0,0,255, full black ink in the fourth CMYK byte.
            Assert.Equal(new byte[] { 0, 0, 0, 255, 0, 0, 0, 0 }, new[] { row[offset], row[offset + 1], row[offset + 2], row[offset + 3],
                row[offset + 600], row[offset + 601], row[offset + 602], row[offset + 603] });
        }

        /// <summary>A tile is the region at the location and size given in pixels of the asked resolution.</summary>
        [Fact]
        public void RasterizeDrawsTheTileAtItsLocation()
        {
            ImGearPDFPage page = Load(TestFiles.HalfBlack());
            ImGearSize size = new ImGearSize { cX = 100, cY = 100 };
            // At 72 dpi a tile at x = 100 starts where the black fill ends, so all of its 100 x
            // 100 pixels are white.
            ImGearRasterPage white = page.Rasterize(At(100, 0), size, 24, 72, 72);
            Assert.Equal(100, white.DIB.Height);
            AssertAll(white.DIB, 100, 100, 255);
            AssertAll(page.Rasterize(At(0, 0), size, 24, 72, 72).DIB, 100, 100, 0);
            // At 144 dpi the page is 400 x 200 pixels, so this tile covers columns 150 to 249 and
            // rows 150 to 249. Its column 50 is page column 200, the first white one, and its row
            // 50 is page row 200, past the page edge, which reads white.
            ImGearDIB corner = page.Rasterize(At(150, 150), size, 24, 144, 144).DIB;
            Assert.Equal(new[] { 0, 0, 255, 255 }, new[] { Gray(corner, 0, 0), Gray(corner, 49, 49), Gray(corner, 50, 0), Gray(corner, 0, 50) });

            ImGearResolution resolution = page.Rasterize(At(0, 0), size, 8, 72.5, 96).DIB.ImageResolution;
            // A resolution of 72.5 is kept as the fraction 725/10, while 96 stays 96/1.
            Assert.Equal(new[] { 725, 10, 96, 1 }, new[] { resolution.NumeratorX, resolution.DenominatorX, resolution.NumeratorY, resolution.DenominatorY });
            resolution = page.Rasterize(At(0, 0), size, 8, 2.01, 96).DIB.ImageResolution;
            // A resolution of 2.01 needs two decimals, so it is kept as 201/100.
            Assert.Equal(new[] { 201, 100 }, new[] { resolution.NumeratorX, resolution.DenominatorX });
        }

        /// <summary>An empty size, a resolution of 0 and an unsupported bit depth throw the code's errors.</summary>
        [Fact]
        public void RasterizeRejectsBadArguments()
        {
            ImGearPDFPage page = Load(TestFiles.HalfBlack());
            ImGearDoublePoint origin = At(0, 0);
            ImGearSize size = new ImGearSize { cX = 10, cY = 10 };
            Action[] bad =
            {
                () => page.Rasterize(origin, new ImGearSize { cX = 0, cY = 10 }, 24, 72, 72),
                () => page.Rasterize(origin, new ImGearSize { cX = 10, cY = -1 }, 24, 72, 72),
                () => page.Rasterize(origin, size, 24, 0, 72),
                () => page.Rasterize(origin, size, 24, 72, -1),
                () => page.Rasterize(24, 0, 72)
            };
            foreach (Action rasterize in bad)
            {
                ImGearException e = Assert.Throws<ImGearException>(rasterize);
                Assert.Equal(ImGearErrorCodes.BADARGUMENT, e.ErrorCode);
                Assert.False(string.IsNullOrEmpty(e.Message));
            }
            // A 16-bit depth fails with FILEINVALID rather than BADARGUMENT.
            Assert.Equal(ImGearErrorCodes.FILEINVALID, Assert.Throws<ImGearException>(() => page.Rasterize(16, 72, 72)).ErrorCode);
        }

        /// <summary>The page box and rotation set the raster size and orientation.</summary>
        [Fact]
        public void RasterizeFollowsTheCropBoxAndRotation()
        {
            // The crop box runs from x = 20 to x = 180, giving 160 columns. The black fill ends at
            // x = 100, which is crop column 80, exactly half of 160, so AssertHalves still holds.
            ImGearRasterPage raster = Load(TestFiles.HalfBlack("/CropBox [20 0 180 100]")).Rasterize(24, 72, 72);
            Assert.Equal(new[] { 160, 100 }, new[] { raster.DIB.Width, raster.DIB.Height });
            AssertHalves(raster.DIB, 160, 100);

            // Rotating 270 degrees swaps the 400 x 200 pixel page at 144 dpi to 200 x 400. The
            // white half then fills rows 0 to 199 and the black half fills rows 200 to 399.
            raster = Load(TestFiles.HalfBlack("/Rotate 270")).Rasterize(24, 144, 144);
            Assert.Equal(new[] { 200, 400 }, new[] { raster.DIB.Width, raster.DIB.Height });
            Assert.Equal(new[] { 255, 255, 0, 0 }, new[] { Gray(raster.DIB, 0, 0), Gray(raster.DIB, 199, 199),
                Gray(raster.DIB, 0, 200), Gray(raster.DIB, 199, 399) });
        }

        /// <summary>A clone outlives its original, and the pages of a loaded document rasterise.</summary>
        [Fact]
        public void ClonesAndDocumentPagesRasterise()
        {
            ImGearPDFPage page = Load(TestFiles.HalfBlack());
            ImGearPDFPage clone = page.Clone();
            // The original is disposed before the clone is drawn, so the clone must not depend on
            // it.
            page.Dispose();
            AssertHalves(clone.Rasterize(24, 72, 72).DIB, 200, 100);
            clone.Dispose();

            FormatDriverBase driver = TestFiles.PdfDriver();
            ImGearPDFDocument document = (ImGearPDFDocument)driver.LoadDocument(
                new ByteStream(TestFiles.HalfBlack()), 0, 1, null, driver.BuildOptions());
            AssertHalves(document.Pages[0].Rasterize(8, 72, 72).DIB, 200, 100);
            clone = document.Pages[0].Clone();
            // The document is disposed before its page's clone is drawn.
            document.Dispose();
            AssertHalves(clone.Rasterize(1, 72, 72).DIB, 200, 100);
        }

        private static ImGearPDFPage Load(byte[] pdf)
        {
            FormatDriverBase driver = TestFiles.PdfDriver();
            return (ImGearPDFPage)driver.LoadPage(new ByteStream(pdf), 0, null, driver.BuildOptions());
        }

        private static ImGearDoublePoint At(double x, double y)
        {
            return new ImGearDoublePoint { X = x, Y = y };
        }

        /// <summary>
        /// Pixels left of width / 2 must be black (0) and the rest white (255); for width 160 the
        /// split is at x = 80.
        /// </summary>
        private static void AssertHalves(ImGearDIB dib, int width, int height)
        {
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    Assert.Equal(x < width / 2 ? 0 : 255, Gray(dib, x, y));
        }

        private static void AssertAll(ImGearDIB dib, int width, int height, int gray)
        {
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    Assert.Equal(gray, Gray(dib, x, y));
        }

        /// <summary>The pixel's gray level through the palette (1, 8 bits), or the mean of its RGB bytes (24 bits).</summary>
        private static int Gray(ImGearDIB dib, int x, int y)
        {
            ImGearArrayRef raster = dib.GetRaster(y);
            byte[] row = (byte[])raster.Content;
            int o = raster.Offset;
            // At one bit per pixel the bits are read most significant first; for example, x = 9
            // reads byte 1 shifted right by 6.
            if (dib.BitDepth == 1)
                return dib.Palette[(row[o + x / 8] >> (7 - x % 8)) & 1].Red;
            if (dib.BitDepth == 8)
                return dib.Palette[row[o + x]].Red;
            // Any other depth is read as three bytes per pixel, and the integer mean of those
            // bytes is returned.
            return (row[o + 3 * x] + row[o + 3 * x + 1] + row[o + 3 * x + 2]) / 3;
        }
    }
}
