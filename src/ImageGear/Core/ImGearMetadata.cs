using System.Collections.Generic;

namespace ImageGear.Core
{
    /// <summary>Metadata formats.</summary>
    public enum ImGearMetadataFormats
    {
        /// <summary>Not recognised.</summary>
        UNKNOWN = 0,
        /// <summary>PDF.</summary>
        PDF,
        /// <summary>PostScript.</summary>
        PS,
        /// <summary>XMP.</summary>
        XMP
    }

    /// <summary>Native data types of metadata values.</summary>
    public enum ImGearNativeDataTypes
    {
        /// <summary>UTF-8 text.</summary>
        UTF8
    }

    /// <summary>A node of a metadata tree.</summary>
    public abstract class ImGearMetadataNode
    {
        /// <summary>Gets or sets the format of the node.</summary>
        public ImGearMetadataFormats Format { get; set; }

        /// <summary>Gets or sets the tag of the node.</summary>
        public int Tag { get; set; }

        /// <summary>Gets or sets the name of the node.</summary>
        public string Name { get; set; }

        /// <summary>Creates a deep copy of the node.</summary>
        public abstract ImGearMetadataNode Clone();
    }

    /// <summary>A metadata node that holds other nodes.</summary>
    public class ImGearMetadataTree : ImGearMetadataNode
    {
        /// <summary>Creates an empty tree.</summary>
        public ImGearMetadataTree()
        {
        }

        /// <summary>Creates an empty tree of a format and tag.</summary>
        public ImGearMetadataTree(ImGearMetadataFormats format, int tag)
            : this(format, tag, null)
        {
        }

        /// <summary>Creates an empty tree of a format, tag and name.</summary>
        public ImGearMetadataTree(ImGearMetadataFormats format, int tag, string name)
        {
            Format = format;
            Tag = tag;
            Name = name;
        }

        /// <summary>Gets the child nodes.</summary>
        public List<ImGearMetadataNode> Children { get; } = new List<ImGearMetadataNode>();

        /// <summary>Creates a deep copy of the tree.</summary>
        public override ImGearMetadataNode Clone()
        {
            ImGearMetadataTree copy = new ImGearMetadataTree(Format, Tag, Name);
            foreach (ImGearMetadataNode child in Children)
                copy.Children.Add(child.Clone());
            return copy;
        }
    }

    /// <summary>A metadata node that holds a value.</summary>
    public class ImGearMetadataLeaf : ImGearMetadataNode
    {
        /// <summary>Creates a leaf.</summary>
        public ImGearMetadataLeaf(ImGearMetadataFormats format, int tag, object data, ImGearNativeDataTypes dataType, bool readOnly, string name)
        {
            Format = format;
            Tag = tag;
            Data = data;
            DataType = dataType;
            ReadOnly = readOnly;
            Name = name;
        }

        /// <summary>Gets or sets the value.</summary>
        public object Data { get; set; }

        /// <summary>Gets the native type of the value.</summary>
        public ImGearNativeDataTypes DataType { get; }

        /// <summary>Gets whether the value is read-only.</summary>
        public bool ReadOnly { get; }

        /// <summary>Creates a copy of the leaf.</summary>
        public override ImGearMetadataNode Clone()
        {
            return new ImGearMetadataLeaf(Format, Tag, Data, DataType, ReadOnly, Name);
        }
    }

    /// <summary>The head of the metadata of a page or document.</summary>
    public class ImGearMetadataHead : ImGearMetadataNode
    {
        /// <summary>Gets or sets the top metadata node.</summary>
        public ImGearMetadataNode Child { get; set; }

        /// <summary>Creates a deep copy of the head.</summary>
        public override ImGearMetadataNode Clone()
        {
            ImGearMetadataHead copy = new ImGearMetadataHead();
            copy.Format = Format;
            copy.Tag = Tag;
            copy.Name = Name;
            copy.Child = Child == null ? null : Child.Clone();
            return copy;
        }
    }
}
