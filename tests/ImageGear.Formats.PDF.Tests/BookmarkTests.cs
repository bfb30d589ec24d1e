/*
 * Tests outline reading and editing through ImGearPDFBookmark on a small PDF built from object
 * strings. Most tests change bookmarks through held objects and then check the result through a
 * fresh doc.GetBookmark() read, so each edit has to reach the document itself. The tests cover
 * tree navigation, inserting and moving nodes, edits that must be ignored, outline creation,
 * title, flag, open-state and colour changes, actions, and reading and writing dictionaries and
 * arrays.
 */
using System.Collections.Generic;
using System.Text;
using ImageGear.Core;
using Xunit;

namespace ImageGear.Formats.PDF.Tests
{
    public class BookmarkTests
    {
        /// <summary>
        /// 1.5 in 16.16 fixed point is 0x10000 + 0x8000, which is what the /Depth 1.5 entry in
        /// Load's PDF reads as.
        /// </summary>
        private const int OneAndAHalf = 0x18000;

        [Fact]
        public void ReadsAndNavigatesTheOutlineOfALoadedDocument()
        {
            ImGearPDFBookmark root = Load().GetBookmark();
            ImGearPDFBookmark c1 = root.GetFirstChild(), c2 = root.GetLastChild();
            Assert.Equal(new[] { "", "Chapter 1", "Chapter 2" }, new[] { root.Title, c1.Title, c2.Title });
            // The counts match the /Count entries in Load's PDF, and Chapter 2 has no /Count
            // entry, so it reads as 0.
            Assert.Equal(new[] { 4, 2, 0 }, new[] { root.Count, c1.Count, c2.Count });
            // Indent is the depth below the root: 0 for the root, 1 for a chapter and 2 for a
            // grandchild such as 1.1.
            Assert.Equal(new[] { 0, 1, 2 }, new[] { root.Indent, c1.Indent, c1.GetFirstChild().Indent });
            Assert.True(root.HasChildren && c1.HasChildren && !c2.HasChildren);
            // Chapter 1's positive /Count marks it open, and Chapter 2 has no /Count, so it is
            // closed.
            Assert.True(root.Open && c1.Open && !c2.Open);
            ImGearPixel red = c1.GetColor();
            // The /C [1 0 0] entry reads back as three channels with the value 1 scaled to 255.
            Assert.Equal(new[] { 3, 255, 0, 0 }, new[] { red.ChannelCount, red[0], red[1], red[2] });
            Assert.Null(c2.GetColor());

            Assert.Equal("Chapter 2", c1.GetNext().Title);
            Assert.Equal("Chapter 1", c2.GetPrev().Title);
            Assert.Equal("1.2", c1.GetFirstChild().GetNext().Title);
            Assert.Equal("1.1", c1.GetLastChild().GetPrev().Title);
            Assert.Equal("Chapter 1", c1.GetLastChild().GetParent().Title);
            Assert.Equal(0, c2.GetParent().Indent);
            Assert.Null(root.GetParent());
            Assert.Null(c2.GetNext());
            Assert.Null(c1.GetPrev());

            // The second argument of FindTitle is a depth. With -1 the search goes to any depth,
            // with 2 from the root it reaches grandchildren, and with 1 it checks only direct
            // children. That is why 1.2 is not found one level below the root, and why nothing is
            // found below the childless Chapter 2.
            Assert.Equal("1.2", root.FindTitle("1.2", -1).Title);
            Assert.Equal("1.2", root.FindTitle("1.2", 2).GetParent().FindTitle("1.2", 1).Title);
            Assert.Null(root.FindTitle("1.2", 1));
            Assert.Null(c2.FindTitle("1.1", -1));
            Assert.Null(root.FindTitle("Chapter 9", -1));
        }

