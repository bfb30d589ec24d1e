using System;

namespace ImageGear.Core
{
    /// <summary>A reference to a part of an array: the array and the offset of its first element.</summary>
    public class ImGearArrayRef
    {
        /// <summary>Creates a reference to the start of a byte array.</summary>
        public ImGearArrayRef(byte[] content)
            : this(content, 0)
        {
        }

        internal ImGearArrayRef(Array content, int offset)
        {
            Content = content;
            Offset = offset;
        }

        /// <summary>Gets the array.</summary>
        public Array Content { get; }

        /// <summary>Gets the offset of the first element referenced.</summary>
        public int Offset { get; }
    }
}
