using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using FilterDefinitions;
using ImageGear.Core;

namespace ImageGear.Formats.PDF
{
    /// <summary>A PDF document loaded by a format driver: its pages and bookmarks.</summary>
    public sealed class ImGearPDFDocument : ImGearDocument, IDisposable
    {
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_GetRoot")]
        private static extern IntPtr Bookmark_GetRoot(IntPtr document);

        private readonly PdfDocumentHandle m_Handle;

        internal ImGearPDFDocument()
        {
            Pages = new ImGearPDFDocumentPageArray(this);
        }

        internal ImGearPDFDocument(PdfDocumentHandle handle, PageSpec pageSpec)
            : this()
        {
            m_Handle = handle;
        }

        internal PdfDocumentHandle Handle
        {
            get { return m_Handle; }
        }

        /// <summary>Gets the loaded pages; a page is read from the document when it is first got.</summary>
        public ImGearPDFDocumentPageArray Pages { get; }

        /// <summary>Gets the index in the document of the first loaded page.</summary>
        public int FirstPageIndex { get; internal set; }

        /// <summary>Gets the number of loaded pages.</summary>
        public int LoadedPageCount { get; internal set; }

        /// <summary>Gets the root bookmark of the document (the outline root).</summary>
        public ImGearPDFBookmark GetBookmark()
        {
            ImGearPDFBookmark root = null;
            try
            {
                IntPtr result = Bookmark_GetRoot(m_Handle.handle);
                if (result != IntPtr.Zero)
                    root = new ImGearPDFBookmark(result);
            }
            catch (Exception e)
            {
                m_Handle.ReportError(e);
            }
            return root;
        }

        internal ImGearPDFPage LoadPage(int index)
        {
            return new ImGearPDFPage(m_Handle.GetPage(FirstPageIndex + index), ImGearMetadataFormats.PDF);
        }

        /// <summary>Releases the loaded pages and the document.</summary>
        public void Dispose()
        {
            Pages.Dispose();
            if (m_Handle != null)
                m_Handle.Dispose();
        }
    }

    /// <summary>The loaded pages of an <see cref="ImGearPDFDocument"/>.</summary>
    public sealed class ImGearPDFDocumentPageArray
    {
        private readonly ImGearPDFDocument m_Document;
        private readonly List<ImGearPDFPage> m_Pages = new List<ImGearPDFPage>();

        internal ImGearPDFDocumentPageArray(ImGearPDFDocument document)
        {
            m_Document = document;
        }

        /// <summary>Gets the number of page slots.</summary>
        public int Count
        {
            get { return m_Pages.Count; }
        }

        /// <summary>Gets a page; an empty slot is loaded from the document first.</summary>
        public ImGearPDFPage this[int index]
        {
            get
            {
                if (m_Pages[index] == null)
                    m_Pages[index] = m_Document.LoadPage(index);
                return m_Pages[index];
            }
        }

        internal void AddPage(ImGearPDFPage page)
        {
            m_Pages.Add(page);
        }

        internal void Dispose()
        {
            foreach (ImGearPDFPage page in m_Pages)
            {
                if (page != null)
                    page.Dispose();
            }
            m_Pages.Clear();
        }
    }
}