        [Fact]
        public void EditsOfTheTreeShowInAFreshRead()
        {
            ImGearPDFDocument doc = Load();
            ImGearPDFBookmark root = doc.GetBookmark();
            ImGearPDFBookmark c1 = root.GetFirstChild(), c2 = root.GetLastChild();
            ImGearPDFBookmark b11 = c1.GetFirstChild(), b12 = c1.GetLastChild();

            // 1.3 is appended and then moved in front of 1.2, giving [1.1,1.3,1.2]. Then 1.1 is
            // moved after 1.2, giving [1.3,1.2,1.1].
            ImGearPDFBookmark b13 = c1.AddNewChild("1.3");
            b13.Unlink();
            b12.AddPrev(b13);
            b11.Unlink();
            b12.AddNext(b11);
            Assert.Equal("Chapter 1[1.3,1.2,1.1],Chapter 2", Tree(doc.GetBookmark()));

            // AddNewSibling inserts directly after Chapter 1, not at the end of the list.
            ImGearPDFBookmark c1b = c1.AddNewSibling("Chapter 1b");
            Assert.Equal("Chapter 1[1.3,1.2,1.1],Chapter 1b,Chapter 2", Tree(doc.GetBookmark()));
            c1b.Unlink();
            c2.AddChild(c1b);
            root.AddNewChild("Chapter 3");
            Assert.Equal("Chapter 1[1.3,1.2,1.1],Chapter 2[Chapter 1b],Chapter 3", Tree(doc.GetBookmark()));

            // AddSubtree makes a deep copy titled Copy: removing 1.2 from Chapter 1 afterwards
            // leaves the copy's 1.2 in place.
            c2.AddSubtree(c1, "Copy");
            b12.Remove();
            Assert.Equal("Chapter 1[1.3,1.1],Chapter 2[Copy[1.3,1.2,1.1]],Chapter 3", Tree(doc.GetBookmark()));
            // 9 counts every bookmark below the root: 3 top-level bookmarks, 2 under Chapter 1 and
            // 4 in Chapter 2's subtree.
            Assert.Equal(9, doc.GetBookmark().Count);
            Assert.False(doc.GetBookmark().FindTitle("Chapter 2", 1).Open);
            // The copied 1.2 still carries the Launch action of the original.
            Assert.Equal("notes.txt", c2.FindTitle("1.2", -1).GetAction().GetFileName());
        }

        [Fact]
        public void EditsThatWouldBreakTheTreeChangeNothing()
        {
            ImGearPDFDocument doc = Load();
            ImGearPDFBookmark root = doc.GetBookmark();
            ImGearPDFBookmark c1 = root.GetFirstChild(), c2 = root.GetLastChild(), b11 = c1.GetFirstChild();
            string before = Tree(root);

            // Each of these edits is expected to be ignored: moving bookmarks that are still
            // linked, giving the root a sibling, removing the root, and retitling or closing the
            // root.
            c2.AddChild(b11);
            c2.AddNext(c1);
            ImGearPDFBookmark x = c2.AddNewChild("x");
            x.Unlink();
            root.AddNext(x);
            root.AddPrev(x);
            root.Remove();
            root.Title = "Root";
            root.Open = false;
            Assert.Equal(before, Tree(doc.GetBookmark()));
            Assert.True(doc.GetBookmark().Open && doc.GetBookmark().Title == "");

            c1.Unlink();
            // Both edits would put Chapter 1 inside its own subtree, so the tree keeps Chapter 1
            // unlinked and shows only Chapter 2.
            b11.AddNext(c1);
            c1.GetLastChild().AddChild(c1);
            Assert.Equal("Chapter 2", Tree(doc.GetBookmark()));
            root.AddChild(c1);
            Assert.Equal("Chapter 2,Chapter 1[1.1,1.2]", Tree(doc.GetBookmark()));

            // With a null title, the expected tree shows Chapter 1's children copied straight
            // under Chapter 2, with no node for Chapter 1 itself. The first copied child is then
            // renamed.
            c2.AddSubtree(c1, null);
            c2.GetFirstChild().Title = "copy";
            b11.Remove();
            Assert.Equal("Chapter 2[copy,1.2],Chapter 1[1.2]", Tree(doc.GetBookmark()));
            // A removed bookmark reads an empty title and has no parent.
            Assert.Equal("", b11.Title);
            Assert.Null(b11.GetParent());
        }

