using System;
using System.Collections.Generic;
using FilterDefinitions;

namespace ImageGear.Formats.PDF
{
    /// <summary>The content of a page or form: a list of content elements.</summary>
    public class ImGearPDEContent : ImGearPDFObject
    {
        private readonly List<object> m_Elements = new List<object>();
        internal ImGearPDEForm m_Form;

        internal ImGearPDEContent(IntPtr Ptr)
        {
            handle = Ptr;
        }

        /// <summary>Gets the number of elements.</summary>
        public int ElementCount
        {
            get { return m_Elements.Count; }
        }

        /// <summary>Inserts an element after the element at an index (past the end: appends).</summary>
        public void AddElement(int afterIndex, ImGearPDEImage element)
        {
            m_Elements.Insert(Math.Max(0, Math.Min(afterIndex + 1, m_Elements.Count)), element);
        }

        /// <summary>Gets the stream and resource dictionaries the content is written to, when it has them.</summary>
        internal void CreateStreamDictionaries(PdfDocumentHandle document, ref ImGearPDFBasDict stream, ref ImGearPDFBasDict resources)
        {
            if (m_Form != null)
            {
                stream = m_Form.Stream;
                resources = m_Form.Resources;
            }
        }

        internal override void ReleaseHandle()
        {
            m_Elements.Clear();
        }
    }

    /// <summary>A form XObject: its stream dictionary, resources and matrix.</summary>
    public class ImGearPDEForm
    {
        private readonly ImGearPDEContent m_Content = new ImGearPDEContent(IntPtr.Zero);

        /// <summary>Creates a form.</summary>
        public ImGearPDEForm(ImGearPDFBasDict stream, ImGearPDFBasDict resources, ImGearPDFFixedMatrix matrix)
        {
            Stream = stream;
            Resources = resources;
            Matrix = matrix;
            m_Content.m_Form = this;
        }

        /// <summary>Gets the stream dictionary.</summary>
        public ImGearPDFBasDict Stream { get; }

        /// <summary>Gets the resources.</summary>
        public ImGearPDFBasDict Resources { get; }

        /// <summary>Gets the matrix.</summary>
        public ImGearPDFFixedMatrix Matrix { get; }

        /// <summary>Gets the content of the form.</summary>
        public ImGearPDEContent GetContent()
        {
            return m_Content;
        }
    }

    /// <summary>Flags of image attributes.</summary>
    public enum ImGearPDEImageAttrFlags
    {
        /// <summary>The image is an external XObject.</summary>
        EXTERNAL = 1
    }

    /// <summary>Flags of image data.</summary>
    public enum ImGearPDEImageDataFlags
    {
        /// <summary>The data is decoded.</summary>
        DECODED = 1
    }

    /// <summary>Attributes of an image.</summary>
    public class ImGearPDEImageAttrs
    {
        /// <summary>Gets or sets the flags.</summary>
        public ImGearPDEImageAttrFlags Flags { get; set; }

        /// <summary>Gets or sets the width in samples.</summary>
        public int Width { get; set; }

        /// <summary>Gets or sets the height in samples.</summary>
        public int Height { get; set; }

        /// <summary>Gets or sets the bits per component.</summary>
        public int BitsPerComponent { get; set; }
    }

    /// <summary>A color space of a content element, named by an atom.</summary>
    public class ImGearPDEColorSpace
    {
        /// <summary>Creates a color space of a family.</summary>
        public ImGearPDEColorSpace(ImGearPDFAtom family)
        {
            Family = family;
        }

        /// <summary>Gets the family name.</summary>
        public ImGearPDFAtom Family { get; }
    }

    /// <summary>A color value of a content element.</summary>
    public class ImGearPDEColorValue
    {
    }

    /// <summary>A filter of image data.</summary>
    public class ImGearPDEFilterSpec
    {
        /// <summary>Gets or sets the filter name.</summary>
        public ImGearPDFAtom Name { get; set; }
    }

    /// <summary>A chain of filters.</summary>
    public class ImGearPDEFilterArray
    {
        /// <summary>Gets the filters in order.</summary>
        public List<ImGearPDEFilterSpec> Specs { get; } = new List<ImGearPDEFilterSpec>();

        /// <summary>Appends a filter.</summary>
        public void AddSpec(ImGearPDEFilterSpec spec)
        {
            Specs.Add(spec);
        }
    }

    /// <summary>An image content element.</summary>
    public class ImGearPDEImage
    {
        /// <summary>Creates an image element.</summary>
        public ImGearPDEImage(ImGearPDEImageAttrs attributes, ImGearPDFFixedMatrix matrix, ImGearPDEImageDataFlags flags, ImGearPDEColorSpace colorSpace, ImGearPDEColorValue colorValue, ImGearPDEFilterArray filters, ImGearPDFStream stream, byte[] data)
        {
            Attributes = attributes;
            Matrix = matrix;
            Flags = flags;
            ColorSpace = colorSpace;
            ColorValue = colorValue;
            Filters = filters;
            Stream = stream;
            Data = data;
        }

        /// <summary>Gets the attributes.</summary>
        public ImGearPDEImageAttrs Attributes { get; }
        /// <summary>Gets the matrix.</summary>
        public ImGearPDFFixedMatrix Matrix { get; }
        /// <summary>Gets the data flags.</summary>
        public ImGearPDEImageDataFlags Flags { get; }
        /// <summary>Gets the color space.</summary>
        public ImGearPDEColorSpace ColorSpace { get; }
        /// <summary>Gets the color value.</summary>
        public ImGearPDEColorValue ColorValue { get; }
        /// <summary>Gets the filters.</summary>
        public ImGearPDEFilterArray Filters { get; }
        /// <summary>Gets the stream.</summary>
        public ImGearPDFStream Stream { get; }
        /// <summary>Gets the data.</summary>
        public byte[] Data { get; }
    }
}
