/*
 * Tests the per-thread PDF engine and the PDF driver's page and document loading. Initialize
 * creates an engine for the calling thread only while a PDF format sits in
 * ImGearFileFormats.Filters. Repeated calls on one thread share that engine and raise its count,
 * and a second thread gets its own engine, which its Terminate removes. The other tests check atom
 * strings, the default graphic state, the host encoding, page counts, how LoadDocument clamps its
 * ranges, and the exception for bytes that are not a PDF.
 */
using System.Threading;
using FilterDefinitions;
using ImageGear.Core;
using Xunit;

namespace ImageGear.Formats.PDF.Tests
{
    public class EngineAndDocumentTests
    {
        [Fact]
        public void InitializeKeepsOneCountedEngineForEachThreadWhileThePdfFormatIsRegistered()
        {
            // FindThreadEntry is keyed by managed thread id, so the id is captured once to check
            // this thread again after each Terminate.
            int thread = Thread.CurrentThread.ManagedThreadId;
            // No PDF filter is registered yet, so Initialize creates no entry here; the Terminate
            // that follows balances the call.
            ImGearPDF.Initialize();
            Assert.Null(ImGearPDF.FindThreadEntry(thread));
            ImGearPDF.Terminate();

            IImGearFormat pdf = TestFiles.PdfDriver();
            // Registering the driver is what lets the next Initialize create an engine. The
            // finally block removes it again so other tests see an unchanged filter list.
            ImGearFileFormats.Filters.Add(pdf);
            try
            {
                ImGearPDF.Initialize();
                App.Pdf.Native.PdfEngine engine = ImGearPDF.FindThreadEntry(thread);
                Assert.Equal(1, engine.InitCount);
                // A second Initialize on the same thread reuses the engine and raises InitCount
                // from 1 to 2.
                ImGearPDF.Initialize();
                Assert.Same(engine, ImGearPDF.FindThreadEntry(thread));
                Assert.Equal(2, engine.InitCount);

                // afterOther starts as the main engine, so the later Assert.Null passes only if
                // the worker really stored null after its Terminate.
                App.Pdf.Native.PdfEngine other = null, afterOther = engine;
                Thread worker = new Thread(() =>
                {
                    ImGearPDF.Initialize();
                    other = ImGearPDF.FindThreadEntry(Thread.CurrentThread.ManagedThreadId);
                    ImGearPDF.Terminate();
                    afterOther = ImGearPDF.FindThreadEntry(Thread.CurrentThread.ManagedThreadId);
                });
                worker.Start();
                // Join waits for the worker, so its writes to other and afterOther are in place
                // before the asserts read them.
                worker.Join();
                Assert.NotNull(other);
                Assert.NotSame(engine, other);
                Assert.Null(afterOther);

                // Each Terminate lowers the count: 2 becomes 1 and the entry stays; the next call
                // reaches 0 and the entry is gone.
                ImGearPDF.Terminate();
                Assert.Equal(1, engine.InitCount);
                ImGearPDF.Terminate();
                Assert.Null(ImGearPDF.FindThreadEntry(thread));
            }
            finally
            {
                ImGearFileFormats.Filters.Remove(pdf);
            }
        }

        [Fact]
        public void AtomsNullGraphicStateAndHostEncodingComeFromTheEngine()
        {
            ImGearPDFAtom atom = new ImGearPDFAtom("Title");
            Assert.Equal("Title", atom.String);
            atom.String = "Author";
            Assert.Equal("Author", atom.String);
            Assert.Equal(ImGearPDFBasicType.NULL, new ImGearPDFBasNull().Type);

            // The defaults read back are a DeviceGray fill, a RelativeColorimetric intent, line
            // width 1 and miter limit 10 in fixed point, and no dashes.
            ImGearPDEGraphicState state = ImGearPDF.GetDefaultGraphicState();
            Assert.Equal("DeviceGray", state.FillColorSpace.String);
            Assert.Equal("RelativeColorimetric", state.RenderIntent.String);
            Assert.Equal(ImGearPDF.IntToFixed(1), state.LineWidth);
            Assert.Equal(ImGearPDF.IntToFixed(10), state.MiterLimit);
            Assert.Empty(state.Dashes);
            // 65001 is the UTF-8 code page.
            Assert.Equal(65001, new ImGearPDF().HostEncoding);
        }

        [Fact]
        public void PdfDriverCountsAndLoadsPagesAndClampsDocumentRanges()
        {
            FormatDriverBase driver = TestFiles.PdfDriver();
            ExportOptionsBase options = driver.BuildOptions();
            ByteStream one = new ByteStream(TestFiles.Pages(200, 100));
            // Pages takes a width and height per page, giving pages 100, 200 and 300 points wide.
            ByteStream three = new ByteStream(TestFiles.Pages(100, 50, 200, 100, 300, 150));
            Assert.Equal(1, driver.GetPageCount(one, options));
            Assert.Equal(3, driver.GetPageCount(three, options));

            // Page indexes are zero-based, so index 2 is the third page, which is 300 wide.
            ImGearPDFPage page = (ImGearPDFPage)driver.LoadPage(three, 2, null, options);
            Assert.Equal(300, Width(page));

            // Asking for 5 pages from index 1 of a 3-page file loads only the 2 that exist,
            // indexes 1 and 2.
            ImGearPDFDocument document = (ImGearPDFDocument)driver.LoadDocument(three, 1, 5, null, options);
            Assert.Equal(1, document.FirstPageIndex);
            Assert.Equal(2, document.LoadedPageCount);
            Assert.Equal(2, document.Pages.Count);
            Assert.Equal(200, Width(document.Pages[0]));
            Assert.Equal(300, Width(document.Pages[1]));

            // A start of 7 is clamped to the last index, 2, and a count of -1 runs to the end, so
            // one page loads.
            document = (ImGearPDFDocument)driver.LoadDocument(three, 7, -1, null, options);
            Assert.Equal(2, document.FirstPageIndex);
            Assert.Equal(1, document.Pages.Count);
            Assert.Equal(300, Width(document.Pages[0]));
            // A negative start is clamped to 0, so the single page loaded is the first one, 100
            // wide.
            document = (ImGearPDFDocument)driver.LoadDocument(three, -3, 1, null, options);
            Assert.Equal(0, document.FirstPageIndex);
            Assert.Equal(100, Width(document.Pages[0]));
        }

        [Fact]
        public void BytesThatAreNotAPdfFailWithTheEngineMessage()
        {
            FormatDriverBase driver = TestFiles.PdfDriver();
            // The stream begins like a PNG file rather than a PDF.
            ByteStream png = new ByteStream(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52 });
            ImGearException e = Assert.Throws<ImGearException>(() => driver.GetPageCount(png, driver.BuildOptions()));
            Assert.NotEmpty(e.Message);
            Assert.Throws<ImGearException>(() => driver.LoadPage(png, 0, null, driver.BuildOptions()));
        }

        /// <summary>
        /// Turns the media box width from fixed point into whole points, rounding to the nearest: a
        /// box from 0 to 300 &lt;&lt; 16 gives 300.
        /// </summary>
        private static int Width(ImGearPDFPage page)
        {
            ImGearPDFFixedRect box = page.Renderer.MediaBox;
            return ImGearPDF.FixedRoundToInt(box.Right - box.Left);
        }
    }
}