        [Fact]
        public void ADocumentWithoutOutlinesGetsThemWithItsFirstBookmark()
        {
            FormatDriverBase driver = TestFiles.PdfDriver();
            // TestFiles.Pages builds a PDF without outlines, yet GetBookmark still returns an
            // empty root. Adding the first child is expected to create the outline.
            ImGearPDFDocument doc = (ImGearPDFDocument)driver.LoadDocument(new ByteStream(TestFiles.Pages(100, 100)), 0, -1, null, driver.BuildOptions());
            ImGearPDFBookmark root = doc.GetBookmark();
            Assert.True(root.Count == 0 && !root.HasChildren && root.GetFirstChild() == null);
            Assert.Null(root.FindTitle("A", -1));
            root.AddNewChild("A").AddNewSibling("B");
            Assert.Equal("A,B", Tree(doc.GetBookmark()));
            Assert.Equal(1, root.FindTitle("B", 1).Indent);
        }

        [Fact]
        public void TitleFlagsOpenAndColourChangeAsAFreshReadShows()
        {
            ImGearPDFDocument doc = Load();
            ImGearPDFBookmark c1 = doc.GetBookmark().GetFirstChild(), c2 = c1.GetNext();
            Assert.Equal(ImGearPDFBookmarkFlags.NONE, c1.Flags);
            // The title mixes Latin-1 and CJK characters, to check that it survives being written
            // and read back.
            c1.Title = "Kapitel 1 \u00fcber \u4e2d";
            c1.Flags = ImGearPDFBookmarkFlags.BOLD | ImGearPDFBookmarkFlags.ITALIC;
            c1.Open = false;
            c2.Open = true;
            ImGearPixel colour = new ImGearPixel(3, 8);
            colour[1] = 200;
            colour[2] = 255;
            // Channel 0 of the new pixel is left unset and reads back as 0. The one-channel gray
            // value 128 reads back as three equal channels.
            c2.SetColor(colour);
            ImGearPixel gray = new ImGearPixel(1, 8);
            gray[0] = 128;
            c1.SetColor(gray);

            ImGearPDFBookmark f1 = doc.GetBookmark().FindTitle("Kapitel 1 \u00fcber \u4e2d", 1), f2 = f1.GetNext();
            Assert.Equal("Kapitel 1 \u00fcber \u4e2d", f1.Title);
            Assert.Equal(ImGearPDFBookmarkFlags.BOLD | ImGearPDFBookmarkFlags.ITALIC, f1.Flags);
            Assert.False(f1.Open);
            Assert.True(f2.Open);
            ImGearPixel read = f2.GetColor();
            Assert.Equal(new[] { 0, 200, 255 }, new[] { read[0], read[1], read[2] });
            read = f1.GetColor();
            Assert.Equal(new[] { 128, 128, 128 }, new[] { read[0], read[1], read[2] });
            f1.Open = true;
            Assert.True(doc.GetBookmark().GetFirstChild().Open);
        }

        /// <summary>SetAction within a document and from another one, whose copy must outlive its source.</summary>
        [Fact]
        public void ActionsGiveTypeFileAndDestinationAndMoveBetweenBookmarks()
        {
            ImGearPDFDocument doc = Load();
            ImGearPDFBookmark root = doc.GetBookmark();
            ImGearPDFAction goTo = root.FindTitle("1.1", -1).GetAction(), launch = root.FindTitle("1.2", -1).GetAction();
            Assert.Equal("GoTo", goTo.Type.String);
            Assert.NotNull(goTo.GetDestination());
            Assert.Equal("Launch", launch.Type.String);
            Assert.Equal("notes.txt", launch.GetFileName());
            Assert.Null(launch.GetDestination());
            ImGearPDFAction named = root.FindTitle("Chapter 2", 1).GetAction();
            Assert.Equal("GoTo", named.Type.String);
            Assert.NotNull(named.GetDestination());

            // Setting 1.2's action on 1.1 makes 1.1 a Launch of notes.txt, and RemoveAction leaves
            // Chapter 2 with no action.
            root.FindTitle("1.1", -1).SetAction(launch);
            root.FindTitle("Chapter 2", 1).RemoveAction();
            ImGearPDFDocument other = Load("world");
            using (ImGearPDFBookmark r = other.GetBookmark())
            using (ImGearPDFBookmark b = r.FindTitle("1.2", -1))
            using (ImGearPDFAction a = b.GetAction())
                root.GetFirstChild().SetAction(a);
            other.Dispose();
            Load("xxxxx");
            root = doc.GetBookmark();
            ImGearPDFAction moved = root.FindTitle("1.1", -1).GetAction(), copied = root.GetFirstChild().GetAction();
            Assert.Equal(new[] { "Launch", "notes.txt" }, new[] { moved.Type.String, moved.GetFileName() });
            Assert.Null(root.FindTitle("Chapter 2", 1).GetAction());
            Assert.Equal("world", Encoding.ASCII.GetString(((ImGearPDFBasStream)copied.GetDictionary().Get(Atom("Info"))).Value));
        }

