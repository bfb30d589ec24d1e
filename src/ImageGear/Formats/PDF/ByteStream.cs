using System;
using System.IO;

namespace ImageGear.Formats.PDF
{
    /// <summary>Origins of a seek.</summary>
    public enum StreamSeekOrigin
    {
        /// <summary>From the start of the stream.</summary>
        Begin,
        /// <summary>From the current position.</summary>
        Current,
        /// <summary>From the end of the stream.</summary>
        End
    }

    /// <summary>Lock modes of a stream.</summary>
    public enum StreamLockMode
    {
        /// <summary>The stream is not locked.</summary>
        None
    }

    /// <summary>Access modes of a stream made over a buffer.</summary>
    public enum StreamAccessMode
    {
        /// <summary>Read-only access.</summary>
        ReadOnly
    }

    /// <summary>A stream of bytes held in memory that format drivers read and write.</summary>
    public class ByteStream
    {
        /// <summary>
        /// Holds a copy of the caller's bytes, so later changes to the caller's array do not reach
        /// the stream.
        /// </summary>
        private readonly MemoryStream m_Stream;
        /// <summary>
        /// Stored and returned only; nothing in this class reads it.
        /// </summary>
        private StreamLockMode m_LockMode;

        /// <summary>Creates a stream over a copy of the bytes, positioned at its start.</summary>
        public ByteStream(byte[] data)
        {
            m_Stream = new MemoryStream();
            m_Stream.Write(data, 0, data.Length);
            // Write leaves the position at the end, so it is reset to 0.
            m_Stream.Position = 0;
        }

        /// <summary>Creates a stream over a copy of part of a buffer.</summary>
        public static ByteStream FromBuffer(byte[] data, int offset, int count, StreamAccessMode mode)
        {
            // Array.Copy throws when offset plus count passes data.Length. For example, offset 4
            // with count 8 copies bytes 4 to 11.
            byte[] part = new byte[count];
            Array.Copy(data, offset, part, 0, count);
            return new ByteStream(part);
        }

        /// <summary>Gets the lock mode.</summary>
        public StreamLockMode LockMode
        {
            get { return m_LockMode; }
        }

        /// <summary>Sets the lock mode.</summary>
        public void SetLockMode(StreamLockMode mode)
        {
            m_LockMode = mode;
        }

        /// <summary>Gets the length in bytes.</summary>
        public long GetLength()
        {
            return m_Stream.Length;
        }

        /// <summary>Gets the current position.</summary>
        public long GetPosition()
        {
            return m_Stream.Position;
        }

        /// <summary>Sets the current position.</summary>
        public void SetPosition(long position)
        {
            m_Stream.Position = position;
        }

        /// <summary>Moves the current position relative to an origin.</summary>
        public void Seek(long offset, StreamSeekOrigin origin)
        {
            // Any origin other than Begin or Current is treated as End.
            m_Stream.Seek(offset, origin == StreamSeekOrigin.Begin ? SeekOrigin.Begin : origin == StreamSeekOrigin.Current ? SeekOrigin.Current : SeekOrigin.End);
        }

        /// <summary>Gets whether at least a number of bytes remain after the current position.</summary>
        public bool HasBytes(int count)
        {
            // With length 10 and position 7, HasBytes(3) is true and HasBytes(4) is false.
            return m_Stream.Length - m_Stream.Position >= count;
        }

        /// <summary>Reads up to a number of bytes into a buffer; returns the number read.</summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            return m_Stream.Read(buffer, offset, count);
        }

        /// <summary>Reads a number of bytes; throws when fewer remain.</summary>
        public byte[] ReadBytes(int count)
        {
            byte[] bytes = new byte[count];
            // MemoryStream returns fewer bytes only at the end of the stream. After a short read
            // the position has still moved past the bytes that were read.
            if (m_Stream.Read(bytes, 0, count) != count)
                throw new EndOfStreamException();
            return bytes;
        }

        /// <summary>Reads a little-endian 32-bit integer.</summary>
        public int ReadInt32()
        {
            // BitConverter follows the host byte order. On a little-endian host, bytes 01 00 00 00
            // read as 1.
            return BitConverter.ToInt32(ReadBytes(4), 0);
        }

        /// <summary>Writes bytes at the current position.</summary>
        public void Write(byte[] buffer, int offset, int count)
        {
            // Overwrites bytes from the current position and grows the stream if it runs past the
            // end.
            m_Stream.Write(buffer, offset, count);
        }
    }
}
