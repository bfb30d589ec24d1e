/*
 * Wraps a native file handle, opened from a temporary file system, a path and access flags, or
 * adopted as an existing handle. It reads the length, sets the position, and moves bytes between
 * the file and a ByteStream in fixed-size chunks. Native failures go to ReportError and are
 * swallowed, so callers get 0 or a partial byte count rather than an exception. ReleaseHandle
 * deletes the native file object.
 */
using System;
using System.Runtime.InteropServices;
using ImageGear.Formats.PDF;

namespace App.Pdf.Native
{
    internal class CasFile : ImGearPDFObject
    {
        #region インポート関数

        //Creates CAS file.
        [DllImport("IGPDF19nu.dll", EntryPoint = "CASFile_Create")]
        private static extern IntPtr CreateCasFile(IntPtr hFileSystem, IntPtr hPath, App.Pdf.Metadata.AccessFlags mode);

        //Deletes CAS file.
        [DllImport("IGPDF19nu.dll", EntryPoint = "CASFile_Delete")]
        private static extern void DeleteCasFile(IntPtr hFile);

        //Gets position of end of file.
        [DllImport("IGPDF19nu.dll", EntryPoint = "CASFile_GetEOF")]
        private static extern int GetEndOfFile(IntPtr hFile);

        //Sets position of file.
        [DllImport("IGPDF19nu.dll", EntryPoint = "CASFile_SetPos")]
        private static extern void SetFilePosition(IntPtr hFile, int position);

        //Reads from a file. Length of the read data is returned.
        [DllImport("IGPDF19nu.dll", EntryPoint = "CASFile_Read")]
        private static extern int ReadFile(IntPtr hFile, [MarshalAs(UnmanagedType.LPArray, SizeConst = 0)] byte[] buffer, int count);

        //Writes to a file. Length of the write data is returned.
        [DllImport("IGPDF19nu.dll", EntryPoint = "CASFile_Write")]
        private static extern int WriteFile(IntPtr hFile, [MarshalAs(UnmanagedType.LPArray, SizeConst = 0)] byte[] buffer, int count);

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Adopts an existing handle as is; ReleaseHandle will still delete it.
        /// </summary>
        public CasFile(IntPtr hFile)
        {
            handle = hFile;
        }
        public CasFile(PdfTempFileSystem fileSystem, PathNameHandle path, App.Pdf.Metadata.AccessFlags mode)
        {
            try
            {
                // If creation throws, the error is reported and this constructor leaves the handle
                // unassigned.
                handle = CreateCasFile(fileSystem.handle, path.handle, mode);
            }
            catch (Exception ex)
            {
                this.ReportError(ex);
            }
        }

        #endregion

        #region メソッド

        internal override void ReleaseHandle()
        {
            try
            {
                DeleteCasFile(handle);
            }
            catch (Exception ex)
            {
                this.ReportError(ex);
            }
        }

        /// <summary>
        /// Returns the native end-of-file position as the length, or 0 if the call throws.
        /// </summary>
        public int GetLength()
        {
            int iLen = 0;
            try
            {
                iLen = GetEndOfFile(handle);
            }
            catch (Exception ex)
            {
                this.ReportError(ex);
            }
            return (iLen);
        }

        public void SetPosition(int position)
        {
            try
            {
                SetFilePosition(handle, position);
            }
            catch (Exception ex)
            {
                this.ReportError(ex);
            }
        }

        /// <summary>
        /// Reads up to length bytes from the file's current position and appends them to the
        /// stream. It stops early on a zero read or a failure. For length 70000 the reads are
        /// 32768, 32768 and 4464 bytes.
        /// </summary>
        public void CopyTo(int length, ByteStream stream)
        {
            int iBufferSize = 32768;
            byte[] bytes = new byte[iBufferSize];

            while (length > 0)
            {
                // The chunk size only shrinks, and only for the final partial chunk.
                if (length < iBufferSize)
                    iBufferSize = length;

                int iLength = 0;
                try
                {
                    iLength = ReadFile(handle, bytes, iBufferSize);
                }
                catch (Exception ex)
                {
                    this.ReportError(ex);
                }
                // iLength stays 0 when the read throws, so a failure ends the loop as well.
                if (iLength <= 0)
                    break;
                stream.Write(bytes, 0, iLength);
                length -= iLength;
            }
            // Rewinds to the start of the stream, not to where this call began writing.
            stream.Seek(0L, StreamSeekOrigin.Begin);
        }

        /// <summary>
        /// Copies from the stream's current position to its end and returns the byte count the
        /// native side reports as written; the stream's position is restored in finally. With
        /// position 100 and end 150000, 149900 bytes go in chunks of 65536, 65536 and 18828.
        /// </summary>
        public int CopyFrom(ByteStream stream)
        {
            long lStartPos = 0;
            int iStreamLen = 0;
            int iWriteLen = 0;
            try
            {
                lStartPos = stream.GetPosition();
                stream.Seek(0L, StreamSeekOrigin.End);
                iStreamLen = (int)(stream.GetPosition() - lStartPos);
                int iBufferSize = 65536;
                byte[] bytes = new byte[iBufferSize];
                while (iStreamLen > 0)
                {
                    if (iStreamLen < iBufferSize)
                        iBufferSize = iStreamLen;
                    // Each chunk's read position is computed from the total the native side
                    // reports as written so far.
                    stream.Seek(lStartPos + iWriteLen, StreamSeekOrigin.Begin);
                    stream.Read(bytes, 0, iBufferSize);
                    try
                    {
                        iWriteLen += WriteFile(handle, bytes, iBufferSize);
                        iStreamLen -= iBufferSize;
                    }
                    catch (Exception ex)
                    {
                        this.ReportError(ex);
                        // A failed write ends the loop, and the method returns the count written
                        // before the failure.
                        iStreamLen = 0;
                    }
                }
            }
            finally
            {
                stream.Seek(lStartPos, StreamSeekOrigin.Begin);
            }
            return (iWriteLen);
        }

        /// <summary>
        /// Writes the whole array at the current file position. A null array throws inside the try,
        /// so it is reported and the method returns 0.
        /// </summary>
        public int Write(byte[] data)
        {
            int iLen = 0;
            try
            {
                iLen = WriteFile(handle, data, data.Length);
            }
            catch (Exception ex)
            {
                this.ReportError(ex);
            }
            return iLen;
        }

        #endregion
    }
}