        [Fact]
        public void CosDictionaryAndArrayOfAnActionReadAndChangeEveryType()
        {
            ImGearPDFDocument doc = Load();
            ImGearPDFBasDict d = doc.GetBookmark().FindTitle("1.2", -1).GetAction().GetDictionary();
            Assert.Equal(ImGearPDFBasicType.DICTIONARY, d.Type);
            Assert.True(d.Known(Atom("S")) && !d.Known(Atom("Missing")));
            Assert.Equal("Launch", ((ImGearPDFBasName)d.Get(Atom("S"))).Value.String);
            Assert.Equal("notes.txt", ((ImGearPDFBasString)d.Get(Atom("F"))).Value);
            Assert.True(((ImGearPDFBasBool)d.Get(Atom("NewWindow"))).Value);
            // /Depth 1.5 reads as a FIXED object holding OneAndAHalf, and the stream's Length of 5
            // is the byte count of "hello".
            Assert.Equal(OneAndAHalf, ((ImGearPDFBasFixed)d.Get(Atom("Depth"))).Value);
            ImGearPDFBasStream info = (ImGearPDFBasStream)d.Get(Atom("Info"));
            Assert.Equal("hello", Encoding.ASCII.GetString(info.Value));
            Assert.Equal(5, ((ImGearPDFBasInt)info.Dict.Get(Atom("Length"))).Value);
            // A missing key returns an object of type NULL rather than a null reference.
            Assert.Equal(ImGearPDFBasicType.NULL, d.Get(Atom("Missing")).Type);

            d.PutInt(Atom("N"), false, 7);
            d.PutFixed(Atom("R"), true, -OneAndAHalf);
            d.PutBool(Atom("B"), false, false);
            d.PutName(Atom("Nm"), false, Atom("Foo"));
            d.Put(Atom("Depth"), new ImGearPDFBasNull());
            d.Remove(Atom("NewWindow"));
            // F becomes a dictionary whose UF holds the old notes.txt string, and GetFileName is
            // still expected to give notes.txt.
            info.Dict.Put(Atom("UF"), d.Get(Atom("F")));
            d.Put(Atom("F"), info.Dict);

            ImGearPDFAction goTo = doc.GetBookmark().FindTitle("1.1", -1).GetAction();
            ImGearPDFBasArray a = (ImGearPDFBasArray)goTo.GetDictionary().Get(Atom("D"));
            Assert.Equal(5, a.Length);
            Assert.Equal(ImGearPDFBasicType.DICTIONARY, a.Get(0).Type);
            Assert.Equal("XYZ", ((ImGearPDFBasName)a.Get(1)).Value.String);
            Assert.Equal(200, ((ImGearPDFBasInt)a.Get(3)).Value);
            // An index past the end, here 9 of 5, reads as a NULL object.
            Assert.Equal(ImGearPDFBasicType.NULL, a.Get(9).Type);
            a.PutFixed(2, false, OneAndAHalf);
            a.PutInt(3, true, -4);
            a.PutBool(5, false, true);
            a.PutName(7, false, Atom("End"));
            a.Put(4, new ImGearPDFBasNull());
            a.Remove(a.Get(1));
            a.RemoveAt(0);

            ImGearPDFAction launch = doc.GetBookmark().FindTitle("1.2", -1).GetAction();
            Assert.Equal("notes.txt", launch.GetFileName());
            d = launch.GetDictionary();
            Assert.Equal(7, ((ImGearPDFBasInt)d.Get(Atom("N"))).Value);
            Assert.Equal(-OneAndAHalf, ((ImGearPDFBasFixed)d.Get(Atom("R"))).Value);
            Assert.False(((ImGearPDFBasBool)d.Get(Atom("B"))).Value);
            Assert.Equal("Foo", ((ImGearPDFBasName)d.Get(Atom("Nm"))).Value.String);
            Assert.False(d.Known(Atom("Depth")) || d.Known(Atom("NewWindow")));
            a = (ImGearPDFBasArray)doc.GetBookmark().FindTitle("1.1", -1).GetAction().GetDictionary().Get(Atom("D"));
            var types = new List<ImGearPDFBasicType>();
            for (uint i = 0; i < a.Length; i++)
                types.Add(a.Get(i).Type);
            Assert.Equal(new[] { ImGearPDFBasicType.FIXED, ImGearPDFBasicType.INTEGER, ImGearPDFBasicType.NULL,
                ImGearPDFBasicType.BOOLEAN, ImGearPDFBasicType.NULL, ImGearPDFBasicType.NAME }, types.ToArray());
            Assert.Equal(OneAndAHalf, ((ImGearPDFBasFixed)a.Get(0)).Value);
            Assert.Equal(-4, ((ImGearPDFBasInt)a.Get(1)).Value);
            Assert.Equal("End", ((ImGearPDFBasName)a.Get(5)).Value.String);
        }

