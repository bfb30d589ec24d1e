/*
 * Wraps one native PDF page pointer, obtained through Open or Create, and exposes the page's
 * rotation, boxes, annotations, rendering and content calls. Most wrappers catch exceptions, pass
 * them to ReportError and return a default value. Many private helpers convert between mark
 * objects and PDF annotation dictionaries: colors, border widths and dash codes, line endings,
 * points, opacity, rich text and view matrices. Other helpers append content-stream fragments for
 * rectangles, ellipses, arrow heads and free text to a string passed by ref. The nested TextRun
 * carries per-span formatting through XML parsing, RTF output and RichTextBox round trips, and
 * PageRotationHelper converts between rotation angles and orientation modes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using App.Pdf.Metadata;
using ImageGear.ART.XML;
using ImageGear.Core;
using ImageGear.Formats.PDF;
using ImageGear.Vector;
using PdfConversion;

namespace FilterDefinitions
{
    internal partial class PdfPage : ImGearPDFObject
    {
        /// <summary>
        /// Arrow-head angle in degrees given to every head that ReadLineEnding builds. ShortenLine
        /// and AppendArrowHead convert it with pi / 180, so 30 becomes about 0.5236 radians and
        /// each wing opens 30 degrees to one side of the line.
        /// </summary>
        private const int DefaultArrowAngle = 30;
        /// <summary>
        /// Multiplier for the default arrow-head length in ReadLineEnding: head.Length = lineWidth
        /// * 9, so a line of width 2 gets a head 18 units long.
        /// </summary>
        private const int ArrowLengthFactor = 9;
        /// <summary>
        /// Value ParseTag stores in CharOffset for a superscript style. Only its sign matters to
        /// ToRtfString, but any nonzero offset also makes ToRtf shrink the font by 2/3 and
        /// ToRtfString enlarge it by 3/2.
        /// </summary>
        private const int SuperscriptOffset = 6;
        /// <summary>
        /// Negative counterpart of SuperscriptOffset. ToRtfString writes a different fragment when
        /// CharOffset is below zero, and the same 2/3 and 3/2 size scaling applies.
        /// </summary>
        private const int SubscriptOffset = -6;

        /// <summary>
        /// Owning document. Its handle is passed to the native acquire and create calls, and the
        /// object itself is the first argument of every PDF string, dictionary, array and stream
        /// built here, so new objects belong to this document.
        /// </summary>
        private PdfDocumentHandle document;
        /// <summary>
        /// Page number recorded at construction. It is not refreshed when pages are added or
        /// removed elsewhere.
        /// </summary>
        private int pageNumber;

        /// <summary>
        /// Each native entry point takes the page pointer held in the inherited handle field. The
        /// box and matrix getters pass a managed object marked [In][Out], so the native side writes
        /// into the instance the property allocated, and that same instance is returned.
        /// </summary>
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_GetAnnotationCount")]
        private static extern int NativeGetAnnotationCount(IntPtr page);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_GetRotation")]
        private static extern short NativeGetRotation(IntPtr page);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_SetRotation")]
        private static extern void NativeSetRotation(IntPtr page, short rotation);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_GetCropBox")]
        private static extern void NativeGetCropBox(IntPtr page, [In] [Out] [MarshalAs(UnmanagedType.LPStruct)] ImGearPDFFixedRect cropBox);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_SetCropBox")]
        private static extern void NativeSetCropBox(IntPtr page, ImGearPDFFixedRect cropBox);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_GetMediaBox")]
        private static extern void NativeGetMediaBox(IntPtr page, [In] [Out] ImGearPDFFixedRect mediaBox);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_SetMediaBox")]
        private static extern void NativeSetMediaBox(IntPtr page, [In] ImGearPDFFixedRect mediaBox);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_Acquire")]
        private static extern IntPtr NativeAcquire(IntPtr document, int pageNumber);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_Create")]
        private static extern IntPtr NativeCreate(IntPtr document, int afterPage, [In] ImGearPDFFixedRect mediaBox);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_Delete")]
        private static extern void NativeDelete(IntPtr page);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_CreateAnnotation")]
        private static extern IntPtr NativeCreateAnnotation(IntPtr page, IntPtr subtype, [In] ImGearPDFFixedRect rect);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_AddAnnotation")]
        private static extern void NativeAddAnnotation(IntPtr page, int index, IntPtr annotation);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_GetAnnotation")]
        private static extern IntPtr NativeGetAnnotation(IntPtr page, int index);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_RemoveAnnotation")]
        private static extern void NativeRemoveAnnotation(IntPtr page, int index);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_Release")]
        private static extern void NativeRelease(IntPtr page);

        /// <summary>
        /// Renders an area of the page into a caller-supplied byte buffer laid out with the given
        /// stride; the rectangle goes by ref. DrawTile is the managed entry point.
        /// </summary>
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_DrawToMem")]
        private static extern int NativeDrawToMemory(IntPtr page, ImGearPDFSmoothFlags smoothFlags, uint flags, ref ImGearRect area, uint orientation, [MarshalAs(UnmanagedType.LPArray, SizeConst = 0)] byte[] buffer, int stride, int resolution);

        /// <summary>
        /// Renders a double-precision area with separate X and Y scale factors into a caller
        /// buffer. RenderTile forwards to it unchanged.
        /// </summary>
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_RenderTileToMemory")]
        private static extern int NativeRenderTileToMemory(IntPtr page, ImGearPDFSmoothFlags smoothFlags, uint flags, ref ImGearDoubleRectangle area, [MarshalAs(UnmanagedType.LPArray, SizeConst = 0)] byte[] buffer, int stride, double scaleX, double scaleY);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_GetFlippedMatrix")]
        private static extern void NativeGetFlippedMatrix(IntPtr page, [In] [Out] ImGearPDFFixedMatrix matrix);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_GetDefaultMatrix")]
        private static extern void NativeGetDefaultMatrix(IntPtr page, [In] [Out] ImGearPDFFixedMatrix matrix);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_Rotate90")]
        private static extern void NativeRotate90(IntPtr page);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_AcquireContent")]
        private static extern IntPtr NativeAcquireContent(IntPtr page);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_SetContent")]
        private static extern bool NativeSetContent(IntPtr page);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_ReleaseContent")]
        private static extern void NativeReleaseContent(IntPtr page);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_SetPDPage")]
        private static extern void NativeSetPdPage(IntPtr page, IntPtr pdPage);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_ResetDisplayCache")]
        private static extern void NativeResetDisplayCache(IntPtr page);

        /// <summary>
        /// Acquires an existing page from the native document. The pointer is stored in the base
        /// class's handle, so every later call on this object goes to that page.
        /// </summary>
        private PdfPage(PdfDocumentHandle document, int pageNumber)
        {
            handle = NativeAcquire(document.handle, pageNumber);
            this.document = document;
            this.pageNumber = pageNumber;
        }

        /// <summary>
        /// Creates a new native page after afterPage with the given media box. PageNumber then
        /// reports afterPage + 1; for example, afterPage 3 gives PageNumber 4.
        /// </summary>
        private PdfPage(PdfDocumentHandle document, int afterPage, ImGearPDFFixedRect mediaBox)
        {
            handle = NativeCreate(document.handle, afterPage, mediaBox);
            this.document = document;
            this.pageNumber = afterPage + 1;
        }

        public int PageNumber
        {
            get { return pageNumber; }
        }

        public PdfDocumentHandle Document
        {
            get { return document; }
        }

        /// <summary>
        /// Returns 0 when the native call throws, so a failed query cannot be told apart from a
        /// page with no annotations.
        /// </summary>
        public int AnnotationCount
        {
            get
            {
                int count = 0;
                try
                {
                    count = NativeGetAnnotationCount(handle);
                }
                catch (Exception e)
                {
                    ReportError(e);
                }
                return count;
            }
        }

        /// <summary>
        /// The getter maps the native short to the enum. Only 90, 180 and 270 are recognised; 0 and
        /// any other value give Degrees0. The setter casts the enum straight to short, which
        /// matches the getter because other code here (RotatePoint, GetRotationDelta) treats the
        /// enum's numeric value as degrees.
        /// </summary>
        public Rotation PageRotation
        {
            get
            {
                Rotation rotation = Rotation.Degrees0;
                try
                {
                    // A stored value such as -90 or 450 is not normalised and falls through to
                    // Degrees0.
                    switch (NativeGetRotation(handle))
                    {
                        case 90:
                            rotation = Rotation.Degrees90;
                            break;
                        case 180:
                            rotation = Rotation.Degrees180;
                            break;
                        case 270:
                            rotation = Rotation.Degrees270;
                            break;
                    }
                }
                catch (Exception e)
                {
                    ReportError(e);
                }
                return rotation;
            }
            set
            {
                try
                {
                    NativeSetRotation(handle, (short)value);
                }
                catch (Exception e)
                {
                    ReportError(e);
                }
            }
        }

        /// <summary>
        /// The getter allocates a fresh rect and lets the native call fill it. If the call throws,
        /// the rect is returned just as it was constructed. The setter passes the value straight to
        /// the native side.
        /// </summary>
        public ImGearPDFFixedRect CropBox
        {
            get
            {
                ImGearPDFFixedRect cropBox = new ImGearPDFFixedRect();
                try
                {
                    NativeGetCropBox(handle, cropBox);
                }
                catch (Exception e)
                {
                    ReportError(e);
                }
                return cropBox;
            }
            set
            {
                try
                {
                    NativeSetCropBox(handle, value);
                }
                catch (Exception e)
                {
                    ReportError(e);
                }
            }
        }

        /// <summary>
        /// Same pattern as CropBox for the media box: the getter returns the fresh instance, filled
        /// or not, and the setter forwards the value.
        /// </summary>
        public ImGearPDFFixedRect MediaBox
        {
            get
            {
                ImGearPDFFixedRect mediaBox = new ImGearPDFFixedRect();
                try
                {
                    NativeGetMediaBox(handle, mediaBox);
                }
                catch (Exception e)
                {
                    ReportError(e);
                }
                return mediaBox;
            }
            set
            {
                try
                {
                    NativeSetMediaBox(handle, value);
                }
                catch (Exception e)
                {
                    ReportError(e);
                }
            }
        }

        /// <summary>
        /// Factory for an existing page. Unlike the property wrappers it has no try/catch, so an
        /// exception from the native acquire reaches the caller.
        /// </summary>
        public static PdfPage Open(PdfDocumentHandle document, int pageNumber)
        {
            return new PdfPage(document, pageNumber);
        }

        /// <summary>
        /// Factory for a new page inserted after afterPage. Exceptions from the native create also
        /// propagate.
        /// </summary>
        public static PdfPage Create(PdfDocumentHandle document, int afterPage, ImGearPDFFixedRect mediaBox)
        {
            return new PdfPage(document, afterPage, mediaBox);
        }

        /// <summary>
        /// Called by the base class to free the pointer. It releases first and then deletes, in
        /// that order, and swallows any exception instead of reporting it. ReleasePage, by
        /// contrast, only releases.
        /// </summary>
        internal override void ReleaseHandle()
        {
            try
            {
                NativeRelease(handle);
                NativeDelete(handle);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shrinks a font size to two thirds for sub- or superscript text; 12 becomes 8. ToRtf
        /// applies it to runs whose CharOffset is nonzero.
        /// </summary>
        private static float ToSubscriptSize(float size)
        {
            return size * 2f / 3f;
        }

        /// <summary>
        /// Inverse of ToSubscriptSize; 8 becomes 12. ToRtfString uses it to restore the size it
        /// writes for offset runs.
        /// </summary>
        private static float FromSubscriptSize(float size)
        {
            return size * 3f / 2f;
        }

        /// <summary>
        /// Looks up a packed color in a two-column table whose rows are key and value. The first
        /// row whose key matches wins. A null table or a missing key returns a default color.
        /// </summary>
        private ImGearVectorColor FindColor(int[,] table, int key)
        {
            ImGearVectorColor color = default(ImGearVectorColor);
            if (table == null)
            {
                return color;
            }
            for (int i = 0; i < table.GetLength(0); i++)
            {
                if (table[i, 0] == key)
                {
                    // Unpacks the value from the high byte down; each shift is followed by a byte
                    // cast that keeps only the low 8 bits. Example: 0x11223344 gives r 0x11, g
                    // 0x22, b 0x33, a 0x44.
                    color.m_r = (byte)(table[i, 1] >> 24);
                    color.m_g = (byte)(table[i, 1] >> 16);
                    color.m_b = (byte)(table[i, 1] >> 8);
                    color.m_a = (byte)table[i, 1];
                    return color;
                }
            }
            return color;
        }

        /// <summary>
        /// A hidden mark sets both the INVISIBLE and HIDDEN flags; a visible mark gets PRINT alone.
        /// Either way any earlier flags on the annotation are overwritten.
        /// </summary>
        private void SetAnnotationFlags(ImGearARTMarkXML mark, PdfAnnotation annotation)
        {
            if (!mark.Visible)
            {
                annotation.Flags = AnnotationVisibility.INVISIBLE | AnnotationVisibility.HIDDEN;
                return;
            }
            annotation.Flags = AnnotationVisibility.PRINT;
        }

        /// <summary>
        /// Writes three strings into the annotation dictionary under looked-up keys: the current
        /// Windows user name, the given subject, and a timestamp. Each string object is disposed
        /// right after Put, once the dictionary holds it.
        /// </summary>
        private void SetAnnotationInfo(ImGearPDFBasDict dict, string subject)
        {
            // Environment.UserName is the account running the process, not a value carried by the
            // mark.
            ImGearPDFBasString author = new ImGearPDFBasString(document, false, Environment.UserName);
            dict.Put(new ImGearPDFAtom(PrimaryStrings.Lookup(1958999591)), author);
            author.Dispose();
            ImGearPDFBasString subjectString = new ImGearPDFBasString(document, false, subject);
            dict.Put(new ImGearPDFAtom(StringTableTwo.GetString(1958999587)), subjectString);
            subjectString.Dispose();
            // DateTime.Now is local time. The six components from year to second are passed in
            // order to a format string from the string table.
            DateTime now = DateTime.Now;
            string format = StringTableOne.GetString(1958999596);
            string date = string.Format(format, now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
            ImGearPDFBasString dateString = new ImGearPDFBasString(document, false, date);
            dict.Put(new ImGearPDFAtom(PrimaryStrings.Lookup(1958999590)), dateString);
            dateString.Dispose();
        }

        /// <summary>
        /// Builds the appearance for an image-style annotation. The data bytes become a stream
        /// whose dictionary gets two name entries, a bounding box copied from rect and an integer
        /// entry. The resources dictionary also receives a one-element name array. When a page
        /// image can be made, the form's generated content stream replaces the raw stream as the
        /// appearance. The chosen object goes into a one-entry dictionary stored on the annotation.
        /// </summary>
        private void SetImageAppearance(ImGearPDFBasDict annotationDict, ImGearPDFFixedRect rect, byte[] data, ImGearPDFBasDict resources, ImGearPage page)
        {
            // Holds the single appearance entry added at the end of the method.
            ImGearPDFBasDict appearances = new ImGearPDFBasDict(document, false, 1u);
            ImGearPDFStream stream = new ImGearPDFStream(data);
            ImGearPDFBasStream basStream = new ImGearPDFBasStream(document, stream);
            ImGearPDFBasObj appearance = basStream;
            ImGearPDFBasDict streamDict = basStream.Dict;
            // The stream dictionary is filled before stream.Flush below.
            streamDict.PutName(new ImGearPDFAtom(StringTableOne.GetString(1958999587)), false, new ImGearPDFAtom(QuaternaryStrings.Lookup(1958999598)));
            ImGearPDFBasArray procSet = new ImGearPDFBasArray(document, false, 1u);
            procSet.PutName(0, false, new ImGearPDFAtom(StringTableOne.GetString(1958999586)));
            resources.Put(new ImGearPDFAtom(StringTableTwo.GetString(1958999586)), procSet);
            streamDict.PutName(new ImGearPDFAtom(StringTableTwo.GetString(1958999585)), false, new ImGearPDFAtom(EngineStrings.GetString(1958999585)));
            // Bounding box order is left, bottom, right, top, copied unchanged from rect in fixed
            // units.
            ImGearPDFBasArray boundingBox = new ImGearPDFBasArray(document, false, 4u);
            boundingBox.PutFixed(0, false, rect.Left);
            boundingBox.PutFixed(1, false, rect.Bottom);
            boundingBox.PutFixed(2, false, rect.Right);
            boundingBox.PutFixed(3, false, rect.Top);
            streamDict.Put(new ImGearPDFAtom(QuaternaryStrings.Lookup(1958999597)), boundingBox);
            streamDict.PutInt(new ImGearPDFAtom(QuaternaryStrings.Lookup(1958999596)), false, 1);
            // Flushed after the dictionary entries are set and before the form is built from that
            // dictionary.
            stream.Flush();
            ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix();
            // Only A and D are set to 1, giving a scale of one. The other fields keep whatever a
            // new matrix holds.
            matrix.A = matrix.D = ImGearPDF.DoubleToFixed(1d);
            ImGearPDEForm form = new ImGearPDEForm(streamDict, resources, matrix);
            // An image is attempted only when a page is supplied. CreateImage also returns null
            // for pages that are not RGB, and in both cases the raw data stream stays the
            // appearance.
            ImGearPDEImage image = page != null ? CreateImage(page, rect) : null;
            if (image != null)
            {
                // Adds the image to the form's content and asks the content to produce its stream
                // and resource dictionaries through the two ref arguments. The generated stream
                // dictionary then becomes the appearance object.
                ImGearPDEContent content = form.GetContent();
                content.AddElement(2147483646, image);
                ImGearPDFBasDict contentStream = null;
                ImGearPDFBasDict contentResources = null;
                content.CreateStreamDictionaries(document, ref contentStream, ref contentResources);
                appearance = contentStream;
                form = new ImGearPDEForm(contentStream, contentResources, matrix);
            }
            // The appearance is stored under one key of the appearance dictionary, and that
            // dictionary is stored on the annotation, replacing any earlier entry under that key.
            appearances.Put(new ImGearPDFAtom(PathStrings.GetText(1958999599)), appearance);
            annotationDict.Put(new ImGearPDFAtom(QuaternaryStrings.Lookup(1958999587)), appearances);
        }

        /// <summary>
        /// Maps an icon code to a name from the string tables. Codes 1, 3, 6 and 8 have their own
        /// names; every other code, including 0 and negatives, gets the default name.
        /// </summary>
        private string GetIconName(int value)
        {
            switch (value)
            {
                case 1:
                    return PrimaryStrings.Lookup(1958999589);
                case 3:
                    return EngineStrings.GetString(1958999584);
                case 6:
                    return PrimaryStrings.Lookup(1958999588);
                case 8:
                    return SecondaryStrings.Lookup(1958999587);
                default:
                    return SecondaryStrings.Lookup(1958999593);
            }
        }

        /// <summary>
        /// Adds a transparency state only when opacity is below 255. The alpha is opacity / 255;
        /// for example, 128 gives about 0.502. The same alpha is written to two fixed entries next
        /// to a name entry and a false boolean. A one-entry states dictionary is then put into
        /// resources, replacing any earlier value under that key, and a fragment from the string
        /// table is appended to the content string.
        /// </summary>
        private void AddOpacityState(ref string content, int opacity, ImGearPDFBasDict resources)
        {
            // Opacity 255, or any larger value, leaves both content and resources untouched.
            if (opacity < 255)
            {
                double alpha = opacity / 255d;
                ImGearPDFBasDict state = new ImGearPDFBasDict(document, false, 1u);
                state.PutName(new ImGearPDFAtom(PathStrings.GetText(1958999598)), false, new ImGearPDFAtom(StringTableThree.GetString(1958999596)));
                state.PutFixed(new ImGearPDFAtom(PathStrings.GetText(1958999597)), false, ImGearPDF.DoubleToFixed(alpha));
                state.PutFixed(new ImGearPDFAtom(StringTableTwo.GetString(1958999584)), false, ImGearPDF.DoubleToFixed(alpha));
                state.PutBool(new ImGearPDFAtom(SecondaryStrings.Lookup(1958999586)), false, false);
                ImGearPDFBasDict states = new ImGearPDFBasDict(document, false, 1u);
                states.Put(new ImGearPDFAtom(StringTableOne.GetString(1958999585)), state);
                resources.Put(new ImGearPDFAtom(StringTableTwo.GetString(1958999591)), states);
                states.Dispose();
                content = content + TertiaryStrings.Lookup(1958999597);
            }
        }

        /// <summary>
        /// Appends a fill-color fragment. A null color appends nothing. Formatting uses the
        /// invariant culture, so the decimal separator in the content stream is always a period
        /// whatever the user's locale.
        /// </summary>
        private void AppendFillColor(ref string content, ImGearARTXMLrgb color)
        {
            if (color == null)
            {
                return;
            }
            // Equal components take a one-operand fragment; for example, (51, 51, 51) writes 0.2
            // once. Otherwise three operands are written, so (255, 0, 0) gives 1, 0, 0.
            if (color.Red == color.Green && color.Green == color.Blue)
            {
                content = content + string.Format(CultureInfo.InvariantCulture, StringTableOne.GetString(1958999584), color.Red / 255d);
                return;
            }
            content = content + string.Format(CultureInfo.InvariantCulture, TertiaryStrings.Lookup(1958999596), color.Red / 255d, color.Green / 255d, color.Blue / 255d);
        }

        /// <summary>
        /// Appends stroke settings for a line: color, then width, then dash pattern. The color uses
        /// the one-operand or three-operand fragment as AppendFillColor does.
        /// </summary>
        private void AppendLineStyle(ref string content, ImGearARTXMLline line)
        {
            // With no line or no color, two fixed fragments are appended, and width and dashes are
            // skipped entirely.
            if (line == null || line.Color == null)
            {
                content = content + string.Format(PrimaryStrings.Lookup(1958999611), new object[0]);
                content = content + string.Format(StringTableThree.GetString(1958999587), new object[0]);
                return;
            }
            if (line.Color.Red == line.Color.Green && line.Color.Green == line.Color.Blue)
            {
                content = content + string.Format(CultureInfo.InvariantCulture, PrimaryStrings.Lookup(1958999610), line.Color.Red / 255d);
            }
            else
            {
                content = content + string.Format(CultureInfo.InvariantCulture, EngineStrings.GetString(1958999591), line.Color.Red / 255d, line.Color.Green / 255d, line.Color.Blue / 255d);
            }
            // Width 1 adds no width fragment. Any other value, including 0, is formatted into a
            // fragment from the string table.
            if (line.Width != 1)
            {
                content = content + string.Format(QuaternaryStrings.Lookup(1958999586), line.Width);
            }
            // Style codes without a pattern (0 or unknown) return null, and no dash fragments are
            // written.
            float[] dashes = GetDashPattern(line.Style);
            if (dashes == null || dashes.Length == 0)
            {
                return;
            }
            // Writes an opening fragment, then each dash length truncated to int, then a closing
            // fragment. Style 3, for example, emits 3, 1, 1, 1.
            content = content + string.Format(StringTableOne.GetString(1958999591), new object[0]);
            for (int i = 0; i < dashes.Length; i++)
            {
                int dash = (int)dashes[i];
                content = content + string.Format(PrimaryStrings.Lookup(1958999609), dash);
            }
            content = content + string.Format(TertiaryStrings.Lookup(1958999587), new object[0]);
        }

        /// <summary>
        /// Appends a rectangle inset by half the line width on every side, so the stroke stays
        /// inside rect. Example: left 0, bottom 0, width 100, height 50 with line width 2 gives
        /// origin (1, 1) and size 98 by 48. The inset rectangle is then closed with either a fill
        /// fragment or a stroke fragment.
        /// </summary>
        private void AppendRectangle(ref string content, double lineWidth, ImGearPDFFixedRect rect, bool fill)
        {
            content = content + string.Format(CultureInfo.InvariantCulture, TertiaryStrings.Lookup(1958999586),
                ImGearPDF.FixedToDouble(rect.Left) + lineWidth / 2d,
                ImGearPDF.FixedToDouble(rect.Bottom) + lineWidth / 2d,
                ImGearPDF.FixedToDouble(rect.Right - rect.Left) - lineWidth,
                ImGearPDF.FixedToDouble(rect.Top - rect.Bottom) - lineWidth);
            if (fill)
            {
                content = content + string.Format(QuaternaryStrings.Lookup(1958999585), new object[0]);
                return;
            }
            content = content + string.Format(EngineStrings.GetString(1958999590), new object[0]);
        }

        /// <summary>
        /// Draws an ellipse inscribed in rect as four cubic Bézier arcs. The path starts at top
        /// centre and runs through the right, bottom and left extremes back to top, then a closing
        /// fragment and a fill or stroke fragment follow. The extremes are pulled in by half the
        /// line width, but the control points use the full rect distances.
        /// </summary>
        private void AppendEllipse(ref string content, double lineWidth, ImGearPDFFixedRect rect, bool fill)
        {
            // The centre is computed in integer fixed units, so the halving truncates. For
            // example, Left 0 and Right 7 give centre 3.
            int centerX = (rect.Right - rect.Left) / 2 + rect.Left;
            int centerY = (rect.Top - rect.Bottom) / 2 + rect.Bottom;
            // kappa = 4(√2 − 1)/3 ≈ 0.5523 is the control-point distance, as a fraction of the
            // radius, that makes one cubic arc approximate a quarter ellipse.
            double kappa = (Math.Sqrt(2d) - 1d) * 4d / 3d;
            // Halved here, so every later use of lineWidth in this method is half the stroke
            // width.
            lineWidth /= 2d;

            double cx = ImGearPDF.FixedToDouble(centerX);
            double cy = ImGearPDF.FixedToDouble(centerY);
            // The four extreme points each move inward by half the stroke width, so the stroke
            // does not extend past rect.
            double top = ImGearPDF.FixedToDouble(rect.Top) - lineWidth;
            double right = ImGearPDF.FixedToDouble(rect.Right) - lineWidth;
            double bottom = ImGearPDF.FixedToDouble(rect.Bottom) + lineWidth;
            double left = ImGearPDF.FixedToDouble(rect.Left) + lineWidth;
            // Each control point is the centre plus the un-inset half-axis times kappa. With
            // centre x 50 and right 100, controlRight = 50 + 50 × 0.5523 ≈ 77.6.
            double controlRight = ImGearPDF.FixedToDouble(rect.Right - centerX) * kappa + cx;
            double controlLeft = cx - ImGearPDF.FixedToDouble(centerX - rect.Left) * kappa;
            double controlTop = ImGearPDF.FixedToDouble(rect.Top - centerY) * kappa + cy;
            double controlBottom = cy - ImGearPDF.FixedToDouble(centerY - rect.Bottom) * kappa;

            // Every fragment is formatted with the invariant culture, so coordinates are written
            // with a period as the decimal point.
            content = content + string.Format(CultureInfo.InvariantCulture, SecondaryStrings.Lookup(1958999585), cx, top);
            content = content + string.Format(CultureInfo.InvariantCulture, TertiaryStrings.Lookup(1958999585), controlRight, top, right, controlTop, right, cy);
            content = content + string.Format(CultureInfo.InvariantCulture, PrimaryStrings.Lookup(1958999608), right, controlBottom, controlRight, bottom, cx, bottom);
            content = content + string.Format(CultureInfo.InvariantCulture, StringTableTwo.GetString(1958999590), controlLeft, bottom, left, controlBottom, left, cy);
            content = content + string.Format(CultureInfo.InvariantCulture, StringTableOne.GetString(1958999590), left, controlTop, controlLeft, top, cx, top);
            content = content + string.Format(PathStrings.GetText(1958999596), new object[0]);
            // The closing fragment above is appended for both fill and stroke; only the painting
            // fragment differs.
            if (fill)
            {
                content = content + string.Format(StringTableThree.GetString(1958999586), new object[0]);
                return;
            }
            content = content + string.Format(SecondaryStrings.Lookup(1958999584), new object[0]);
        }

        /// <summary>
        /// Moves both ends of a line inward by lineWidth / sin(angle) / 2 along the line's
        /// direction. With width 2 and a 30° head, sin is 0.5, so each end moves 2 units. A null
        /// head leaves the points as they are.
        /// </summary>
        private void ShortenLine(ImGearDoublePoint start, ImGearDoublePoint end, double lineWidth, ImGearARTXMLhead head)
        {
            if (head == null)
            {
                return;
            }
            double pi = 3.1415926535;
            // Degrees to radians using a truncated pi literal.
            double angle = pi * head.Angle / 180d;
            double dx = end.X - start.X;
            double dy = end.Y - start.Y;
            double length = Math.Sqrt(Math.Pow(dx, 2d) + Math.Pow(dy, 2d));
            // A zero angle makes sin 0 and the offset infinite. Any non-zero-length line would
            // then get infinite coordinates.
            double offset = lineWidth / Math.Sin(angle) / 2d;
            // A zero-length line would divide by zero in the direction terms, so both points are
            // left unchanged in that case.
            if (length > 0d)
            {
                start.X += offset * dx / length;
                start.Y += offset * dy / length;
                end.X -= offset * dx / length;
                end.Y -= offset * dy / length;
            }
        }

        /// <summary>
        /// Appends an arrow head whose tip is at start and whose two wings reach back along the
        /// direction toward end. Each wing is the direction vector rotated by +angle or −angle,
        /// scaled to head.Length. Example: start (0, 0), end (10, 0), angle 30°, length 18 gives
        /// wings at about (15.59, 9) and (15.59, −9). rect is grown to include both wings.
        /// </summary>
        private void AppendArrowHead(ref string content, ImGearDoublePoint start, ImGearDoublePoint end, double lineWidth, ImGearPDFFixedRect rect, ImGearARTXMLhead head)
        {
            // When the head's ending name matches one looked-up name, nothing is drawn.
            // GetLineEndingName dereferences no head in that path, but head.Angle below does, so
            // head must be non-null past this check.
            ImGearPDFAtom ending = GetLineEndingName(head);
            if (ending.String == SecondaryStrings.Lookup(1958999591))
            {
                return;
            }
            double pi = 3.1415926535;
            // Same degrees-to-radians conversion as ShortenLine.
            double angle = pi * head.Angle / 180d;
            double dx = end.X - start.X;
            double dy = end.Y - start.Y;
            double length = Math.Sqrt(Math.Pow(dx, 2d) + Math.Pow(dy, 2d));

            // Standard 2D rotation of (dx, dy) by +angle; the second wing below uses −angle.
            double rotatedX = dx * Math.Cos(angle) - dy * Math.Sin(angle);
            double rotatedY = dx * Math.Sin(angle) + dy * Math.Cos(angle);
            double firstX = start.X;
            double firstY = start.Y;
            // For a zero-length line the wing stays at start, which avoids dividing by zero.
            if (length > 0d)
            {
                firstX += rotatedX * head.Length / length;
                firstY += rotatedY * head.Length / length;
            }
            // Each wing widens rect by lineWidth in every direction so the stroked head stays
            // inside the annotation rectangle.
            ExtendRect(rect, lineWidth, firstX, firstY);

            // Rotating by −angle mirrors the first wing about the line, which gives the symmetric
            // second wing.
            rotatedX = dx * Math.Cos(-angle) - dy * Math.Sin(-angle);
            rotatedY = dx * Math.Sin(-angle) + dy * Math.Cos(-angle);
            double secondX = start.X;
            double secondY = start.Y;
            if (length > 0d)
            {
                secondX += rotatedX * head.Length / length;
                secondY += rotatedY * head.Length / length;
            }
            ExtendRect(rect, lineWidth, secondX, secondY);

            // The path runs first wing → tip at start → second wing.
            content = content + string.Format(CultureInfo.InvariantCulture, SecondaryStrings.Lookup(1958999585), firstX, firstY);
            content = content + string.Format(CultureInfo.InvariantCulture, EngineStrings.GetString(1958999589), start.X, start.Y);
            content = content + string.Format(CultureInfo.InvariantCulture, StringTableTwo.GetString(1958999589), secondX, secondY);

            // One ending name gets one painting fragment and returns. A second name gets another
            // fragment. Any other name leaves the three points without a painting fragment.
            if (ending.String == StringTableTwo.GetString(1958999588))
            {
                content = content + string.Format(StringTableThree.GetString(1958999585), new object[0]);
                return;
            }
            if (ending.String == PrimaryStrings.Lookup(1958999614))
            {
                content = content + string.Format(SecondaryStrings.Lookup(1958999590), new object[0]);
            }
        }

        /// <summary>
        /// Grows rect in place so it contains the square of half-size margin centred on (x, y).
        /// Each side only moves outward; a point already inside the rect plus margin changes
        /// nothing.
        /// </summary>
        private void ExtendRect(ImGearPDFFixedRect rect, double margin, double x, double y)
        {
            rect.Left = Math.Min(rect.Left, ImGearPDF.DoubleToFixed(x - margin));
            rect.Bottom = Math.Min(rect.Bottom, ImGearPDF.DoubleToFixed(y - margin));
            rect.Right = Math.Max(rect.Right, ImGearPDF.DoubleToFixed(x + margin));
            rect.Top = Math.Max(rect.Top, ImGearPDF.DoubleToFixed(y + margin));
        }

        /// <summary>
        /// Lays out the runs as free text inside rect inset by lineWidth. Begin must come before
        /// the AddText calls and End after them; GetContent then appends to a starting string from
        /// the string table. Each run passes its text, font name, size, style and RGB color.
        /// </summary>
        private void AppendFreeText(ImGearPDFBasDict dict, ref string content, double lineWidth, ImGearPDFFixedRect rect, ArrayList runs, string fontResource)
        {
            // The layout object is disposed only on the normal path at the end; an exception in
            // between skips Dispose.
            FreeTextLayout layout = new FreeTextLayout(lineWidth, rect);
            layout.Begin();
            foreach (TextRun run in runs)
            {
                layout.AddText(document, dict, run.Text, run.Font.Name, run.Font.Size, run.Font.Style, run.TextColor.Red, run.TextColor.Green, run.TextColor.Blue);
            }
            layout.End();
            string text = TertiaryStrings.Lookup(1958999594);
            layout.GetContent(ref text);
            // Every occurrence of a fixed placeholder in the generated text is replaced by the
            // caller's font resource name before the text is appended to content.
            text = text.Replace(PathStrings.GetText(1958999586), fontResource);
            content = content + text;
            layout.Dispose();
        }

        /// <summary>
        /// Returns the dictionary's string under one key, or a fixed fallback from the string table
        /// when the key is absent. A value of any other type fails the cast with
        /// InvalidCastException. The value object is disposed after its text is read.
        /// </summary>
        private string GetDefaultFontString(ImGearPDFBasDict dict)
        {
            string result = QuaternaryStrings.Lookup(1958999594);
            if (dict.Known(new ImGearPDFAtom(StringTableOne.GetString(1958999589))))
            {
                ImGearPDFBasObj value = dict.Get(new ImGearPDFAtom(StringTableOne.GetString(1958999589)));
                result = ((ImGearPDFBasString)value).Value;
                value.Dispose();
            }
            return result;
        }

        private void SetDefaultFontString(ImGearPDFBasDict dict, string value)
        {
            ImGearPDFBasString basString = new ImGearPDFBasString(document, false, value);
            dict.Put(new ImGearPDFAtom(StringTableOne.GetString(1958999589)), basString);
            basString.Dispose();
        }

        /// <summary>
        /// Converts a fixed opacity in the dictionary to a 0–255 integer, or 255 when the key is
        /// absent. The multiply truncates: 0.5 gives 127 and 1.0 gives 255. Values above 1 are
        /// clamped to 255.
        /// </summary>
        private int GetOpacity(ImGearPDFBasDict dict)
        {
            int opacity = 255;
            if (dict.Known(new ImGearPDFAtom(QuaternaryStrings.Lookup(1958999590))))
            {
                ImGearPDFBasObj value = dict.Get(new ImGearPDFAtom(QuaternaryStrings.Lookup(1958999590)));
                // The stored value must be a fixed number; any other type throws
                // InvalidCastException at the cast.
                opacity = (int)(255d * ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)value).Value));
                if (opacity > 255)
                {
                    opacity = 255;
                }
                value.Dispose();
            }
            return opacity;
        }

        /// <summary>
        /// Stores opacity / 255 as a fixed value; 128 becomes about 0.502. It is the inverse of
        /// GetOpacity apart from truncation, so 128 reads back as 128 only if the fixed rounding
        /// lands at or above 128/255.
        /// </summary>
        private void SetOpacity(ImGearPDFBasDict dict, int opacity)
        {
            dict.PutFixed(new ImGearPDFAtom(TertiaryStrings.Lookup(1958999591)), false, ImGearPDF.DoubleToFixed(opacity / 255d));
        }

        private float Square(float value)
        {
            return value * value;
        }

        /// <summary>
        /// Determinant of the upper-left 3×3 block of a 16-element matrix stored in rows of four:
        /// elements 0–2, 4–6 and 8–10. It expands along the first column (m[0], m[4], m[8]) with
        /// cofactor signs +, −, +.
        /// </summary>
        private float Determinant(float[] m)
        {
            float minor0 = m[5] * m[10] - m[6] * m[9];
            float minor1 = m[1] * m[10] - m[2] * m[9];
            float minor2 = m[1] * m[6] - m[2] * m[5];
            return m[0] * minor0 - m[4] * minor1 + m[8] * minor2;
        }

        /// <summary>
        /// Inverts an affine 4×4 matrix. The 3×3 block is inverted from its adjugate divided by the
        /// determinant. The translation in elements 12–14 is negated and multiplied through the
        /// inverted block, and the last column is fixed to 0, 0, 0, 1. Example: the identity with
        /// translation (1, 2, 3) returns the identity with translation (−1, −2, −3). A zero
        /// determinant gives infinite or NaN entries rather than an exception, since float division
        /// does not throw.
        /// </summary>
        private float[] InvertMatrix(float[] m)
        {
            float determinant = Determinant(m);
            float[] result = new float[16];
            result[0] = (m[5] * m[10] - m[6] * m[9]) / determinant;
            result[1] = -(m[1] * m[10] - m[2] * m[9]) / determinant;
            result[2] = (m[1] * m[6] - m[2] * m[5]) / determinant;
            result[3] = 0f;
            result[4] = -(m[4] * m[10] - m[6] * m[8]) / determinant;
            result[5] = (m[0] * m[10] - m[2] * m[8]) / determinant;
            result[6] = -(m[0] * m[6] - m[2] * m[4]) / determinant;
            result[7] = 0f;
            result[8] = (m[4] * m[9] - m[5] * m[8]) / determinant;
            result[9] = -(m[0] * m[9] - m[1] * m[8]) / determinant;
            result[10] = (m[0] * m[5] - m[1] * m[4]) / determinant;
            result[11] = 0f;
            // Each translation entry is minus the dot product of the original translation with a
            // column of the already computed inverse block, so elements 0–10 must be filled first.
            result[12] = -(m[12] * result[0] + m[13] * result[4] + m[14] * result[8]);
            result[13] = -(m[12] * result[1] + m[13] * result[5] + m[14] * result[9]);
            result[14] = -(m[12] * result[2] + m[13] * result[6] + m[14] * result[10]);
            result[15] = 1f;
            return result;
        }

        /// <summary>
        /// Builds a text description of every usable view in the stream's dictionary. Each view
        /// contributes its name, the 16 entries of its inverted camera matrix, and the given
        /// color's four components, joined by fixed separators. Without a dictionary, or without
        /// the required key, only the starting text is returned.
        /// </summary>
        private string DescribeViews(ImGearPDFBasStream stream, IImGearRGBQuad color)
        {
            string description = StringTableOne.GetString(1958999588);
            ImGearPDFBasDict streamDict = stream.Dict;
            if (streamDict == null)
            {
                return description;
            }
            if (!streamDict.Known(new ImGearPDFAtom(QuaternaryStrings.Lookup(1958999589))))
            {
                return description;
            }
            // The array is read and each element cast to a dictionary. Views missing either
            // required key, or whose value array does not hold exactly 12 numbers, are skipped.
            ImGearPDFBasArray views = (ImGearPDFBasArray)streamDict.Get(new ImGearPDFAtom(StringTableThree.GetString(1958999584)));
            for (int viewIndex = 0; viewIndex < views.Length; viewIndex++)
            {
                ImGearPDFBasDict view = (ImGearPDFBasDict)views.Get((uint)viewIndex);
                if (!view.Known(new ImGearPDFAtom(SecondaryStrings.Lookup(1958999611))))
                {
                    continue;
                }
                if (!view.Known(new ImGearPDFAtom(StringTableTwo.GetString(1958999611))))
                {
                    continue;
                }
                ImGearPDFBasString name = (ImGearPDFBasString)view.Get(new ImGearPDFAtom(PathStrings.GetText(1958999585)));
                ImGearPDFBasArray values = (ImGearPDFBasArray)view.Get(new ImGearPDFAtom(StringTableOne.GetString(1958999611)));
                if (values.Length != 12)
                {
                    continue;
                }
                description = description + name.Value + StringTableTwo.GetString(1958999610);
                // Expands the 12 stored values into a 4×4 matrix with a final 1 in element 15.
                float[] matrix = new float[16];
                matrix[15] = 1f;
                int target = 0;
                // Target skips every fourth slot. Sources 0–2 land in 0–2, 3–5 in 4–6, 6–8 in 8–10
                // and 9–11 in 12–14, leaving 3, 7 and 11 at zero.
                for (int source = 0; source < 12; source++)
                {
                    ImGearPDFBasFixed element = (ImGearPDFBasFixed)values.Get((uint)source);
                    matrix[target] = (float)ImGearPDF.FixedToDouble(element.Value);
                    if ((source + 1) % 3 == 0)
                    {
                        target++;
                    }
                    target++;
                }
                // Negating rows 0 and 2 undoes the negation CreateViewDict applies to the same
                // rows when writing, so reading and writing round-trip.
                for (int i = 0; i < 3; i++)
                {
                    matrix[i] = -matrix[i];
                    matrix[i + 8] = -matrix[i + 8];
                }
                // The description carries the inverse of the stored matrix, mirroring
                // CreateViewDict, which stores values taken from an inverted view matrix.
                matrix = InvertMatrix(matrix);
                foreach (float value in matrix)
                {
                    description = description + value.ToString(CultureInfo.InvariantCulture) + StringTableOne.GetString(1958999610);
                }
                // Color components are appended in the order Red, Green, Blue, Reserved, using the
                // default integer formatting.
                description = description + color.Red + PrimaryStrings.Lookup(1958999613) + color.Green + SecondaryStrings.Lookup(1958999610) + color.Blue + EngineStrings.GetString(1958999588) + color.Reserved + PrimaryStrings.Lookup(1958999612);
            }
            return description;
        }

        /// <summary>
        /// Reads a background color from a nested settings dictionary when one is present.
        /// Otherwise color is left unchanged.
        /// </summary>
        private void ReadBackgroundColor(ImGearPDFBasDict dict, IImGearRGBQuad color)
        {
            if (dict.Known(new ImGearPDFAtom(QuaternaryStrings.Lookup(1958999588))))
            {
                ImGearPDFBasDict settings = (ImGearPDFBasDict)dict.Get(new ImGearPDFAtom(QuaternaryStrings.Lookup(1958999588)));
                ReadBackgroundFromDict(settings, color);
            }
        }

        /// <summary>
        /// Fills color from a background entry only if every check passes. The entry must be
        /// present. When it carries a type value, that value must equal one expected string. It
        /// must also hold exactly three numbers. Each component is scaled by 255 and truncated, so
        /// 0.5 becomes 127. Reserved is set to 255 only on success; any failed check leaves color
        /// as it was.
        /// </summary>
        private void ReadBackgroundFromDict(ImGearPDFBasDict dict, IImGearRGBQuad color)
        {
            if (!dict.Known(new ImGearPDFAtom(PathStrings.GetText(1958999584))))
            {
                return;
            }
            ImGearPDFBasDict background = (ImGearPDFBasDict)dict.Get(new ImGearPDFAtom(SecondaryStrings.Lookup(1958999609)));
            // The type entry is optional; only a present value that differs from the expected one
            // stops the read.
            if (background.Known(new ImGearPDFAtom(StringTableTwo.GetString(1958999609))))
            {
                ImGearPDFBasString type = (ImGearPDFBasString)background.Get(new ImGearPDFAtom(StringTableTwo.GetString(1958999609)));
                if (type.Value != StringTableTwo.GetString(1958999608))
                {
                    return;
                }
            }
            // The same three-value array format that CreateBackground writes.
            if (!background.Known(new ImGearPDFAtom(SecondaryStrings.Lookup(1958999608))))
            {
                return;
            }
            ImGearPDFBasArray values = (ImGearPDFBasArray)background.Get(new ImGearPDFAtom(PrimaryStrings.Lookup(1958999603)));
            if (values.Length != 3)
            {
                return;
            }
            ImGearPDFBasFixed red = (ImGearPDFBasFixed)values.Get(0u);
            ImGearPDFBasFixed green = (ImGearPDFBasFixed)values.Get(1u);
            ImGearPDFBasFixed blue = (ImGearPDFBasFixed)values.Get(2u);
            // A component above 1 overflows the unchecked byte cast instead of clamping.
            color.Red = (byte)(255d * ImGearPDF.FixedToDouble(red.Value));
            color.Green = (byte)(255d * ImGearPDF.FixedToDouble(green.Value));
            color.Blue = (byte)(255d * ImGearPDF.FixedToDouble(blue.Value));
            color.Reserved = 255;
        }

        /// <summary>
        /// Wraps raw data in a PDF stream, tags its dictionary with two name entries and, when
        /// available, an array of view dictionaries, then stores the stream in dict.
        /// </summary>
        private void SetVectorStream(ImGearPDFBasDict dict, byte[] data, ImGearVectorData vectorData)
        {
            ImGearPDFStream stream = new ImGearPDFStream(data);
            ImGearPDFBasStream basStream = new ImGearPDFBasStream(document, stream);
            ImGearPDFBasDict streamDict = basStream.Dict;
            if (streamDict != null)
            {
                streamDict.PutName(new ImGearPDFAtom(SecondaryStrings.Lookup(1958999615)), false, new ImGearPDFAtom(TertiaryStrings.Lookup(1958999590)));
                streamDict.PutName(new ImGearPDFAtom(SecondaryStrings.Lookup(1958999614)), false, new ImGearPDFAtom(TertiaryStrings.Lookup(1958999589)));
                ImGearPDFBasArray views = CreateViewArray(vectorData);
                if (views != null)
                {
                    streamDict.Put(new ImGearPDFAtom(TertiaryStrings.Lookup(1958999588)), views);
                }
            }
            // The stream is stored even when it has no dictionary to tag.
            dict.Put(new ImGearPDFAtom(StringTableThree.GetString(1958999599)), basStream);
        }

        /// <summary>
        /// Adds a four-entry dictionary of fixed name pairs to dict under one key, replacing any
        /// earlier value.
        /// </summary>
        private void AddDisplayDefaults(ImGearPDFBasDict dict)
        {
            ImGearPDFBasDict defaults = new ImGearPDFBasDict(document, false, 4u);
            defaults.PutName(new ImGearPDFAtom(SecondaryStrings.Lookup(1958999613)), false, new ImGearPDFAtom(TertiaryStrings.Lookup(1958999611)));
            defaults.PutName(new ImGearPDFAtom(SecondaryStrings.Lookup(1958999586)), false, new ImGearPDFAtom(TertiaryStrings.Lookup(1958999610)));
            defaults.PutName(new ImGearPDFAtom(SecondaryStrings.Lookup(1958999612)), false, new ImGearPDFAtom(TertiaryStrings.Lookup(1958999609)));
            defaults.PutName(new ImGearPDFAtom(SecondaryStrings.Lookup(1958999603)), false, new ImGearPDFAtom(TertiaryStrings.Lookup(1958999608)));
            dict.Put(new ImGearPDFAtom(SecondaryStrings.Lookup(1958999602)), defaults);
        }

        /// <summary>
        /// Writes the active view of the vector data, with a background built from that view's
        /// color, into dict under one key.
        /// </summary>
        private void SetActiveView(ImGearPDFBasDict dict, ImGearVectorData vectorData)
        {
            ImGearVectorView view = vectorData.GetView(vectorData.ActiveViewIndex);
            ImGearPDFBasDict viewDict = CreateViewDict(view);
            if (viewDict == null)
            {
                return;
            }
            ImGearPDFBasDict background = CreateBackground(viewDict, view);
            if (background != null)
            {
                viewDict.Put(new ImGearPDFAtom(TertiaryStrings.Lookup(1958999615)), background);
            }
            dict.Put(new ImGearPDFAtom(StringTableThree.GetString(1958999591)), viewDict);
        }

        /// <summary>
        /// Builds a background dictionary from the view's background color. Each channel becomes
        /// channel / 255 in fixed form, in the red, green, blue order that ReadBackgroundFromDict
        /// reads back, next to three fixed name entries.
        /// </summary>
        private ImGearPDFBasDict CreateBackground(ImGearPDFBasDict viewDict, ImGearVectorView view)
        {
            ImGearPDFBasDict background = new ImGearPDFBasDict(document, false, 4u);
            ImGearVectorColor color = view.GetBkGnd();
            ImGearPDFBasArray values = new ImGearPDFBasArray(document, false, 3u);
            ImGearPDFBasFixed red = new ImGearPDFBasFixed(document, false, ImGearPDF.DoubleToFixed(color.m_r / 255d));
            ImGearPDFBasFixed green = new ImGearPDFBasFixed(document, false, ImGearPDF.DoubleToFixed(color.m_g / 255d));
            ImGearPDFBasFixed blue = new ImGearPDFBasFixed(document, false, ImGearPDF.DoubleToFixed(color.m_b / 255d));
            values.Put(0, red);
            values.Put(1, green);
            values.Put(2, blue);
            background.PutName(new ImGearPDFAtom(PrimaryStrings.Lookup(1958999602)), false, new ImGearPDFAtom(StringTableOne.GetString(1958999609)));
            background.PutName(new ImGearPDFAtom(PrimaryStrings.Lookup(1958999601)), false, new ImGearPDFAtom(StringTableOne.GetString(1958999608)));
            background.PutName(new ImGearPDFAtom(PrimaryStrings.Lookup(1958999600)), false, new ImGearPDFAtom(StringTableOne.GetString(1958999615)));
            background.Put(new ImGearPDFAtom(PrimaryStrings.Lookup(1958999603)), values);
            return background;
        }

        /// <summary>
        /// Converts a view to a dictionary. The view's name is stored both as a string and as a
        /// name. The inverted view matrix supplies a distance and 12 camera values.
        /// </summary>
        private ImGearPDFBasDict CreateViewDict(ImGearVectorView view)
        {
            string name = view.GetName();
            float[] matrix = view.GetMatrix();
            matrix = InvertMatrix(matrix);
            // Distance is the length of the inverse's translation, truncated to int. Translation
            // (3, 4, 0) gives 5, and (1, 1, 1) gives 1.
            int distance = (int)Math.Sqrt(Square(matrix[12]) + Square(matrix[13]) + Square(matrix[14]));
            ImGearPDFBasDict viewDict = new ImGearPDFBasDict(document, false, 5u);
            ImGearPDFBasString nameString = new ImGearPDFBasString(document, false, name);
            viewDict.Put(new ImGearPDFAtom(StringTableThree.GetString(1958999590)), nameString);
            // The name is used as a PDF name atom, so it must be accepted by the atom constructor.
            viewDict.PutName(new ImGearPDFAtom(StringTableThree.GetString(1958999589)), false, new ImGearPDFAtom(name));
            viewDict.PutName(new ImGearPDFAtom(EngineStrings.GetString(1958999611)), false, new ImGearPDFAtom(PathStrings.GetText(1958999591)));
            viewDict.PutInt(new ImGearPDFAtom(EngineStrings.GetString(1958999610)), false, distance);
            ImGearPDFBasArray values = new ImGearPDFBasArray(document, false, 12u);
            // Writes rows 0, 1, 2 and the translation, three values each, into indices 0–11. Rows
            // 0 and 2 are negated, which DescribeViews undoes when it reads them back.
            for (int i = 0; i < 3; i++)
            {
                values.PutFixed(i, false, ImGearPDF.DoubleToFixed(-matrix[i]));
                values.PutFixed(i + 3, false, ImGearPDF.DoubleToFixed(matrix[i + 4]));
                values.PutFixed(i + 6, false, ImGearPDF.DoubleToFixed(-matrix[i + 8]));
                values.PutFixed(i + 9, false, ImGearPDF.DoubleToFixed(matrix[i + 12]));
            }
            viewDict.Put(new ImGearPDFAtom(PathStrings.GetText(1958999590)), values);
            return viewDict;
        }

        /// <summary>
        /// Creates an array with one slot per view and places each view's dictionary at its own
        /// index.
        /// </summary>
        private ImGearPDFBasArray CreateViewArray(ImGearVectorData vectorData)
        {
            ImGearPDFBasArray views = new ImGearPDFBasArray(document, false, (uint)vectorData.ViewCount);
            for (int i = 0; i < vectorData.ViewCount; i++)
            {
                ImGearVectorView view = vectorData.GetView(i);
                ImGearPDFBasDict viewDict = CreateViewDict(view);
                if (viewDict != null)
                {
                    views.Put(i, viewDict);
                }
            }
            return views;
        }

        /// <summary>
        /// Copies the DIB into one tightly packed buffer of width × 3 bytes per row with no
        /// padding. A 10 × 2 image gives 60 bytes. Each raster row must hold at least that many
        /// bytes from its offset, or Array.Copy throws.
        /// </summary>
        private byte[] GetRgbBytes(ImGearPage page)
        {
            ImGearDIB dib = page.DIB;
            // Three bytes per pixel; CreateImage calls this only after checking that the color
            // space is RGB.
            int rowSize = dib.Width * 3;
            byte[] data = new byte[rowSize * dib.Height];
            for (int y = 0; y < dib.Height; y++)
            {
                ImGearArrayRef row = dib.GetRaster(y);
                // Rows are copied top to bottom in DIB order, each starting at y × rowSize in the
                // output.
                Array.Copy((byte[])row.Content, row.Offset, data, y * rowSize, rowSize);
            }
            return data;
        }

        /// <summary>
        /// Builds an embedded image from the page's pixels sized to fill rect. Only RGB pages are
        /// accepted; others yield null, and SetImageAppearance then keeps its raw stream.
        /// </summary>
        private ImGearPDEImage CreateImage(ImGearPage page, ImGearPDFFixedRect rect)
        {
            ImGearDIB dib = page.DIB;
            ImGearColorSpace colorSpace = dib.ColorSpace;
            // The check runs before any pixel copy, so non-RGB pages cost nothing.
            if (colorSpace.Value != ImGearColorSpaceIDs.RGB)
            {
                return null;
            }
            byte[] data = GetRgbBytes(page);
            if (data == null)
            {
                return null;
            }
            // The color space and both filter names come from the string tables. The filters are
            // applied in the order they are added.
            ImGearPDEColorSpace pdeColorSpace = new ImGearPDEColorSpace(new ImGearPDFAtom(StringTableThree.GetString(1958999588)));
            ImGearPDEFilterSpec firstFilter = new ImGearPDEFilterSpec();
            firstFilter.Name = new ImGearPDFAtom(EngineStrings.GetString(1958999609));
            ImGearPDEFilterArray filters = new ImGearPDEFilterArray();
            filters.AddSpec(firstFilter);
            ImGearPDEFilterSpec secondFilter = new ImGearPDEFilterSpec();
            secondFilter.Name = new ImGearPDFAtom(SecondaryStrings.Lookup(1958999601));
            filters.AddSpec(secondFilter);
            // Width, height and 8 bits per component describe the packed buffer that GetRgbBytes
            // produced.
            ImGearPDEImageAttrs attributes = new ImGearPDEImageAttrs();
            attributes.Flags = ImGearPDEImageAttrFlags.EXTERNAL;
            attributes.Width = dib.Width;
            attributes.Height = dib.Height;
            attributes.BitsPerComponent = 8;
            // A and D scale the image to the rect's width and height, and H and V move it to the
            // rect's bottom-left corner, all in fixed units.
            ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix();
            matrix.A = rect.Right - rect.Left;
            matrix.D = rect.Top - rect.Bottom;
            matrix.H = rect.Left;
            matrix.V = rect.Bottom;
            return new ImGearPDEImage(attributes, matrix, ImGearPDEImageDataFlags.DECODED, pdeColorSpace, null, filters, null, data);
        }

        /// <summary>
        /// Reads an integer rotation from dict and converts it to an orientation mode, defaulting
        /// to TOP_LEFT when the key is absent. The value passes through the Rotation enum, so only
        /// 90, 180 and 270 map to something other than TOP_LEFT.
        /// </summary>
        private int GetRotationMode(ImGearPDFBasDict dict)
        {
            int mode = (int)ImGearOrientationModes.TOP_LEFT;
            if (!dict.Known(new ImGearPDFAtom(StringTableThree.GetString(1958999611))))
            {
                return mode;
            }
            ImGearPDFBasObj value = dict.Get(new ImGearPDFAtom(StringTableThree.GetString(1958999611)));
            // The stored value must be an integer object; another type throws InvalidCastException
            // here.
            mode = (int)PageRotationHelper.ToOrientationMode(((ImGearPDFBasInt)value).Value, false);
            value.Dispose();
            return mode;
        }

        /// <summary>
        /// Converts an orientation mode to a rotation angle and stores it only when it is positive.
        /// </summary>
        private void SetRotationFromMode(ImGearPDFBasDict dict, int mode)
        {
            int rotation = (int)PageRotationHelper.ToRotationValue(mode, false);
            // TOP_LEFT and any mode ToRotationValue does not recognise give 0 and write nothing,
            // so an earlier value stays in place.
            if (rotation > 0)
            {
                dict.PutInt(new ImGearPDFAtom(PrimaryStrings.Lookup(1958999607)), false, rotation);
            }
        }

        /// <summary>
        /// Writes the rotation's numeric value, in degrees, under a looked-up key, except for
        /// Degrees0.
        /// </summary>
        private void PutRotation(ImGearPDFBasDict dict, Rotation rotation)
        {
            if (rotation == Rotation.Degrees0)
            {
                return;
            }
            dict.PutInt(new ImGearPDFAtom(StringTableTwo.GetString(1958999615)), false, (int)rotation);
        }

        /// <summary>
        /// Reads a three-component interior color as fixed values from 0 to 1, scaling each by 255
        /// with truncation. It returns null when the key is absent. Reserved is set to 0.
        /// </summary>
        private ImGearARTXMLrgb GetInteriorColor(ImGearPDFBasDict dict)
        {
            if (!dict.Known(new ImGearPDFAtom(StringTableTwo.GetString(1958999614))))
            {
                return null;
            }
            ImGearPDFBasArray values = (ImGearPDFBasArray)dict.Get(new ImGearPDFAtom(QuaternaryStrings.Lookup(1958999611)));
            ImGearARTXMLrgb color = new ImGearARTXMLrgb();
            color.Red = (byte)(255d * ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)values.Get(0u)).Value));
            color.Green = (byte)(255d * ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)values.Get(1u)).Value));
            color.Blue = (byte)(255d * ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)values.Get(2u)).Value));
            color.Reserved = 0;
            return color;
        }

        /// <summary>
        /// Same conversion as GetInteriorColor for the other color key. A dictionary whose array
        /// holds fewer than three numbers cannot give a color.
        /// </summary>
        private ImGearARTXMLrgb GetColor(ImGearPDFBasDict dict)
        {
            if (!dict.Known(new ImGearPDFAtom(StringTableOne.GetString(1958999614))))
            {
                return null;
            }
            ImGearPDFBasArray values = (ImGearPDFBasArray)dict.Get(new ImGearPDFAtom(PathStrings.GetText(1958999589)));
            ImGearARTXMLrgb color = new ImGearARTXMLrgb();
            color.Red = (byte)(255d * ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)values.Get(0u)).Value));
            color.Green = (byte)(255d * ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)values.Get(1u)).Value));
            color.Blue = (byte)(255d * ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)values.Get(2u)).Value));
            color.Reserved = 0;
            return color;
        }

        /// <summary>
        /// Writes the color as three fixed values, channel / 255. A null color writes nothing and
        /// leaves any existing entry.
        /// </summary>
        private void SetInteriorColor(ImGearPDFBasDict dict, ImGearARTXMLrgb color)
        {
            if (color == null)
            {
                return;
            }
            ImGearPDFBasArray values = new ImGearPDFBasArray(document, false, 3u);
            values.PutFixed(0, false, ImGearPDF.DoubleToFixed(color.Red / 255d));
            values.PutFixed(1, false, ImGearPDF.DoubleToFixed(color.Green / 255d));
            values.PutFixed(2, false, ImGearPDF.DoubleToFixed(color.Blue / 255d));
            dict.Put(new ImGearPDFAtom(StringTableTwo.GetString(1958999614)), values);
            values.Dispose();
        }

        /// <summary>
        /// Same as SetInteriorColor for the plain color key; the array is disposed once the
        /// dictionary holds it.
        /// </summary>
        private void SetColor(ImGearPDFBasDict dict, ImGearARTXMLrgb color)
        {
            if (color == null)
            {
                return;
            }
            ImGearPDFBasArray values = new ImGearPDFBasArray(document, false, 3u);
            values.PutFixed(0, false, ImGearPDF.DoubleToFixed(color.Red / 255d));
            values.PutFixed(1, false, ImGearPDF.DoubleToFixed(color.Green / 255d));
            values.PutFixed(2, false, ImGearPDF.DoubleToFixed(color.Blue / 255d));
            dict.Put(new ImGearPDFAtom(StringTableOne.GetString(1958999614)), values);
            values.Dispose();
        }

        /// <summary>
        /// Updates line from the border-style entry of dict. The width is rounded to int, and a
        /// zero width clears the color. When the style name matches one value, the dash array is
        /// matched against a fixed table of patterns and the matching style code is stored.
        /// Unmatched patterns leave Style as it was.
        /// </summary>
        private void ReadBorderStyle(ImGearPDFBasDict dict, ImGearARTXMLline line)
        {
            if (!dict.Known(new ImGearPDFAtom(EngineStrings.GetString(1958999608))))
            {
                return;
            }
            ImGearPDFBasObj borderObject = dict.Get(new ImGearPDFAtom(SecondaryStrings.Lookup(1958999600)));
            // A border entry that is not a dictionary is ignored but still disposed below.
            if (borderObject is ImGearPDFBasDict)
            {
                ImGearPDFBasDict border = (ImGearPDFBasDict)borderObject;
                if (border.Known(new ImGearPDFAtom(PathStrings.GetText(1958999588))))
                {
                    ImGearPDFBasObj widthObject = border.Get(new ImGearPDFAtom(PathStrings.GetText(1958999588)));
                    // Rounding means a width of 0.4 reads as 0 and clears the color.
                    // SetBorderStyle writes zero width for a null color, so that state
                    // round-trips.
                    int width = ImGearPDF.FixedRoundToInt(((ImGearPDFBasFixed)widthObject).Value);
                    if (width == 0)
                    {
                        line.Color = null;
                    }
                    line.Width = width;
                    widthObject.Dispose();
                }
                if (border.Known(new ImGearPDFAtom(TertiaryStrings.Lookup(1958999614))))
                {
                    // Dash arrays are only examined for one particular style name; any other style
                    // leaves Style unchanged.
                    ImGearPDFBasObj styleObject = border.Get(new ImGearPDFAtom(StringTableOne.GetString(1958999613)));
                    if (((ImGearPDFBasName)styleObject).Value.String == PrimaryStrings.Lookup(1958999606))
                    {
                        ImGearPDFBasObj dashObject = border.Get(new ImGearPDFAtom(StringTableThree.GetString(1958999610)));
                        ImGearPDFBasArray dashes = (ImGearPDFBasArray)dashObject;
                        // Dash values are truncated to int before comparison, so 3.7 counts as 3.
                        // Two-element patterns map to style codes 1, 2, 5, 6 and 7, the inverse of
                        // GetDashPattern.
                        if (dashes.Length == 2)
                        {
                            int dash = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)dashes.Get(0u)).Value);
                            int gap = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)dashes.Get(1u)).Value);
                            if (dash == 3 && gap == 1)
                            {
                                line.Style = 1;
                            }
                            else if (dash == 1 && gap == 1)
                            {
                                line.Style = 2;
                            }
                            else if (dash == 2 && gap == 2)
                            {
                                line.Style = 5;
                            }
                            else if (dash == 3 && gap == 3)
                            {
                                line.Style = 6;
                            }
                            else if (dash == 4 && gap == 4)
                            {
                                line.Style = 7;
                            }
                        }
                        else if (dashes.Length == 4)
                        {
                            // Four-element patterns map to style codes 3, 8, 9 and 10.
                            int first = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)dashes.Get(0u)).Value);
                            int second = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)dashes.Get(1u)).Value);
                            int third = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)dashes.Get(2u)).Value);
                            int fourth = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)dashes.Get(3u)).Value);
                            if (first == 3 && second == 1 && third == 1 && fourth == 1)
                            {
                                line.Style = 3;
                            }
                            else if (first == 4 && second == 3 && third == 2 && fourth == 3)
                            {
                                line.Style = 8;
                            }
                            else if (first == 4 && second == 3 && third == 16 && fourth == 3)
                            {
                                line.Style = 9;
                            }
                            else if (first == 8 && second == 4 && third == 4 && fourth == 4)
                            {
                                line.Style = 10;
                            }
                        }
                        else if (dashes.Length == 6)
                        {
                            // Only one six-element pattern is recognised, giving style code 4.
                            int first = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)dashes.Get(0u)).Value);
                            int second = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)dashes.Get(1u)).Value);
                            int third = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)dashes.Get(2u)).Value);
                            int fourth = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)dashes.Get(3u)).Value);
                            int fifth = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)dashes.Get(4u)).Value);
                            int sixth = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)dashes.Get(5u)).Value);
                            if (first == 3 && second == 1 && third == 1 && fourth == 1 && fifth == 1 && sixth == 1)
                            {
                                line.Style = 4;
                            }
                        }
                        // The dash array is disposed inside the style branch because it is only
                        // fetched there.
                        dashObject.Dispose();
                    }
                    styleObject.Dispose();
                }
            }
            // Disposed on every path that reaches here, whatever type the border turned out to be.
            borderObject.Dispose();
        }

        /// <summary>
        /// Builds a line from dict's color array and border style. When the color is present, Style
        /// resets to 0 and Width to 1 before ReadBorderStyle may override them; otherwise the new
        /// line's own defaults stay until that call.
        /// </summary>
        private ImGearARTXMLline GetLine(ImGearPDFBasDict dict)
        {
            ImGearARTXMLline line = new ImGearARTXMLline();
            if (dict.Known(new ImGearPDFAtom(StringTableTwo.GetString(1958999613))))
            {
                ImGearPDFBasObj value = dict.Get(new ImGearPDFAtom(QuaternaryStrings.Lookup(1958999610)));
                ImGearPDFBasArray values = (ImGearPDFBasArray)value;
                line.Color = new ImGearARTXMLrgb();
                line.Color.Red = (byte)(255d * ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)values.Get(0u)).Value));
                line.Color.Green = (byte)(255d * ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)values.Get(1u)).Value));
                line.Color.Blue = (byte)(255d * ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)values.Get(2u)).Value));
                line.Color.Reserved = 0;
                line.Style = 0;
                line.Width = 1;
                value.Dispose();
            }
            // Runs whether or not a color was found, so width and dash settings are read even for
            // a line without a color entry.
            ReadBorderStyle(dict, line);
            return line;
        }

        /// <summary>
        /// Reads a line color from the dictionary's appearance string rather than from a color
        /// array. Two substring replacements are applied, the result is split on single spaces, and
        /// every token equal to a fixed operator string takes the three tokens before it as color
        /// components.
        /// </summary>
        private ImGearARTXMLline GetLineFromDefaultAppearance(ImGearPDFBasDict dict)
        {
            ImGearARTXMLline line = new ImGearARTXMLline();
            if (dict.Known(new ImGearPDFAtom(StringTableOne.GetString(1958999612))))
            {
                ImGearPDFBasObj value = dict.Get(new ImGearPDFAtom(PathStrings.GetText(1958999611)));
                ImGearPDFBasString appearance = (ImGearPDFBasString)value;
                string text = appearance.Value.Replace(StringTableThree.GetString(1958999609), EngineStrings.GetString(1958999599)).Replace(QuaternaryStrings.Lookup(1958999609), PrimaryStrings.Lookup(1958999592));
                // Splitting on one space gives empty tokens wherever spaces repeat. Those tokens
                // never match the operator string and are skipped.
                string[] tokens = text.Split(new char[] { ' ' });
                line.Color = new ImGearARTXMLrgb();
                line.Style = 0;
                line.Width = 1;
                // Each match overwrites the color, so the last one in the string wins. Example:
                // tokens "0", "0.5", "1" followed by the matching token give Red 0, Green 127,
                // Blue 255.
                for (int i = 0; i < tokens.Length; i++)
                {
                    if (tokens[i] == StringTableOne.GetString(1958999603))
                    {
                        line.Color.Red = (byte)(255d * double.Parse(tokens[i - 3], CultureInfo.InvariantCulture));
                        line.Color.Green = (byte)(255d * double.Parse(tokens[i - 2], CultureInfo.InvariantCulture));
                        line.Color.Blue = (byte)(255d * double.Parse(tokens[i - 1], CultureInfo.InvariantCulture));
                        line.Color.Reserved = 0;
                    }
                }
                value.Dispose();
            }
            ReadBorderStyle(dict, line);
            return line;
        }

        /// <summary>
        /// Maps a style code to dash lengths. Codes 1 to 10 each have a pattern, and 0 or any other
        /// code returns null for a solid line. ReadBorderStyle maps these same patterns back to
        /// their codes.
        /// </summary>
        private float[] GetDashPattern(int style)
        {
            switch (style)
            {
                case 1:
                    return new float[] { 3f, 1f };
                case 2:
                    return new float[] { 1f, 1f };
                case 3:
                    return new float[] { 3f, 1f, 1f, 1f };
                case 4:
                    return new float[] { 3f, 1f, 1f, 1f, 1f, 1f };
                case 5:
                    return new float[] { 2f, 2f };
                case 6:
                    return new float[] { 3f, 3f };
                case 7:
                    return new float[] { 4f, 4f };
                case 8:
                    return new float[] { 4f, 3f, 2f, 3f };
                case 9:
                    return new float[] { 4f, 3f, 16f, 3f };
                case 10:
                    return new float[] { 8f, 4f, 4f, 4f };
                default:
                    return null;
            }
        }

        /// <summary>
        /// Writes a border-style dictionary for line, or nothing when no setting differs from the
        /// default.
        /// </summary>
        private void SetBorderStyle(ImGearPDFBasDict dict, ImGearARTXMLline line)
        {
            ImGearPDFBasDict border = null;
            // A null line writes a zero-width border under one key and stops, so no dash settings
            // are considered.
            if (line == null)
            {
                border = new ImGearPDFBasDict(document, false, 1u);
                border.PutFixed(new ImGearPDFAtom(TertiaryStrings.Lookup(1958999613)), false, ImGearPDF.IntToFixed(0));
                dict.Put(new ImGearPDFAtom(QuaternaryStrings.Lookup(1958999608)), border);
                border.Dispose();
                return;
            }
            // A line without a color is written as zero width; the width check is skipped in that
            // case. Otherwise a width other than 1 is stored.
            if (line.Color == null)
            {
                border = new ImGearPDFBasDict(document, false, 1u);
                border.PutFixed(new ImGearPDFAtom(TertiaryStrings.Lookup(1958999613)), false, ImGearPDF.IntToFixed(0));
            }
            else if (line.Width != 1)
            {
                border = new ImGearPDFBasDict(document, false, 1u);
                border.PutFixed(new ImGearPDFAtom(PathStrings.GetText(1958999588)), false, ImGearPDF.IntToFixed(line.Width));
            }
            // A dash pattern adds a style name and the dash array, creating the border dictionary
            // if neither earlier branch did.
            float[] dashes = GetDashPattern(line.Style);
            if (dashes != null)
            {
                if (border == null)
                {
                    border = new ImGearPDFBasDict(document, false, 1u);
                }
                ImGearPDFBasName styleName = new ImGearPDFBasName(document, false, new ImGearPDFAtom(EngineStrings.GetString(1958999615)));
                border.Put(new ImGearPDFAtom(StringTableOne.GetString(1958999613)), styleName);
                styleName.Dispose();
                ImGearPDFBasArray dashArray = new ImGearPDFBasArray(document, false, (uint)dashes.Length);
                for (int i = 0; i < dashes.Length; i++)
                {
                    dashArray.PutFixed(i, false, ImGearPDF.DoubleToFixed(dashes[i]));
                }
                border.Put(new ImGearPDFAtom(SecondaryStrings.Lookup(1958999612)), dashArray);
                dashArray.Dispose();
            }
            // A colored line of width 1 with a solid style needs no border dictionary, so none is
            // written.
            if (border == null)
            {
                return;
            }
            dict.Put(new ImGearPDFAtom(PathStrings.GetText(1958999610)), border);
            border.Dispose();
        }

        /// <summary>
        /// Writes the line's color as three fixed values, channel / 255, then its border style. A
        /// null line writes nothing at all.
        /// </summary>
        private void SetLine(ImGearPDFBasDict dict, ImGearARTXMLline line)
        {
            if (line == null)
            {
                return;
            }
            if (line.Color != null)
            {
                ImGearPDFBasArray values = new ImGearPDFBasArray(document, false, 3u);
                values.PutFixed(0, false, ImGearPDF.DoubleToFixed(line.Color.Red / 255d));
                values.PutFixed(1, false, ImGearPDF.DoubleToFixed(line.Color.Green / 255d));
                values.PutFixed(2, false, ImGearPDF.DoubleToFixed(line.Color.Blue / 255d));
                dict.Put(new ImGearPDFAtom(QuaternaryStrings.Lookup(1958999610)), values);
                values.Dispose();
            }
            SetBorderStyle(dict, line);
        }

        /// <summary>
        /// Writes the color as a formatted appearance string instead of an array, then the border
        /// style.
        /// </summary>
        private void SetLineDefaultAppearance(ImGearPDFBasDict dict, ImGearARTXMLline line)
        {
            if (line != null && line.Color != null)
            {
                ImGearPDFBasString appearance = new ImGearPDFBasString(document, false, string.Format(CultureInfo.InvariantCulture, StringTableOne.GetString(1958999602), line.Color.Red / 255d, line.Color.Green / 255d, line.Color.Blue / 255d));
                dict.Put(new ImGearPDFAtom(StringTableTwo.GetString(1958999612)), appearance);
                appearance.Dispose();
            }
            // Called even when line is null, in which case SetBorderStyle writes a zero-width
            // border.
            SetBorderStyle(dict, line);
        }

        /// <summary>
        /// Bounds of the first two points, counted inclusively. Points (10, 5) and (4, 9) give X 4,
        /// Y 5, Width 7, Height 5. Later points are ignored.
        /// </summary>
        private ImGearARTXMLrect GetBoundingRect(ImGearARTXMLpoint[] points)
        {
            ImGearARTXMLrect rect = new ImGearARTXMLrect();
            rect.X = Math.Min(points[0].X, points[1].X);
            rect.Y = Math.Min(points[0].Y, points[1].Y);
            rect.Width = Math.Abs(points[1].X - points[0].X) + 1;
            rect.Height = Math.Abs(points[1].Y - points[0].Y) + 1;
            return rect;
        }

        /// <summary>
        /// Starts from a zero-size rectangle at the first point and grows it to include every
        /// point. The first point is joined again, which changes nothing.
        /// </summary>
        private ImGearARTXMLrect GetPolygonBounds(ImGearARTXMLpoint[] points)
        {
            // Width and Height come from the rectangle type's own join arithmetic, not from the
            // inclusive +1 used by GetBoundingRect.
            ImGearRectangle bounds = new ImGearRectangle(points[0].X, points[0].Y, 0, 0);
            for (int i = 0; i < points.Length; i++)
            {
                bounds.Join(new ImGearPoint(points[i].X, points[i].Y));
            }
            ImGearARTXMLrect rect = new ImGearARTXMLrect();
            rect.X = bounds.Left;
            rect.Y = bounds.Top;
            rect.Width = bounds.Width;
            rect.Height = bounds.Height;
            return rect;
        }

        /// <summary>
        /// Reads a callout line from a flat coordinate array. Points are converted to
        /// annotation-relative coordinates with Y flipped. The callout offset is the first point
        /// minus the bounds origin. Returns null when the key is absent.
        /// </summary>
        private ImGearARTXMLcallout GetCallout(ImGearPDFBasDict dict, ImGearPDFFixedRect rect, ImGearARTXMLrect bounds)
        {
            ImGearARTXMLcallout callout = null;
            if (!dict.Known(new ImGearPDFAtom(SecondaryStrings.Lookup(1958999607))))
            {
                return callout;
            }
            callout = new ImGearARTXMLcallout();
            ImGearPDFBasObj value = dict.Get(new ImGearPDFAtom(SecondaryStrings.Lookup(1958999607)));
            ImGearPDFBasArray values = (ImGearPDFBasArray)value;
            // Coordinates come in x, y pairs; an odd trailing value is dropped by the integer
            // division.
            ImGearARTXMLpoint[] points = new ImGearARTXMLpoint[values.Length / 2];
            for (uint i = 0u; i < points.Length; i++)
            {
                points[i] = new ImGearARTXMLpoint();
                // X is measured from rect.Left and Y downward from rect.Top, then rounded. With
                // Left 100 and Top 500, the point (150, 420) becomes (50, 80).
                points[i].X = ImGearPDF.FixedRoundToInt(((ImGearPDFBasFixed)values.Get(i * 2u)).Value - rect.Left);
                points[i].Y = ImGearPDF.FixedRoundToInt(rect.Top - ((ImGearPDFBasFixed)values.Get(i * 2u + 1u)).Value);
            }
            value.Dispose();
            callout.Type = 0;
            // Only the first point sets the callout position; the remaining points are parsed and
            // then discarded.
            callout.X = points[0].X - bounds.X;
            callout.Y = points[0].Y - bounds.Y;
            return callout;
        }

        /// <summary>
        /// Reads the two endpoints from the first four values of a line's coordinate array. They
        /// are converted with the same Left/Top offset and Y flip as GetCallout, so (150, 420) with
        /// Left 100 and Top 500 becomes (50, 80).
        /// </summary>
        private ImGearARTXMLpoint[] GetLinePoints(ImGearPDFBasDict dict, ImGearPDFFixedRect rect)
        {
            ImGearARTXMLpoint[] points = new ImGearARTXMLpoint[2];
            ImGearPDFBasObj value = dict.Get(new ImGearPDFAtom(QuaternaryStrings.Lookup(1958999615)));
            ImGearPDFBasArray values = (ImGearPDFBasArray)value;
            points[0] = new ImGearARTXMLpoint();
            points[0].X = ImGearPDF.FixedRoundToInt(((ImGearPDFBasFixed)values.Get(0u)).Value - rect.Left);
            points[0].Y = ImGearPDF.FixedRoundToInt(rect.Top - ((ImGearPDFBasFixed)values.Get(1u)).Value);
            points[1] = new ImGearARTXMLpoint();
            points[1].X = ImGearPDF.FixedRoundToInt(((ImGearPDFBasFixed)values.Get(2u)).Value - rect.Left);
            points[1].Y = ImGearPDF.FixedRoundToInt(rect.Top - ((ImGearPDFBasFixed)values.Get(3u)).Value);
            value.Dispose();
            return points;
        }

        /// <summary>
        /// Reads every vertex pair with the same rect-relative, Y-flipped conversion. An odd
        /// trailing value is ignored.
        /// </summary>
        private ImGearARTXMLpoint[] GetVertices(ImGearPDFBasDict dict, ImGearPDFFixedRect rect)
        {
            ImGearPDFBasObj value = dict.Get(new ImGearPDFAtom(PrimaryStrings.Lookup(1958999605)));
            ImGearPDFBasArray values = (ImGearPDFBasArray)value;
            ImGearARTXMLpoint[] points = new ImGearARTXMLpoint[values.Length / 2];
            for (uint i = 0u; i < points.Length; i++)
            {
                points[i] = new ImGearARTXMLpoint();
                points[i].X = ImGearPDF.FixedRoundToInt(((ImGearPDFBasFixed)values.Get(i * 2u)).Value - rect.Left);
                points[i].Y = ImGearPDF.FixedRoundToInt(rect.Top - ((ImGearPDFBasFixed)values.Get(i * 2u + 1u)).Value);
            }
            value.Dispose();
            return points;
        }

        /// <summary>
        /// Builds the arrow head for one end of a line. Index 0 selects the first entry of the
        /// endings array and index 1 the second. Angle and length get their defaults before the
        /// dictionary is read, so a dictionary without endings still yields a head.
        /// </summary>
        private ImGearARTXMLhead ReadLineEnding(ImGearPDFBasDict dict, uint index, int lineWidth)
        {
            ImGearARTXMLhead head = new ImGearARTXMLhead();
            // Length scales with line width; width 3 gives 27.
            head.Angle = DefaultArrowAngle;
            head.Length = lineWidth * ArrowLengthFactor;
            if (!dict.Known(new ImGearPDFAtom(StringTableThree.GetString(1958999608))))
            {
                return head;
            }
            ImGearPDFBasObj value = dict.Get(new ImGearPDFAtom(StringTableThree.GetString(1958999608)));
            ImGearPDFBasArray endings = (ImGearPDFBasArray)value;
            // Three names map to types 0, 1 and 4. Any other name leaves Type as a new head sets
            // it. GetLineEndingName maps types 0 to 3 to names, so type 4 comes back as its
            // default name.
            string name = ((ImGearPDFBasName)endings.Get(index)).Value.String;
            if (name == EngineStrings.GetString(1958999614))
            {
                head.Type = 0;
            }
            else if (name == StringTableThree.GetString(1958999615))
            {
                head.Type = 1;
            }
            else if (name == StringTableOne.GetString(1958999601))
            {
                head.Type = 4;
            }
            value.Dispose();
            return head;
        }

        /// <summary>
        /// Maps a head type to a PDF name atom. A null head and each of the types 0 to 3 have their
        /// own names, and every other type, including 4, gets the default.
        /// </summary>
        private ImGearPDFAtom GetLineEndingName(ImGearARTXMLhead head)
        {
            if (head == null)
            {
                return new ImGearPDFAtom(QuaternaryStrings.Lookup(1958999614));
            }
            switch (head.Type)
            {
                case 0:
                    return new ImGearPDFAtom(StringTableTwo.GetString(1958999588));
                case 1:
                    return new ImGearPDFAtom(EngineStrings.GetString(1958999613));
                case 2:
                    return new ImGearPDFAtom(PathStrings.GetText(1958999608));
                case 3:
                    return new ImGearPDFAtom(StringTableThree.GetString(1958999614));
                default:
                    return new ImGearPDFAtom(PrimaryStrings.Lookup(1958999604));
            }
        }

        /// <summary>
        /// Writes a two-element endings array in start, end order. Nothing is written when both
        /// names match one looked-up name.
        /// </summary>
        private void SetLineEndings(ImGearPDFBasDict dict, ImGearARTXMLhead startHead, ImGearARTXMLhead endHead)
        {
            ImGearPDFAtom startName = GetLineEndingName(startHead);
            ImGearPDFAtom endName = GetLineEndingName(endHead);
            // When only one end matches, both names are still written, so the array always has two
            // entries.
            if (startName.String == SecondaryStrings.Lookup(1958999591) && endName.String == SecondaryStrings.Lookup(1958999591))
            {
                return;
            }
            ImGearPDFBasArray endings = new ImGearPDFBasArray(document, false, 2u);
            endings.PutName(0, false, startName);
            endings.PutName(1, false, endName);
            dict.Put(new ImGearPDFAtom(SecondaryStrings.Lookup(1958999605)), endings);
            endings.Dispose();
        }

        /// <summary>
        /// Splits the dictionary's rich-text XML into formatted runs. A stack of runs tracks
        /// nesting: the root tag starts a run from defaults, inner tags clone the top of the stack
        /// and adjust it, text nodes emit clones carrying the text, and closing tags pop. Adjacent
        /// text with equal formatting is merged into one run.
        /// </summary>
        private ArrayList ParseRichText(ImGearPDFBasDict dict)
        {
            ArrayList runs = new ArrayList();
            // Without rich text the result is one run built by the one-argument TextRun
            // constructor, which stores GetDefaultFontString's result as the run's Text.
            if (!dict.Known(new ImGearPDFAtom(StringTableTwo.GetString(1958999602))))
            {
                runs.Add(new TextRun(GetDefaultFontString(dict)));
                return runs;
            }
            ImGearPDFBasString richText = (ImGearPDFBasString)dict.Get(new ImGearPDFAtom(QuaternaryStrings.Lookup(1958999613)));
            XmlNamespaceManager namespaces = new XmlNamespaceManager(new NameTable());
            XmlParserContext context = new XmlParserContext(null, namespaces, null, XmlSpace.None, Encoding.ASCII);
            // The string is read as an XML fragment with a fresh namespace table, so undeclared
            // prefixes do not need an enclosing document.
            XmlTextReader reader = new XmlTextReader(richText.Value, XmlNodeType.Element, context);
            // With no resolver, external entities and DTDs referenced by the text are not fetched.
            reader.XmlResolver = null;
            // The stack holds the formatting in effect at the current depth; the top entry is
            // always the last one added.
            ArrayList stack = new ArrayList();
            TextRun current = null;
            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    string name = reader.Name;
                    if (name == null)
                    {
                        continue;
                    }
                    // The root tag parses its style attribute onto a fresh default run instead of
                    // cloning, so formatting does not carry over between separate root elements.
                    if (name == SecondaryStrings.Lookup(1958999604))
                    {
                        TextRun run = new TextRun(GetDefaultFontString(dict));
                        run.ParseTag(reader.GetAttribute(StringTableThree.GetString(1958999612)));
                        stack.Add(run);
                        current = run;
                    }
                    else if (name == StringTableOne.GetString(1958999600))
                    {
                        // Inner tags clone the top of the stack. A nested tag that appears before
                        // any root tag finds the stack empty, and the index of -1 throws.
                        TextRun run = ((TextRun)stack[stack.Count - 1]).Clone();
                        run.ParseTag(reader.GetAttribute(StringTableTwo.GetString(1958999601)));
                        stack.Add(run);
                        current = run;
                    }
                    else if (name == StringTableThree.GetString(1958999613))
                    {
                        TextRun run = ((TextRun)stack[stack.Count - 1]).Clone();
                        // Two tag names each add 1 to Font.Style. ParseTag's bold case also adds
                        // 1, so nesting several of them keeps summing the value instead of setting
                        // a bit.
                        run.Font.Style++;
                        stack.Add(run);
                        current = run;
                    }
                    else if (name == SecondaryStrings.Lookup(1958999563))
                    {
                        TextRun run = ((TextRun)stack[stack.Count - 1]).Clone();
                        run.Font.Style++;
                        stack.Add(run);
                        current = run;
                    }
                    else if (name == PathStrings.GetText(1958999615))
                    {
                        TextRun run = ((TextRun)stack[stack.Count - 1]).Clone();
                        run.ParseTag(reader.GetAttribute(EngineStrings.GetString(1958999612)));
                        stack.Add(run);
                        current = run;
                    }
                    continue;
                }
                // Text is attached to a clone of the top run, so later tags cannot change a run
                // already emitted. Text outside any element is ignored because the stack is empty.
                if (reader.HasValue && stack.Count > 0)
                {
                    TextRun run = ((TextRun)stack[stack.Count - 1]).Clone();
                    run.Text = reader.Value;
                    // When the new text has the same formatting as the last run, it is appended to
                    // that run rather than added as a new one.
                    if (runs.Count > 0)
                    {
                        TextRun last = (TextRun)runs[runs.Count - 1];
                        if (last.HasSameFormat(run))
                        {
                            last.Text += run.Text;
                            continue;
                        }
                    }
                    runs.Add(run);
                    continue;
                }
                string endName = reader.Name;
                if (endName == null)
                {
                    continue;
                }
                // Only these five end names pop the stack. Any other closing tag leaves the stack
                // as it was.
                if (endName == SecondaryStrings.Lookup(1958999604)
                    || endName == StringTableOne.GetString(1958999600)
                    || endName == StringTableThree.GetString(1958999613)
                    || endName == EngineStrings.GetString(1958999603)
                    || endName == TertiaryStrings.Lookup(1958999603))
                {
                    stack.RemoveAt(stack.Count - 1);
                }
            }
            reader.Close();
            // If no text was found, the last opened run is returned so the caller still gets its
            // formatting; that run's Text is whatever its constructor or Clone left.
            if (runs.Count == 0 && current != null)
            {
                runs.Add(current);
            }
            return runs;
        }

        /// <summary>
        /// Converts text to ASCII through a UTF-16 byte round trip. The default ASCII encoder
        /// replaces each character above 127 with '?', so "é" becomes "?".
        /// </summary>
        private string ToAscii(string text)
        {
            Encoding ascii = Encoding.ASCII;
            Encoding unicode = Encoding.Unicode;
            byte[] unicodeBytes = unicode.GetBytes(text);
            // Encoding.Convert decodes from the first encoding and re-encodes with the second,
            // which is where the replacement happens.
            byte[] asciiBytes = Encoding.Convert(unicode, ascii, unicodeBytes);
            return ascii.GetString(asciiBytes);
        }

        /// <summary>
        /// Serialises runs into a rich-text string stored on dict, and returns the matching plain
        /// text. A fixed header is followed by one block per run: an opening fragment, the run's
        /// style from ToRtfString, a separator, the escaped ASCII text and a closing fragment. A
        /// fixed footer ends the string.
        /// </summary>
        private string SetRichText(ImGearPDFBasDict dict, ArrayList runs)
        {
            string plainText = PathStrings.GetText(1958999594);
            string richText = StringTableOne.GetString(1958999607);
            richText += PrimaryStrings.Lookup(1958999563);
            richText += EngineStrings.GetString(1958999602);
            richText += SecondaryStrings.Lookup(1958999562);
            richText += PrimaryStrings.Lookup(1958999562);
            richText += EngineStrings.GetString(1958999601);
            richText += SecondaryStrings.Lookup(1958999561);
            foreach (TextRun run in runs)
            {
                richText += TertiaryStrings.Lookup(1958999602);
                // ToRtfString multiplies Font.Size by 3/2 on runs with a nonzero CharOffset, so
                // this call changes those runs; calling it twice on the same list enlarges them
                // twice.
                richText += run.ToRtfString();
                richText += SecondaryStrings.Lookup(1958999560);
                string text = run.Text.Replace(PathStrings.GetText(1958999614), StringTableTwo.GetString(1958999600));
                text = ToAscii(text);
                richText += text.Replace(QuaternaryStrings.Lookup(1958999612), PrimaryStrings.Lookup(1958999561));
                // Plain text takes the ASCII text after the first replacement but before the
                // second one, with each '\n' turned into '\r'.
                plainText += text.Replace('\n', '\r');
                richText += StringTableThree.GetString(1958999603);
                // The test uses the original run text, before replacement and ASCII conversion.
                if (run.Text.EndsWith(SecondaryStrings.Lookup(1958999567)))
                {
                    richText += StringTableTwo.GetString(1958999607);
                }
            }
            richText += EngineStrings.GetString(1958999600);
            richText += SecondaryStrings.Lookup(1958999566);
            // The rich string is stored under one key and the string object is disposed once the
            // dictionary holds it.
            ImGearPDFBasString value = new ImGearPDFBasString(document, false, richText);
            dict.Put(new ImGearPDFAtom(SecondaryStrings.Lookup(1958999565)), value);
            value.Dispose();
            return plainText;
        }

        /// <summary>
        /// Produces RTF by loading the plain text into a RichTextBox and applying each run's
        /// formatting to that run's span. Runs must appear in the text in order. The control is
        /// created and disposed on each call, so this needs a context where Windows Forms controls
        /// can be made.
        /// </summary>
        private string ToRtf(string text, ArrayList runs)
        {
            RichTextBox box = new RichTextBox();
            box.Text = text;
            int start = 0;
            foreach (TextRun run in runs)
            {
                // Each search starts at the sum of earlier run lengths; that lands just after the
                // previous run only when the runs cover the text in order from its start.
                box.Find(run.Text, start, RichTextBoxFinds.None);
                box.SelectionAlignment = run.Alignment;
                // Shrinks offset runs to two thirds and writes the new size back into the run
                // itself; ToRtfString later scales it back up.
                if (run.CharOffset != 0)
                {
                    run.Font.Size = ToSubscriptSize(run.Font.Size);
                }
                box.SelectionCharOffset = run.CharOffset;
                box.SelectionFont = new System.Drawing.Font(run.Font.Name, run.Font.Size, (System.Drawing.FontStyle)run.Font.Style);
                box.SelectionColor = System.Drawing.Color.FromArgb(run.TextColor.Red, run.TextColor.Green, run.TextColor.Blue);
                // Advances by the selected length, not by the found position plus length, so a run
                // that is not found does not move the search forward correctly.
                start += box.SelectedText.Length;
            }
            string rtf = box.Rtf;
            box.Dispose();
            return rtf;
        }

        /// <summary>
        /// Converts RTF back into runs by walking the control's text one character at a time.
        /// Consecutive characters with identical formatting join the current run, and the first
        /// character that differs starts a new run. Empty text gives an empty list.
        /// </summary>
        private ArrayList ParseRtf(string rtf)
        {
            ArrayList runs = new ArrayList();
            RichTextBox box = new RichTextBox();
            box.Rtf = rtf;
            TextRun run = null;
            for (int i = 0; i < box.Text.Length; i++)
            {
                // A zero-length selection just after character i is used to read the formatting
                // reported for that character.
                box.Select(i + 1, 0);
                if (run != null)
                {
                    // Newlines always join the current run whatever formatting is reported, so a
                    // line break never starts a run by itself.
                    if (box.Text[i] == '\n' || run.MatchesFormat(box.SelectionFont, box.SelectionColor, box.SelectionAlignment, box.SelectionCharOffset))
                    {
                        run.Text = run.Text + box.Text[i].ToString();
                        continue;
                    }
                    runs.Add(run);
                }
                run = new TextRun(box.Text[i].ToString(), box.SelectionFont, box.SelectionColor, box.SelectionAlignment, box.SelectionCharOffset);
            }
            box.Dispose();
            // The run still open when the loop ends is appended here; without this the final run
            // would be lost.
            if (run != null)
            {
                runs.Add(run);
            }
            return runs;
        }

        /// <summary>
        /// Wraps the native annotation at index, or returns null if the native call throws. The
        /// index is passed straight to native code without a range check here.
        /// </summary>
        public PdfAnnotation GetAnnotation(int index)
        {
            PdfAnnotation annotation = null;
            try
            {
                annotation = new PdfAnnotation(NativeGetAnnotation(handle, index));
            }
            catch (Exception e)
            {
                ReportError(e);
            }
            return annotation;
        }

        /// <summary>
        /// Removes the annotation at index through the native call; failures go to ReportError and
        /// the call returns normally.
        /// </summary>
        public void RemoveAnnotation(int index)
        {
            try
            {
                NativeRemoveAnnotation(handle, index);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        /// <summary>
        /// Releases the native page without deleting it, unlike ReleaseHandle, which does both.
        /// </summary>
        public void ReleasePage()
        {
            try
            {
                NativeRelease(handle);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        /// <summary>
        /// Renders a page area into buffer with the given orientation. The managed rectangle is
        /// copied field by field into the pointer-sized native rectangle.
        /// </summary>
        public void DrawTile(ImGearPDFSmoothFlags smoothFlags, uint flags, ImGearRectangle area, ImGearOrientationModes orientation, byte[] buffer, int stride)
        {
            ImGearRect nativeArea = default(ImGearRect);
            try
            {
                // This constant resolution is passed on every call, whatever the caller's target
                // size.
                int resolution = 720;
                nativeArea.Left = new IntPtr(area.Left);
                nativeArea.Bottom = new IntPtr(area.Bottom);
                nativeArea.Right = new IntPtr(area.Right);
                nativeArea.Top = new IntPtr(area.Top);
                NativeDrawToMemory(handle, smoothFlags, flags, ref nativeArea, (uint)orientation, buffer, stride, resolution);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        /// <summary>
        /// Forwards directly to the native tile renderer; the area goes by ref.
        /// </summary>
        public void RenderTile(ImGearPDFSmoothFlags smoothFlags, uint flags, ImGearDoubleRectangle area, byte[] buffer, int stride, double scaleX, double scaleY)
        {
            try
            {
                NativeRenderTileToMemory(handle, smoothFlags, flags, ref area, buffer, stride, scaleX, scaleY);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        /// <summary>
        /// Draws the source area of the page into a device context or bitmap. The native rectangles
        /// take Left and Top from the source rectangles, but their Right and Bottom fields receive
        /// width and height. A source at (10, 20) of size 100 by 50 is sent as Left 10, Top 20,
        /// Right 100, Bottom 50.
        /// </summary>
        public void DrawRect(IImGearRectangle sourceRect, IImGearRectangle destinationRect, uint flags, IntPtr deviceContext, IntPtr bitmapHandle, uint colorFormat, byte red, byte green, byte blue, bool transparent, ImGearPDFPageDrawMode drawMode, uint drawFlags, ImGearPDFSmoothFlags smoothFlags)
        {
            ImGearRectangle source = new ImGearRectangle(sourceRect);
            ImGearRectangle destination = new ImGearRectangle(destinationRect);
            ImGearRect nativeSource = default(ImGearRect);
            ImGearRect nativeDestination = default(ImGearRect);
            try
            {
                int width = source.Width;
                int height = source.Height;
                nativeSource.Left = new IntPtr(source.Left);
                nativeSource.Top = new IntPtr(source.Top);
                // Right and Bottom carry the width and height here, not edge coordinates.
                nativeSource.Right = new IntPtr(width);
                nativeSource.Bottom = new IntPtr(height);
                width = destination.Width;
                height = destination.Height;
                nativeDestination.Left = new IntPtr(destination.Left);
                nativeDestination.Top = new IntPtr(destination.Top);
                nativeDestination.Right = new IntPtr(width);
                nativeDestination.Bottom = new IntPtr(height);
                NativeDrawRect(handle, ref nativeSource, ref nativeDestination, flags, deviceContext, bitmapHandle, IntPtr.Zero, colorFormat, red, green, blue, transparent, (uint)drawMode, drawFlags, (uint)smoothFlags);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        /// <summary>
        /// Same rectangle packing as DrawRect, but the native call draws into a caller byte buffer
        /// of the given stride rather than a bitmap handle.
        /// </summary>
        public void DrawRectBytes(IImGearRectangle sourceRect, IImGearRectangle destinationRect, uint flags, IntPtr deviceContext, byte[] buffer, int stride, uint colorFormat, byte red, byte green, byte blue, bool transparent, ImGearPDFPageDrawMode drawMode, uint drawFlags)
        {
            ImGearRectangle source = new ImGearRectangle(sourceRect);
            ImGearRectangle destination = new ImGearRectangle(destinationRect);
            ImGearRect nativeSource = default(ImGearRect);
            ImGearRect nativeDestination = default(ImGearRect);
            try
            {
                int width = source.Width;
                int height = source.Height;
                nativeSource.Left = new IntPtr(source.Left);
                nativeSource.Top = new IntPtr(source.Top);
                nativeSource.Right = new IntPtr(width);
                nativeSource.Bottom = new IntPtr(height);
                width = destination.Width;
                height = destination.Height;
                nativeDestination.Left = new IntPtr(destination.Left);
                nativeDestination.Top = new IntPtr(destination.Top);
                nativeDestination.Right = new IntPtr(width);
                nativeDestination.Bottom = new IntPtr(height);
                NativeDrawRectBytes(handle, ref nativeSource, ref nativeDestination, flags, deviceContext, buffer, stride, IntPtr.Zero, colorFormat, red, green, blue, transparent, (uint)drawMode, drawFlags);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        /// <summary>
        /// Returns the native flipped matrix in a fresh instance, which stays unfilled if the call
        /// throws.
        /// </summary>
        public ImGearPDFFixedMatrix GetFlippedMatrix()
        {
            ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix();
            try
            {
                NativeGetFlippedMatrix(handle, matrix);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
            return matrix;
        }

        /// <summary>
        /// Same pattern as GetFlippedMatrix for the default matrix.
        /// </summary>
        public ImGearPDFFixedMatrix GetDefaultMatrix()
        {
            ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix();
            try
            {
                NativeGetDefaultMatrix(handle, matrix);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
            return matrix;
        }

        /// <summary>
        /// Asks the native page to rotate itself by 90 degrees; failures go to ReportError.
        /// </summary>
        public void Rotate90()
        {
            try
            {
                NativeRotate90(handle);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        /// <summary>
        /// Returns a content wrapper only when the native pointer is non-zero. A zero pointer or an
        /// exception both give null, so callers must check before use.
        /// </summary>
        public ImGearPDEContent AcquireContent()
        {
            ImGearPDEContent content = null;
            try
            {
                IntPtr contentHandle = NativeAcquireContent(handle);
                if (contentHandle != IntPtr.Zero)
                {
                    content = new ImGearPDEContent(contentHandle);
                }
            }
            catch (Exception e)
            {
                ReportError(e);
            }
            return content;
        }

        /// <summary>
        /// Returns the native result, or false when the call throws.
        /// </summary>
        public bool SetContent()
        {
            bool result = false;
            try
            {
                result = NativeSetContent(handle);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
            return result;
        }

        public void ReleaseContent()
        {
            try
            {
                NativeReleaseContent(handle);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        /// <summary>
        /// Binds the given native page pointer to this wrapper's native page; failures go to
        /// ReportError.
        /// </summary>
        public void SetPdPage(IntPtr pdPage)
        {
            try
            {
                NativeSetPdPage(handle, pdPage);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        /// <summary>
        /// Clears the native display cache for this page; failures go to ReportError.
        /// </summary>
        public void ResetDisplayCache()
        {
            try
            {
                NativeResetDisplayCache(handle);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        /// <summary>
        /// A span of text with one font, color, alignment and character offset. ParseRichText,
        /// ParseRtf, ToRtf and SetRichText pass lists of these between XML, RTF and PDF forms.
        /// </summary>
        private class TextRun
        {
            public string Text;
            public HorizontalAlignment Alignment;
            /// <summary>
            /// 0 for normal text. ParseTag sets ±6, while ParseRtf copies whatever offset the
            /// RichTextBox reports.
            /// </summary>
            public int CharOffset;

            /// <summary>
            /// Native font-name conversion in both directions. Each call writes the result into a
            /// caller StringBuilder of capacity 256.
            /// </summary>
            [DllImport("IGPDF19nu.dll", EntryPoint = "CPDFFontNameConverter_FromDict")]
            private static extern void FontNameFromDict([MarshalAs(UnmanagedType.LPStr)] string dictName, [MarshalAs(UnmanagedType.LPStr)] StringBuilder standardName);

            [DllImport("IGPDF19nu.dll", EntryPoint = "CPDFFontNameConverter_ToDict")]
            private static extern void FontNameToDict([MarshalAs(UnmanagedType.LPStr)] string standardName, [MarshalAs(UnmanagedType.LPStr)] StringBuilder dictName);

            /// <summary>
            /// Created per instance so ParseTag and the constructors can set fields directly. The
            /// three-argument constructor replaces both objects with the caller's own references.
            /// </summary>
            public ImGearARTXMLfont Font = new ImGearARTXMLfont();
            public ImGearARTXMLrgb TextColor = new ImGearARTXMLrgb();

            /// <summary>
            /// Default run: a font name from the string table, size 11 and style 0, with a fresh
            /// zeroed color object.
            /// </summary>
            public TextRun(string text)
            {
                Text = text;
                Font.Name = StringTableTwo.GetString(1958999560);
                Font.Size = 11f;
                Font.Style = 0;
            }

            /// <summary>
            /// Keeps the given font and color objects themselves, so later changes through either
            /// reference affect both.
            /// </summary>
            public TextRun(string text, ImGearARTXMLfont font, ImGearARTXMLrgb textColor)
            {
                Text = text;
                Font = font;
                TextColor = textColor;
            }

            /// <summary>
            /// Copies formatting from Windows Forms values. The FontStyle flags are stored as their
            /// integer value, and the color's alpha is dropped.
            /// </summary>
            public TextRun(string text, System.Drawing.Font font, System.Drawing.Color color, HorizontalAlignment alignment, int charOffset)
            {
                Text = text;
                Font.Name = font.Name;
                Font.Size = font.Size;
                Font.Style = (int)font.Style;
                TextColor.Red = color.R;
                TextColor.Green = color.G;
                TextColor.Blue = color.B;
                Alignment = alignment;
                CharOffset = charOffset;
            }

            /// <summary>
            /// True when the run is not left-aligned or is raised or lowered.
            /// </summary>
            public bool HasAlignmentOrOffset()
            {
                if (Alignment != HorizontalAlignment.Left)
                {
                    return true;
                }
                return CharOffset != 0;
            }

            /// <summary>
            /// Compares the run with the formatting the RichTextBox reports. Font size is compared
            /// exactly as float, and TextColor.Reserved is ignored.
            /// </summary>
            public bool MatchesFormat(System.Drawing.Font font, System.Drawing.Color color, HorizontalAlignment alignment, int charOffset)
            {
                if (Font.Name != font.Name)
                {
                    return false;
                }
                if (Font.Size != font.Size)
                {
                    return false;
                }
                if (Font.Style != (int)font.Style)
                {
                    return false;
                }
                if (TextColor.Red != color.R)
                {
                    return false;
                }
                if (TextColor.Green != color.G)
                {
                    return false;
                }
                if (TextColor.Blue != color.B)
                {
                    return false;
                }
                if (Alignment != alignment)
                {
                    return false;
                }
                return CharOffset == charOffset;
            }

            /// <summary>
            /// Same fields as MatchesFormat, compared between two runs. ParseRichText uses it to
            /// merge neighbouring text nodes.
            /// </summary>
            public bool HasSameFormat(TextRun other)
            {
                if (Font.Name != other.Font.Name)
                {
                    return false;
                }
                if (Font.Size != other.Font.Size)
                {
                    return false;
                }
                if (Font.Style != other.Font.Style)
                {
                    return false;
                }
                if (TextColor.Red != other.TextColor.Red)
                {
                    return false;
                }
                if (TextColor.Green != other.TextColor.Green)
                {
                    return false;
                }
                if (TextColor.Blue != other.TextColor.Blue)
                {
                    return false;
                }
                if (Alignment != other.Alignment)
                {
                    return false;
                }
                return CharOffset == other.CharOffset;
            }

            /// <summary>
            /// Parses a style string of key:value pairs separated by ';'. Splitting on both ':' and
            /// ';' gives alternating key and value tokens, and a known key consumes the next token
            /// as its value. Nothing is trimmed, so a token with a leading space does not match a
            /// key. A null tag leaves the run unchanged.
            /// </summary>
            public void ParseTag(string tag)
            {
                if (tag == null)
                {
                    return;
                }
                // For example, "a:1;b:2" splits into a, 1, b, 2. The ':' inside a value such as
                // rgb(…) would split it too, so values themselves must not contain ':' or ';'.
                string[] parts = tag.Split(new char[] { ':', ';' });
                for (int i = 0; i < parts.Length; i++)
                {
                    string key = parts[i];
                    if (key == null)
                    {
                        continue;
                    }
                    // The key-to-case table is built on first use and kept in
                    // LookupIndexes.IndexByKey for later calls. Unknown keys are skipped.
                    if (LookupIndexes.IndexByKey == null)
                    {
                        Dictionary<string, int> indexByKey = new Dictionary<string, int>(8);
                        indexByKey.Add(StringTableTwo.GetString(1958999606), 0);
                        indexByKey.Add(QuaternaryStrings.Lookup(1958999603), 1);
                        indexByKey.Add(StringTableThree.GetString(1958999602), 2);
                        indexByKey.Add(StringTableTwo.GetString(1958999605), 3);
                        indexByKey.Add(QuaternaryStrings.Lookup(1958999602), 4);
                        indexByKey.Add(StringTableThree.GetString(1958999601), 5);
                        indexByKey.Add(StringTableTwo.GetString(1958999604), 6);
                        indexByKey.Add(QuaternaryStrings.Lookup(1958999601), 7);
                        LookupIndexes.IndexByKey = indexByKey;
                    }
                    int index;
                    // Dictionary lookups here are ordinal and case-sensitive.
                    if (!LookupIndexes.IndexByKey.TryGetValue(key, out index))
                    {
                        continue;
                    }
                    switch (index)
                    {
                        case 0:
                            // A key as the last token would move i past the end and throw
                            // IndexOutOfRangeException.
                            i++;
                            Font.Name = ToStandardFontName(parts[i]);
                            break;
                        case 1:
                            i++;
                            // Takes the text before the first 'p' and parses it with the invariant
                            // culture, so "12pt" gives 12 and "10.5pt" gives 10.5.
                            Font.Size = Convert.ToSingle(parts[i].Split(new char[] { 'p' })[0], NumberFormatInfo.InvariantInfo);
                            break;
                        case 2:
                            i++;
                            // Cases 2 to 4 add 1, 2, 4 or 8 to Style. These are the same bit
                            // values that ToRtfString tests and that System.Drawing.FontStyle uses
                            // for Bold, Italic, Underline and Strikeout.
                            if (parts[i] == TertiaryStrings.Lookup(1958999601))
                            {
                                Font.Style++;
                            }
                            break;
                        case 3:
                            i++;
                            if (parts[i] == PrimaryStrings.Lookup(1958999560))
                            {
                                Font.Style += 2;
                            }
                            break;
                        case 4:
                            i++;
                            if (parts[i] == StringTableTwo.GetString(1958999563))
                            {
                                Font.Style += 4;
                            }
                            if (parts[i] == TertiaryStrings.Lookup(1958999600))
                            {
                                Font.Style += 8;
                            }
                            break;
                        case 5:
                            i++;
                            // A fresh color replaces the old one even when neither format below
                            // matches, leaving a new object's values.
                            TextColor = new ImGearARTXMLrgb();
                            if (parts[i].StartsWith(StringTableOne.GetString(1958999606)))
                            {
                                // Two hex digits each at offsets 1, 3 and 5 after a one-character
                                // prefix. If those six characters are "ff8000", the result is 255,
                                // 128, 0.
                                TextColor.Red = ParseColorComponent(parts[i].Substring(1, 2));
                                TextColor.Green = ParseColorComponent(parts[i].Substring(3, 2));
                                TextColor.Blue = ParseColorComponent(parts[i].Substring(5, 2));
                            }
                            else if (parts[i].StartsWith(QuaternaryStrings.Lookup(1958999600)))
                            {
                                // Drops a four-character prefix and the trailing ')', then splits
                                // on commas, so "10,20,30)" left after the prefix gives 10, 20,
                                // 30. Each part is parsed as a decimal byte.
                                string[] rgb = parts[i].Substring(4).TrimEnd(')').Split(',');
                                TextColor.Red = Convert.ToByte(rgb[0]);
                                TextColor.Green = Convert.ToByte(rgb[1]);
                                TextColor.Blue = Convert.ToByte(rgb[2]);
                            }
                            break;
                        case 6:
                            i++;
                            // The three checks are independent ifs, and a value that matches none
                            // leaves Alignment unchanged.
                            if (parts[i] == StringTableOne.GetString(1958999605))
                            {
                                Alignment = HorizontalAlignment.Left;
                            }
                            if (parts[i] == SecondaryStrings.Lookup(1958999564))
                            {
                                Alignment = HorizontalAlignment.Right;
                            }
                            if (parts[i] == StringTableTwo.GetString(1958999562))
                            {
                                Alignment = HorizontalAlignment.Center;
                            }
                            break;
                        case 7:
                            i++;
                            // Chooses subscript or superscript by prefix; if both prefixes
                            // matched, the superscript check runs last and wins.
                            if (parts[i].StartsWith(StringTableOne.GetString(1958999604)))
                            {
                                CharOffset = SubscriptOffset;
                            }
                            if (parts[i].StartsWith(StringTableThree.GetString(1958999600)))
                            {
                                CharOffset = SuperscriptOffset;
                            }
                            break;
                    }
                }
            }

            /// <summary>
            /// Builds the RTF control fragment for this run's formatting. A starting fragment is
            /// followed by color, alignment (left adds nothing), the offset direction, the style
            /// bits from 8 down to 1, the size, and the dictionary font name. A null Font stops
            /// after the offset part.
            /// </summary>
            public string ToRtfString()
            {
                string result = PrimaryStrings.Lookup(1958999592);
                if (TextColor != null)
                {
                    result += string.Format(SecondaryStrings.Lookup(1958999555), TextColor.Red, TextColor.Green, TextColor.Blue);
                }
                if (Alignment == HorizontalAlignment.Center)
                {
                    result += string.Format(TertiaryStrings.Lookup(1958999607), new object[0]);
                }
                else if (Alignment == HorizontalAlignment.Right)
                {
                    result += string.Format(SecondaryStrings.Lookup(1958999554), new object[0]);
                }
                if (CharOffset < 0)
                {
                    result += string.Format(StringTableOne.GetString(1958999563), new object[0]);
                }
                else if (CharOffset > 0)
                {
                    result += string.Format(PrimaryStrings.Lookup(1958999567), new object[0]);
                }
                // Because of this early return, a run without a font has no size or font name.
                if (Font == null)
                {
                    return result;
                }
                // Scales an offset run's size by 3/2 on the run itself before writing it, undoing
                // ToRtf's 2/3. For example, 8 becomes 12.
                if (CharOffset != 0)
                {
                    Font.Size = PdfPage.FromSubscriptSize(Font.Size);
                }
                // Each style bit is tested separately, so a combined value such as 3 writes both
                // the 2 and the 1 fragments.
                if ((Font.Style & 8) > 0)
                {
                    result += string.Format(QuaternaryStrings.Lookup(1958999607), new object[0]);
                }
                if ((Font.Style & 4) > 0)
                {
                    result += string.Format(StringTableThree.GetString(1958999607), new object[0]);
                }
                if ((Font.Style & 2) > 0)
                {
                    result += string.Format(StringTableTwo.GetString(1958999561), new object[0]);
                }
                if ((Font.Style & 1) > 0)
                {
                    result += string.Format(QuaternaryStrings.Lookup(1958999606), new object[0]);
                }
                // The size is formatted with the invariant culture, so a fractional size uses a
                // period.
                result += string.Format(CultureInfo.InvariantCulture, PrimaryStrings.Lookup(1958999566), Font.Size);
                // The font name is converted through the native converter; if that throws, the
                // name passes through unchanged.
                result += string.Format(SecondaryStrings.Lookup(1958999553), ToDictFontName(Font.Name));
                return result;
            }

            /// <summary>
            /// Converts a dictionary font name to a standard name. Any exception, such as the
            /// native library failing to load, returns the input unchanged.
            /// </summary>
            public string ToStandardFontName(string dictName)
            {
                StringBuilder name = new StringBuilder(256);
                try
                {
                    FontNameFromDict(dictName, name);
                }
                catch (Exception)
                {
                    return dictName;
                }
                return name.ToString();
            }

            /// <summary>
            /// Reverse of ToStandardFontName with the same fallback: on any exception the input
            /// name is returned.
            /// </summary>
            public string ToDictFontName(string standardName)
            {
                StringBuilder name = new StringBuilder(256);
                try
                {
                    FontNameToDict(standardName, name);
                }
                catch (Exception)
                {
                    return standardName;
                }
                return name.ToString();
            }

            /// <summary>
            /// Parses one color component. Strings that are not two characters long are read as
            /// decimal. Two specific two-character values return 0, and any other pair is read as
            /// hex, so "80" gives 128.
            /// </summary>
            private byte ParseColorComponent(string value)
            {
                if (value.Length != 2)
                {
                    return Convert.ToByte(value);
                }
                if (value == QuaternaryStrings.Lookup(1958999605))
                {
                    return 0;
                }
                if (value == TertiaryStrings.Lookup(1958999606))
                {
                    return 0;
                }
                // Hex parsing throws FormatException for characters outside 0–9 and a–f or A–F.
                return Convert.ToByte(value, 16);
            }

            /// <summary>
            /// Deep copy: new font and color objects hold the same values, so ParseRichText can
            /// change a clone without affecting its parent on the stack. Text is taken through the
            /// one-argument constructor, whose default font name is then overwritten.
            /// </summary>
            public TextRun Clone()
            {
                TextRun copy = new TextRun(Text);
                copy.Font = new ImGearARTXMLfont();
                copy.Font.Name = Font.Name;
                copy.Font.Size = Font.Size;
                copy.Font.Style = Font.Style;
                copy.TextColor = new ImGearARTXMLrgb();
                copy.TextColor.Red = TextColor.Red;
                copy.TextColor.Green = TextColor.Green;
                copy.TextColor.Blue = TextColor.Blue;
                copy.TextColor.Reserved = TextColor.Reserved;
                copy.Alignment = Alignment;
                copy.CharOffset = CharOffset;
                return copy;
            }
        }

        /// <summary>
        /// Static conversions between Rotation values, orientation modes and rotated points. The
        /// Rotation enum's numeric values are treated as degrees throughout.
        /// </summary>
        private class PageRotationHelper
        {
            public PageRotationHelper()
            {
            }

            /// <summary>
            /// Difference of two rotations, wrapped into 0–359. 90 − 270 = −180, which becomes 180.
            /// For inputs among 0, 90, 180 and 270, the result is always one of those four.
            /// </summary>
            public static Rotation GetRotationDelta(Rotation first, Rotation second)
            {
                int delta = (int)first - (int)second;
                if (delta < 0)
                {
                    delta += 360;
                }
                return (Rotation)delta;
            }

            /// <summary>
            /// Rotates a fixed point by the given angle about the origin, then shifts it by the
            /// rect's Right and/or Top so the result lands back in the rect's positive range.
            /// Example: 180° with Right 100 and Top 200 maps (10, 20) to (90, 180).
            /// </summary>
            public static ImGearPDFFixedPoint RotatePoint(ImGearPDFFixedPoint point, Rotation rotation, ImGearPDFFixedRect rect)
            {
                ImGearPDFFixedPoint result = new ImGearPDFFixedPoint();
                double angle = (int)rotation * 3.14159265359 / 180d;
                double m11 = Math.Cos(angle);
                double m21 = Math.Sin(angle);
                double m12 = -Math.Sin(angle);
                double m22 = Math.Cos(angle);
                int offsetX = 0;
                int offsetY = 0;
                // 90° shifts by Right, 180° by both Right and Top, and 270° by Top; 0° adds no
                // offset.
                if (rotation == Rotation.Degrees90)
                {
                    offsetX = rect.Right;
                }
                else if (rotation == Rotation.Degrees180)
                {
                    offsetX = rect.Right;
                    offsetY = rect.Top;
                }
                else if (rotation == Rotation.Degrees270)
                {
                    offsetY = rect.Top;
                }
                // The cast truncates toward zero, so tiny floating errors from the sine and cosine
                // of multiples of 90° can move a result by one unit.
                result.H = (int)(m11 * point.H + m12 * point.V) + offsetX;
                result.V = (int)(m21 * point.H + m22 * point.V) + offsetY;
                return result;
            }

            /// <summary>
            /// BOTTOM_RIGHT gives 180. RIGHT_TOP gives 270, or 90 when mirrored, and LEFT_BOTTOM
            /// gives 90, or 270 when mirrored. Every other mode gives 0. For these four cases it is
            /// the inverse of ToOrientationMode.
            /// </summary>
            public static Rotation ToRotationValue(ImGearOrientationModes mode, bool mirrored)
            {
                switch (mode)
                {
                    case ImGearOrientationModes.BOTTOM_RIGHT:
                        return Rotation.Degrees180;
                    case ImGearOrientationModes.RIGHT_TOP:
                        return mirrored ? Rotation.Degrees90 : Rotation.Degrees270;
                    case ImGearOrientationModes.LEFT_BOTTOM:
                        return mirrored ? Rotation.Degrees270 : Rotation.Degrees90;
                    default:
                        return Rotation.Degrees0;
                }
            }

            /// <summary>
            /// Casts the integer to an orientation mode; values outside the named modes fall to
            /// Degrees0.
            /// </summary>
            public static Rotation ToRotationValue(int mode, bool mirrored)
            {
                return ToRotationValue((ImGearOrientationModes)mode, mirrored);
            }

            /// <summary>
            /// Degrees90 gives LEFT_BOTTOM, or RIGHT_TOP when mirrored; Degrees270 gives the
            /// opposite pair; Degrees180 gives BOTTOM_RIGHT; every other value gives TOP_LEFT.
            /// </summary>
            public static ImGearOrientationModes ToOrientationMode(Rotation rotation, bool mirrored)
            {
                switch (rotation)
                {
                    case Rotation.Degrees90:
                        return mirrored ? ImGearOrientationModes.RIGHT_TOP : ImGearOrientationModes.LEFT_BOTTOM;
                    case Rotation.Degrees180:
                        return ImGearOrientationModes.BOTTOM_RIGHT;
                    case Rotation.Degrees270:
                        return mirrored ? ImGearOrientationModes.LEFT_BOTTOM : ImGearOrientationModes.RIGHT_TOP;
                    default:
                        return ImGearOrientationModes.TOP_LEFT;
                }
            }

            /// <summary>
            /// Casts an integer angle to Rotation. Only exact 90, 180 and 270 map to something
            /// other than TOP_LEFT.
            /// </summary>
            public static ImGearOrientationModes ToOrientationMode(int rotation, bool mirrored)
            {
                return ToOrientationMode((Rotation)rotation, mirrored);
            }
        }
    }
}
