/*
 * Tests PostScript support through the PS driver and the shared PdfConverter behind it. The first
 * test counts, rasterises and loads pages of the two-page file in TwoPages. The second points
 * Initialize at an empty folder and checks the warning and the PDFCantFindRegistry failures that
 * follow. The third checks the reference count of the converter held in the private static field
 * sharedEncoder. WithDrivers registers both drivers around each body and resets resourcePath
 * afterwards. Converter and Pixel read the converter and single raster bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using ImageGear.Core;
using PdfConversion;
using Xunit;

namespace ImageGear.Formats.PDF.Tests
{
    public class PostScriptTests
    {
        // Page 1: the left half of a 200 x 100 point page black; page 2 empty.
        private static readonly byte[] TwoPages = Encoding.ASCII.GetBytes(
            "%!PS-Adobe-3.0\n%%BoundingBox: 0 0 200 100\n%%Pages: 2\n<< /PageSize [200 100] >> setpagedevice\n" +
            "%%Page: 1 1\n0 setgray 0 0 100 100 rectfill showpage\n%%Page: 2 2\nshowpage\n%%EOF\n");

        /// <summary>A two-page PostScript file is counted, its first page drawn and its second loaded as a document.</summary>
        [Fact]
        public void PostScriptFileGivesItsPagesPixelsAndDocument()
        {
            FormatDriverBase driver = TestFiles.PsDriver();
            WithDrivers(driver, () =>
            {
                ImGearPDF.Initialize();
                try
                {
                    ExportOptionsBase options = driver.BuildOptions();
                    ByteStream stream = new ByteStream(TwoPages);
                    Assert.Equal(2, driver.GetPageCount(stream, options));
                    // The stream is prefixed with "skip\n" and positioned at 5, so counting must
                    // start from the current position rather than from byte 0.
                    ByteStream shifted = new ByteStream(Encoding.ASCII.GetBytes("skip\n" + Encoding.ASCII.GetString(TwoPages)));
                    shifted.SetPosition(5);
                    Assert.Equal(2, driver.GetPageCount(shifted, options));

                    // The samples assume a 100 x 50 pixel image, half the page's 200 x 100 points.
                    // x 2 and 47 fall in the black left half (0), and x 52 and 97 in the white
                    // right half (255).
                    ImGearDIB dib = ((ImGearPDFPage)driver.LoadPage(stream, 0, null, options)).Rasterize(8, 36, 36).DIB;
                    Assert.Equal(new byte[] { 0, 0, 255, 255 }, new[] { Pixel(dib, 2, 2), Pixel(dib, 47, 47), Pixel(dib, 52, 2), Pixel(dib, 97, 47) });

                    // Start 1 with count -1 loads from the second page to the end, which is one
                    // page.
                    ImGearPDFDocument document = (ImGearPDFDocument)driver.LoadDocument(stream, 1, -1, null, options);
                    Assert.Equal(new[] { 1, 1, 1 }, new[] { document.FirstPageIndex, document.LoadedPageCount, document.Pages.Count });
                    Assert.Equal(ImGearMetadataFormats.PDF, document.Metadata.Format);
                    Assert.Equal(15, Assert.IsType<ImGearMetadataTree>(document.Metadata.Child).Tag);
                    new App.Pdf.Metadata.PdfMetadataEditor(document).ApplyReplacements();
                    // After the metadata edit, the empty second page is rasterised and must still
                    // be white at both sampled points.
                    dib = document.Pages[0].Rasterize(8, 36, 36).DIB;
                    Assert.Equal(new byte[] { 255, 255 }, new[] { Pixel(dib, 2, 2), Pixel(dib, 47, 47) });
                }
                finally
                {
                    ImGearPDF.Terminate();
                }
            });
        }

        /// <summary>Without the resource files Initialize warns, and PostScript then fails with PDFCantFindRegistry; a converter whose setup fails throws.</summary>
        [Fact]
        public void MissingResourceFilesWarnAndLeavePostScriptUnavailable()
        {
            FormatDriverBase driver = TestFiles.PsDriver();
            // A fresh folder with a GUID in its name is empty, so none of the resource files can
            // be found there.
            string folder = Path.Combine(Path.GetTempPath(), "igps-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            List<ImGearErrorCodes> warnings = new List<ImGearErrorCodes>();
            // AddWarning is a global hook, so the old handler is kept and restored in finally,
            // leaving other tests unaffected.
            Action<ImGearErrorCodes, string> previous = ImGearWarning.AddWarning;
            ImGearWarning.AddWarning = (code, message) => warnings.Add(code);
            WithDrivers(driver, () =>
            {
                try
                {
                    // Initialize with the empty folder records a warning instead of throwing; the
                    // failure only appears when PostScript is used.
                    ImGearPDF.Initialize(folder);
                    Assert.Contains(ImGearErrorCodes.PDFCantFindRegistry, warnings);
                    ImGearException e = Assert.Throws<ImGearException>(() => driver.GetPageCount(new ByteStream(TwoPages), driver.BuildOptions()));
                    Assert.Equal(ImGearErrorCodes.PDFCantFindRegistry, e.ErrorCode);
                    Assert.Throws<ImGearException>(() => new PdfConverter(null));
                }
                finally
                {
                    ImGearWarning.AddWarning = previous;
                    ImGearPDF.Terminate();
                    // Directory.Delete without the recursive flag throws if the folder is not
                    // empty, so this also checks that nothing was written into it.
                    Directory.Delete(folder);
                }
            });
        }

        /// <summary>Two Initialize calls share one counted converter, which the second Terminate disposes.</summary>
        [Fact]
        public void TerminateDisposesTheConverterWhenItsCountReachesZero()
        {
            // The assembly's own folder is where Initialize() looks for its resources when no
            // folder is given.
            string folder = Path.GetDirectoryName(typeof(ImGearPDF).Assembly.Location);
            WithDrivers(TestFiles.PsDriver(), () =>
            {
                ImGearPDF.Initialize(folder);
                PdfConverter converter = Converter();
                Assert.Equal(1, converter.InitCount);
                // The same folder written with a trailing slash reuses the converter instead of
                // creating a second one.
                ImGearPDF.Initialize(folder + "/");
                Assert.Same(converter, Converter());
                Assert.Equal(2, converter.InitCount);
                ImGearPDF.Terminate();
                Assert.Same(converter, Converter());
                Assert.Equal(1, converter.InitCount);
                ImGearPDF.Terminate();
                Assert.Null(Converter());
                // After the last Terminate, sharedEncoder is cleared and the old converter's
                // handle has been set to zero.
                Assert.Equal(IntPtr.Zero, converter.handle);
            });
        }

        /// <summary>
        /// Registers PDF before PS and removes them in reverse order. The finally block runs even
        /// when an assertion in body fails.
        /// </summary>
        private static void WithDrivers(FormatDriverBase ps, Action body)
        {
            FormatDriverBase pdf = TestFiles.PdfDriver();
            ImGearFileFormats.Filters.Add(pdf);
            ImGearFileFormats.Filters.Add(ps);
            try
            {
                body();
            }
            finally
            {
                ImGearFileFormats.Filters.Remove(ps);
                ImGearFileFormats.Filters.Remove(pdf);
                // Initialize keeps the last folder it was given; forget it so Initialize() looks beside the assembly again.
                typeof(ImGearPDF).GetField("resourcePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");
            }
        }

        private static PdfConverter Converter()
        {
            // Returns null when no converter is currently shared.
            return (PdfConverter)typeof(ImGearPDF).GetField("sharedEncoder", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        private static byte Pixel(ImGearDIB dib, int x, int y)
        {
            // At depth 8 each pixel is one byte, so pixel x of the row sits at Offset + x in the
            // row's backing array.
            ImGearArrayRef row = dib.GetRaster(y);
            return ((byte[])row.Content)[row.Offset + x];
        }
    }
}
