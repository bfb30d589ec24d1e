using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
	/// <summary>
	/// A PDF Bookmark.
	/// </summary>
    public sealed class ImGearPDFBookmark : ImGearPDFObject
    {
        #region Wrappers

        /// <summary>
        /// Every import takes the native bookmark handle first. The getters below treat a zero
        /// IntPtr result as "none".
        /// </summary>
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_GetCount")]
        private static extern int Bookmark_GetCount(IntPtr bookmark);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_GetFlags")]
        private static extern ImGearPDFBookmarkFlags Bookmark_GetFlags(IntPtr bookmark);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_SetFlags")]
        private static extern void Bookmark_SetFlags(IntPtr bookmark, ImGearPDFBookmarkFlags flags);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_GetIndent")]
        private static extern int Bookmark_GetIndent(IntPtr bookmark);
        /// <summary>
        /// Returns the title length. Title calls it once with a null buffer and zero size to learn
        /// that length before the real read.
        /// </summary>
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_GetTitle")]
        private static extern int Bookmark_GetTitle(IntPtr bookmark, [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder title, int titleLen);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_SetTitle")]
        private static extern void Bookmark_SetTitle(IntPtr bookmark, [MarshalAs(UnmanagedType.LPStr)] string title, int titleLen);
        /// <summary>
        /// The bool results here and the isOpen argument use the default 4-byte Win32 BOOL
        /// marshaling.
        /// </summary>
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_HasChildren")]
        private static extern bool Bookmark_HasChildren(IntPtr bookmark);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_IsOpen")]
        private static extern bool Bookmark_IsOpen(IntPtr bookmark);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_SetOpen")]
        private static extern void Bookmark_SetOpen(IntPtr bookmark, bool isOpen);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_Delete")]
        private static extern void Bookmark_Delete(IntPtr bookmark);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_AddChild")]
        private static extern void Bookmark_AddChild(IntPtr bookmark, IntPtr child);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_AddNewChild")]
        private static extern IntPtr Bookmark_AddNewChild(IntPtr bookmark, [MarshalAs(UnmanagedType.LPStr)] string text);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_AddNewSibling")]
        private static extern IntPtr Bookmark_AddNewSibling(IntPtr bookmark, [MarshalAs(UnmanagedType.LPStr)] string text);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_AddNext")]
        private static extern void Bookmark_AddNext(IntPtr bookmark, IntPtr toAdd);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_AddPrev")]
        private static extern void Bookmark_AddPrev(IntPtr bookmark, IntPtr toAdd);
        /// <summary>
        /// A null sourceTitle marshals as a null pointer, which selects the first-level-only insert
        /// described on AddSubtree.
        /// </summary>
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_AddSubtree")]
        private static extern void Bookmark_AddSubtree(IntPtr bookmark, IntPtr subtree, [MarshalAs(UnmanagedType.LPStr)] string sourceTitle);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_Remove")]
        private static extern void Bookmark_Remove(IntPtr bookmark);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_GetAction")]
        private static extern IntPtr Bookmark_GetAction(IntPtr bookmark);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_GetColor")]
        private static extern bool Bookmark_GetColor(IntPtr bookmark, [In, Out] ImGearPDFDeviceN.HPPDFDeviceNBasicStruct color);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_SetColor")]
        private static extern void Bookmark_SetColor(IntPtr bookmark, [In] ImGearPDFDeviceN.HPPDFDeviceNBasicStruct color);
        /// <summary>
        /// titleLen is the title's byte count, which FindTitle computes with Encoding.Default.
        /// </summary>
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_GetByTitle")]
        private static extern IntPtr Bookmark_GetByTitle(IntPtr bookmark, [MarshalAs(UnmanagedType.LPStr)] string title, int titleLen, int maxDepth);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_GetFirstChild")]
        private static extern IntPtr Bookmark_GetFirstChild(IntPtr bookmark);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_GetLastChild")]
        private static extern IntPtr Bookmark_GetLastChild(IntPtr bookmark);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_GetNext")]
        private static extern IntPtr Bookmark_GetNext(IntPtr bookmark);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_GetParent")]
        private static extern IntPtr Bookmark_GetParent(IntPtr Bookmark);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_GetPrev")]
        private static extern IntPtr Bookmark_GetPrev(IntPtr bookmark);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_RemoveAction")]
        private static extern void Bookmark_RemoveAction(IntPtr bookmark);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_SetAction")]
        private static extern void Bookmark_SetAction(IntPtr bookmark, IntPtr action);
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDBookmark_Unlink")]
        private static extern void Bookmark_Unlink(IntPtr bookmark);
        #endregion Wrappers

        #region Initialization

        /// <summary>
        /// Wraps an existing native bookmark handle. The navigation and creation methods build
        /// their results this way.
        /// </summary>
        internal ImGearPDFBookmark(IntPtr Ptr)
        {
            handle = Ptr;
        }
        
        #endregion Initialization

        #region Properties
        /// <summary>
        /// Gets number of descendants.
        /// </summary>
        public int Count
        {
            get
            {
                int retVal = 0;
                try
                {
                    retVal = Bookmark_GetCount(handle);
                }
                catch (Exception exp)
                {
                    ReportError(exp);
                }
                return retVal;
            }
        }

        /// <summary>
        /// Gets/Sets Bookmark flags.
        /// </summary>
        public ImGearPDFBookmarkFlags Flags
        {
            get
            {
                // A failed read returns zero, the same as a bookmark whose flags value is zero.
                ImGearPDFBookmarkFlags retVal = 0;
                try
                {
                    retVal = Bookmark_GetFlags(handle);
                }
                catch (Exception exp)
                {
                    ReportError(exp);
                }
                return retVal;
            }
            set
            {
                try
                {
                    Bookmark_SetFlags(handle, value);
                }
                catch (Exception exp)
                {
                    ReportError(exp);
                }
            }
        }

        /// <summary>
        /// Gets value used for representing tree in the tree view.
        /// </summary>
        public int Indent
        {
            get
            {
                int retVal = 0;
                try
                {
                    retVal = Bookmark_GetIndent(handle);
                }
                catch (Exception exp)
                {
                    ReportError(exp);
                }
                return retVal;
            }
        }

        /// <summary>
        /// Gets/Sets Bookmark title. 
        /// </summary>
        public string Title
        {
            get
            {
                System.Text.StringBuilder retVal = null;
                try
                {
                    // The first call, with a null buffer and zero size, returns the title length.
                    int titleLen = Bookmark_GetTitle(handle, null, 0);
                    // One extra slot is reserved for the terminating null. For example, a title
                    // length of 5 gives a capacity of 6, and that capacity is passed as the size
                    // to the second call.
                    retVal = new System.Text.StringBuilder("", titleLen + 1);
                    Bookmark_GetTitle(handle, retVal, titleLen + 1);
                }
                catch (Exception exp)
                {
                    ReportError(exp);
                }
                return retVal.ToString();
            }
            set
            {
                try
                {
                    // The length passed is the Encoding.Default byte count that matches the narrow
                    // string LPStr produces, not value.Length.
                    Bookmark_SetTitle(handle, value, System.Text.Encoding.Default.GetByteCount(value));
                }
                catch (Exception exp)
                {
                    ReportError(exp);
                }
            }
        }
        /// <summary>
        /// Indicates whether the bookmark has children.
        /// </summary>
        public bool HasChildren
        {
            get
            {
                bool retVal = false;
                try
                {
                    retVal = Bookmark_HasChildren(handle);
                }
                catch (Exception exp)
                {
                    ReportError(exp);
                }
                return retVal;
            }
        }

        /// <summary>
        /// Gets/Sets 'Open' flag, i.e. whether bookmark has subtree expanded.
        /// </summary>
        public bool Open
        {
            get
            {
                bool retVal = false;
                try
                {
                    retVal = Bookmark_IsOpen(handle);
                }
                catch (Exception exp)
                {
                    ReportError(exp);
                }
                return retVal;
            }
            set
            {
                try
                {
                    Bookmark_SetOpen(handle, value);
                }
                catch (Exception exp)
                {
                    ReportError(exp);
                }
            }
        }

        #endregion Properties

        #region Internal Methods
        /// <summary>
        /// Unlike the other calls in this class, this has no try/catch, so an exception from the
        /// native delete reaches the caller directly.
        /// </summary>
        internal override void ReleaseHandle()
        {
            Bookmark_Delete(handle);
        }
        #endregion Internal Methods

        #region Methods
        /// <summary>
        /// Makes a child from another bookmark.
        /// </summary>
        /// <param name="child">Bookmark to use as a child.</param>
        /// <remarks>
        /// The bookmark object is self-contained and owns it element, so if another
        /// container would try to add it as a child of another bookmark it would fail.
        /// </remarks>
        public void AddChild(ImGearPDFBookmark child)
        {
            try
            {
                // Only the child's handle is passed. Per the remarks, a bookmark already owned
                // elsewhere cannot be attached again.
                Bookmark_AddChild(handle, child.handle);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        }

        /// <summary>
        /// Adds a child with the specified title.
        /// </summary>
        /// <param name="text">Title of the newly created bookmark.</param>
        /// <returns>New ImGearPDFBookmark.</returns>
        public ImGearPDFBookmark AddNewChild(string text)
        {
            ImGearPDFBookmark retVal = null;
            try
            {
                // The native side creates and attaches the child, and this only wraps the returned
                // handle.
                retVal = new ImGearPDFBookmark(Bookmark_AddNewChild(handle, text));
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
            return retVal;
        }

        /// <summary>
        /// Creates a bookmark and makes it a sibling of the current one.
        /// </summary>
        /// <param name="text">Title of the bookmark.</param>
        /// <returns>New ImGearPDFBookmark.</returns>
        public ImGearPDFBookmark AddNewSibling(string text)
        {
            ImGearPDFBookmark retVal = null;
            try
            {
                // The native side creates the sibling with the given title, and this only wraps
                // the returned handle.
                retVal = new ImGearPDFBookmark(Bookmark_AddNewSibling(handle, text));
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
            return retVal;
        }

        /// <summary>
        /// Adds the bookmark to the list after the current bookmark.
        /// </summary>
        /// <param name="bookmark">Current bookmark.</param>
        public void AddNext(ImGearPDFBookmark bookmark)
        {
            try
            {
                // The argument order follows the native signature: this bookmark is the anchor,
                // and the argument is the one inserted after it.
                Bookmark_AddNext(handle, bookmark.handle);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        }

        /// <summary>
        /// Adds the bookmark to the list before the current bookmark.
        /// </summary>
        /// <param name="bookmark">Current bookmark.</param>
        public void AddPrev(ImGearPDFBookmark bookmark)
        {
            try
            {
                // The order is the same as in AddNext: this bookmark is the anchor, and the
                // argument is placed before it.
                Bookmark_AddPrev(handle, bookmark.handle);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        }

        /// <summary>
        /// Replaces the current bookmark's subtree with other bookmarks' subtree.
        /// </summary>
        /// <param name="subtree">Bookmark with subtree of bookmarks.</param>
        /// <param name="sourceTitle">Title of the source bookmark. If it is not null, it will
        /// be added to the subtree, building new level above. Otherwise the only first level
        /// of the subtree will be inserted.</param>
        public void AddSubtree(ImGearPDFBookmark subtree, string sourceTitle)
        {
            try
            {
                // sourceTitle is not checked here. A null value reaches the native call as a null
                // pointer.
                Bookmark_AddSubtree(handle, subtree.handle, sourceTitle);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        }
        /// <summary>
        /// Removes the current bookmark from the bookmark trie structure and destroys it.
        /// </summary>
        public void Remove()
        {
            try
            {
                // After this call the wrapper still holds the old handle value, although the
                // summary says the bookmark is destroyed, so the object should not be used again.
                Bookmark_Remove(handle);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        }

        /// <summary>
        /// Gets an action for the current bookmark.
        /// </summary>
        /// <returns>A PDF action.</returns>
        public ImGearPDFAction GetAction()
        {
            ImGearPDFAction retVal = null;
            try
            {
                IntPtr temp = Bookmark_GetAction(handle);
                // A zero handle means the bookmark has no action, so the method returns null
                // instead of a wrapper around zero.
                if (temp != IntPtr.Zero)
                {
                    retVal = new ImGearPDFAction(temp);
                }
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
            return retVal;
        }

        /// <summary>
        /// Gets a background color for the bookmark.
        /// </summary>
        /// <returns>The bookmark color, or null if it has none.</returns>
        public ImageGear.Core.ImGearPixel GetColor()
        {
            ImageGear.Core.ImGearPixel retVal = null;
            try
            {
                ImGearPDFDeviceN.HPPDFDeviceNBasicStruct color = new ImGearPDFDeviceN.HPPDFDeviceNBasicStruct();
                // The struct is read only when the native call reports success. Otherwise the
                // method returns null.
                if (Bookmark_GetColor(handle, color))
                {
                    // The component count follows the color space: one for gray, three for RGB and
                    // four for CMYK. Any other space leaves the result null.
                    switch (color.Space)
                    {
                        case App.Pdf.Metadata.ColorModel.GRAY:
                            retVal = new ImageGear.Core.ImGearPixel(1, 8);
                            retVal[0] = color.Value[0];
                            break;
                        case App.Pdf.Metadata.ColorModel.RGB:
                            retVal = new ImageGear.Core.ImGearPixel(3, 8);
                            retVal[0] = color.Value[0];
                            retVal[1] = color.Value[1];
                            retVal[2] = color.Value[2];
                            break;
                        case App.Pdf.Metadata.ColorModel.CMYK:
                            retVal = new ImageGear.Core.ImGearPixel(4, 8);
                            retVal[0] = color.Value[0];
                            retVal[1] = color.Value[1];
                            retVal[2] = color.Value[2];
                            retVal[3] = color.Value[3];
                            break;
                    }
                }
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
            return retVal;
        }

        /// <summary>
        /// Sets a background color for the bookmark.
        /// </summary>
        /// <param name="color">Color to be used for the interior of the bookmark.</param>
        public void SetColor(ImageGear.Core.ImGearPixel color)
        {
            try
            {
                ImGearPDFDeviceN.HPPDFDeviceNBasicStruct deviceColor = new ImGearPDFDeviceN.HPPDFDeviceNBasicStruct();
                // The channel count selects the color space, mirroring GetColor. With any other
                // count, the struct is sent as it was constructed.
                switch (color.ChannelCount)
                {
                    case 1:
                        deviceColor.Space = App.Pdf.Metadata.ColorModel.GRAY;
                        deviceColor.Value[0] = color[0];
                        break;
                    case 3:
                        deviceColor.Space = App.Pdf.Metadata.ColorModel.RGB;
                        deviceColor.Value[0] = color[0];
                        deviceColor.Value[1] = color[1];
                        deviceColor.Value[2] = color[2];
                        break;
                    case 4:
                        deviceColor.Space = App.Pdf.Metadata.ColorModel.CMYK;
                        deviceColor.Value[0] = color[0];
                        deviceColor.Value[1] = color[1];
                        deviceColor.Value[2] = color[2];
                        deviceColor.Value[3] = color[3];
                        break;
                }

                Bookmark_SetColor(handle, deviceColor);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        }
        /// <summary>
        /// Finds bookmark with the specified title in subtree rooted at current bookmark.
        /// </summary>
        /// <param name="title">String to find.</param>
        /// <param name="maxDepth">Depth restriction for the search.</param>
        /// <returns>Bookmark with the specified title.</returns>
        public ImGearPDFBookmark FindTitle( string title, int maxDepth )
        {
            ImGearPDFBookmark retVal = null;
            try
            {
                // The title is measured in Encoding.Default bytes, and maxDepth is passed through
                // unchanged.
                retVal = new ImGearPDFBookmark(Bookmark_GetByTitle(handle, title, System.Text.Encoding.Default.GetByteCount(title), maxDepth));
                // A zero handle means no match, so the wrapper is dropped and null is returned.
                if (retVal.handle == IntPtr.Zero)
                {
					retVal = null;
                }
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
            return retVal;
        }
        /// <summary>
        /// Gets first child of the current bookmark.
        /// </summary>
        /// <returns>A bookmark object.</returns>
        public ImGearPDFBookmark GetFirstChild()
        {
            ImGearPDFBookmark retVal = null;
            try
            {
                IntPtr temp = Bookmark_GetFirstChild(handle);
                // A zero handle means there is no first child, so the method returns null.
                if (temp != IntPtr.Zero)
                {
                    retVal = new ImGearPDFBookmark(temp);
                }
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
            return retVal;
        }

        /// <summary>
        /// Gets last child of the current bookmark.
        /// </summary>
        /// <returns>A bookmark object.</returns>
        public ImGearPDFBookmark GetLastChild()
        {
            ImGearPDFBookmark retVal = null;
            try
            {
                IntPtr temp = Bookmark_GetLastChild(handle);
                // A zero handle means there is no last child, so the method returns null.
                if (temp != IntPtr.Zero)
                {
                    retVal = new ImGearPDFBookmark(temp);
                }
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
            return retVal;
        }

        /// <summary>
        /// Gets next bookmark of the current bookmark.
        /// </summary>
        /// <returns>A bookmark object.</returns>
        public ImGearPDFBookmark GetNext()
        {
            ImGearPDFBookmark retVal = null;
            try
            {
                IntPtr temp = Bookmark_GetNext(handle);
                // A zero handle means this is the last bookmark at its level, so the method
                // returns null.
                if (temp != IntPtr.Zero)
                {
                    retVal = new ImGearPDFBookmark(temp);
                }
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
            return retVal;
        }

        /// <summary>
        /// Gets parent bookmark of the current bookmark.
        /// </summary>
        /// <returns>A bookmark object.</returns>
        public ImGearPDFBookmark GetParent()
        {
            ImGearPDFBookmark retVal = null;
            try
            {
                IntPtr temp = Bookmark_GetParent(handle);
                // A zero handle means there is no parent, so the method returns null.
                if (temp != IntPtr.Zero)
                {
                    retVal = new ImGearPDFBookmark(temp);
                }
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
            return retVal;
        }

        /// <summary>
        /// Gets previous bookmark of the current bookmark.
        /// </summary>
        /// <returns>A bookmark object.</returns>
        public ImGearPDFBookmark GetPrev()
        {
            ImGearPDFBookmark retVal = null;
            try
            {
                IntPtr temp = Bookmark_GetPrev(handle);
                // A zero handle means this is the first bookmark at its level, so the method
                // returns null.
                if (temp != IntPtr.Zero)
                {
                    retVal = new ImGearPDFBookmark(temp);
                }
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
            return retVal;
        }

        /// <summary>
        /// Removes current bookmark's action.
        /// </summary>
        public void RemoveAction()
        {
            try
            {
                Bookmark_RemoveAction(handle);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        }

        /// <summary>
        /// Sets an action for the current bookmark.
        /// Original action will be destoried.
        /// </summary>
        /// <param name="action">A PDF action.</param>
        public void SetAction(ImGearPDFAction action)
        {
            try
            {
                // A null action makes the handle read throw inside the try, and the exception goes
                // to ReportError.
                Bookmark_SetAction(handle, action.handle);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        } 

        /// <summary>
        /// Removes the current bookmark from the bookmark trie structure without destroying it.
        /// </summary>
        public void Unlink()
        {
            try
            {
                // Unlike Remove, this keeps the native bookmark alive, so the wrapper can be
                // attached again with AddChild, AddNext or AddPrev.
                Bookmark_Unlink(handle);
            }
            catch (Exception exp)
            {
                ReportError(exp);
            }
        }
        #endregion Methods
    }
}
