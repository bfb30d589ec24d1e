/*
 * Wraps native PDF library objects through P/Invoke: a file-system object that hands out temporary
 * path names and removes files, and a text object built from, or read back into, a managed string.
 * Both classes keep the native pointer in the inherited handle field and free it in ReleaseHandle.
 * Most calls catch managed exceptions, pass them to ReportError and return a default value (a zero
 * pointer, 0 or null) rather than rethrowing.
 */
using System;
using System.Runtime.InteropServices;
using ImageGear.Core;
using ImageGear.Formats.PDF;

namespace App.Pdf.Native
{
	internal class PdfTempFileSystem : ImGearPDFObject
	{
		[DllImport("IGPDF19nu.dll", EntryPoint = "CASFileSys_Create")]
		private static extern IntPtr NativeCreate();

		[DllImport("IGPDF19nu.dll", EntryPoint = "CASFileSys_Delete")]
		private static extern IntPtr NativeDelete(IntPtr fileSys);

		[DllImport("IGPDF19nu.dll", EntryPoint = "CASFileSys_GetTempPathName")]
		private static extern IntPtr NativeGetTempPathName(IntPtr fileSys, IntPtr siblingPath);

		[DllImport("IGPDF19nu.dll", EntryPoint = "CASFileSys_ReleasePath")]
		private static extern void NativeReleasePath(IntPtr fileSys, IntPtr path);

		[DllImport("IGPDF19nu.dll", EntryPoint = "CASFileSys_RemoveFile")]
		private static extern int NativeRemoveFile(IntPtr fileSys, IntPtr path);

		public PdfTempFileSystem()
		{
			handle = NativeCreate();
		}

		internal override void ReleaseHandle()
		{
			try
			{
				NativeDelete(handle);
			}
			catch (Exception ex)
			{
				ReportError(ex);
			}
		}

		/// <summary>
		/// A null siblingPath is sent as IntPtr.Zero, and if the native call throws, the returned
		/// wrapper holds IntPtr.Zero.
		/// </summary>
		public PathNameHandle GetTempPath(PathNameHandle siblingPath)
		{
			IntPtr result = IntPtr.Zero;
			IntPtr sibling = IntPtr.Zero;
			if (siblingPath != null)
			{
				sibling = siblingPath.handle;
			}
			try
			{
				result = NativeGetTempPathName(handle, sibling);
			}
			catch (Exception ex)
			{
				ReportError(ex);
			}
			return new PathNameHandle(result);
		}

		public void ReleasePath(PathNameHandle path)
		{
			try
			{
				NativeReleasePath(handle, path.handle);
			}
			catch (Exception ex)
			{
				ReportError(ex);
			}
		}

		/// <summary>
		/// A thrown call also yields 0, so that result cannot be told apart from a native 0.
		/// </summary>
		public int RemoveFile(PathNameHandle path)
		{
			int result = 0;
			try
			{
				result = NativeRemoveFile(handle, path.handle);
			}
			catch (Exception ex)
			{
				ReportError(ex);
			}
			return result;
		}
	}
	internal class PdfTextBuffer : ImGearPDFObject
	{
		[DllImport("IGPDF19nu.dll", EntryPoint = "CASText_Create")]
		private static extern IntPtr NativeCreate([MarshalAs(UnmanagedType.LPStr)] string text, int length);

		[DllImport("IGPDF19nu.dll", EntryPoint = "CASText_Delete")]
		private static extern void NativeDelete(IntPtr text);

		/// <summary>
		/// Both imports bind the same entry point: this one takes the length by ref, while the next
		/// passes an IntPtr so a zero pointer can stand for no length.
		/// </summary>
		[DllImport("IGPDF19nu.dll", EntryPoint = "CASText_GetText")]
		private static extern void NativeGetTextLength(IntPtr text, [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder buffer, int bufferSize, ref int length);

		[DllImport("IGPDF19nu.dll", EntryPoint = "CASText_GetText")]
		private static extern void NativeGetText(IntPtr text, [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder buffer, int bufferSize, IntPtr length);

		public PdfTextBuffer(IntPtr textHandle)
		{
			handle = textHandle;
		}

		/// <summary>
		/// The length passed is the byte count under Encoding.Default, not the char count; for
		/// "abc" both are 3.
		/// </summary>
		public PdfTextBuffer(string text)
		{
			try
			{
				handle = NativeCreate(text, System.Text.Encoding.Default.GetByteCount(text));
			}
			catch (Exception ex)
			{
				ReportError(ex);
			}
		}

		internal override void ReleaseHandle()
		{
			NativeDelete(handle);
		}

		/// <summary>
		/// Calls the native side twice: first with no buffer to learn the length, then into a
		/// buffer one larger. For a length of 5, the capacity is 6, and the result is cut to at
		/// most 5 chars.
		/// </summary>
		public string GetText()
		{
			string result = null;
			try
			{
				System.Text.StringBuilder sb = null;
				int maxlength = 0;
				NativeGetTextLength(handle, null, 0, ref maxlength);
				sb = new System.Text.StringBuilder(maxlength + 1);
				NativeGetText(handle, sb, maxlength, IntPtr.Zero);
				result = sb.ToString();
				if (result.Length > maxlength)
				{
					result = result.Substring(0, maxlength);
				}
			}
			catch (Exception ex)
			{
				ReportError(ex);
			}
			return result;
		}
	}
}