        private static ImGearPDFAtom Atom(string text)
        {
            return new ImGearPDFAtom(text);
        }

        /// <summary>The titles below a bookmark, children in brackets.</summary>
        private static string Tree(ImGearPDFBookmark parent)
        {
            var items = new List<string>();
            // Titles are listed recursively, with each bookmark's children in brackets, for
            // example "Chapter 1[1.1,1.2],Chapter 2".
            for (ImGearPDFBookmark b = parent.GetFirstChild(); b != null; b = b.GetNext())
                items.Add(b.HasChildren ? b.Title + "[" + Tree(b) + "]" : b.Title);
            return string.Join(",", items);
        }

        /// <summary>Chapter 1 (open, red: 1.1 GoTo page 2, 1.2 Launch notes.txt) and Chapter 2 (named destination).</summary>
        private static ImGearPDFDocument Load(string info = "hello")
        {
            // The objects are numbered in the order given, from 1 0 R onward. Chapter 2 points to
            // the named destination ch2 in the catalog's /Dests, and the last object is the Info
            // stream holding the given text.
            byte[] pdf = TestFiles.Pdf(
                "<< /Type /Catalog /Pages 2 0 R /Outlines 5 0 R /Dests << /ch2 [3 0 R /Fit] >> >>",
                "<< /Type /Pages /Kids [3 0 R 4 0 R] /Count 2 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 200 200] >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 200 200] >>",
                "<< /Type /Outlines /First 6 0 R /Last 9 0 R /Count 4 >>",
                "<< /Title (Chapter 1) /Parent 5 0 R /Next 9 0 R /First 7 0 R /Last 8 0 R /Count 2 /C [1 0 0] >>",
                "<< /Title (1.1) /Parent 6 0 R /Next 8 0 R /A << /S /GoTo /D [4 0 R /XYZ 0 200 0] >> >>",
                "<< /Title (1.2) /Parent 6 0 R /Prev 7 0 R /A << /S /Launch /F (notes.txt) /NewWindow true /Depth 1.5 /Info 10 0 R >> >>",
                "<< /Title (Chapter 2) /Parent 5 0 R /Prev 6 0 R /Dest /ch2 >>",
                TestFiles.Stream(info));
            FormatDriverBase driver = TestFiles.PdfDriver();
            return (ImGearPDFDocument)driver.LoadDocument(new ByteStream(pdf), 0, -1, null, driver.BuildOptions());
        }
    }
}
