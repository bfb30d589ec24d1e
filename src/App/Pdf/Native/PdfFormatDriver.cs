/*
 * Acts as a format driver for streams that the metadata detector reports as PS: it recognizes
 * them, counts their pages and loads single pages or page ranges as PDF-tagged objects.
 * Construction fills the format identity fields and registers fourteen named control parameters
 * with default values, and BuildOptions reads named parameters back into a private options object.
 * GetPageCount, LoadPage and LoadDocument cast the options they get to that private type, so any
 * other ExportOptionsBase makes them throw InvalidCastException. Each of them opens the stream
 * again from the page width, page height, job options file and auto-position fields, which are the
 * only option fields they read.
 */
using ImageGear.Formats.PDF;
using ImageGear.Core;
using ImageGear.Formats;
using FilterDefinitions;
using PdfConversion;

namespace App.Pdf.Native
{
	internal class PdfFormatDriver : FormatDriverBase
	{
		/// <summary>
		/// Format info is set before the parameter set is filled, and both are done before any
		/// caller can reach BuildOptions.
		/// </summary>
		public PdfFormatDriver()
		{
			InitializeFormatInfo();
			InitializeParameters();
		}

		/// <summary>
		/// Each call returns a new driver with its own freshly registered parameter defaults.
		/// </summary>
		public static IImGearFormat CreateInstance()
		{
			return new PdfFormatDriver();
		}

		/// <summary>
		/// The ID is the PS format constant, and every text field is fetched from a string table by
		/// numeric key.
		/// </summary>
		private void InitializeFormatInfo()
		{
			m_ID = ImGearFormats.PS;
			m_Name = SecondaryStrings.Lookup(1958999558);
			m_FullName = TertiaryStrings.Lookup(1958999566);
			m_DefaultExtension = StringTableTwo.GetString(1958999564);
			m_MIMEType = EngineStrings.GetString(1958999560);
		}

		/// <summary>
		/// The boxed type of each default fixes what BuildOptions may cast it to: enum values stay
		/// enums, and the two PointsPerInch values are stored as int.
		/// </summary>
		private void InitializeParameters()
		{
			m_Parameters.AddParameter(new ImGearControlParameter(QuaternaryStrings.Lookup(1958999560), ImGearPDFTextEncoding.NONE));
			m_Parameters.AddParameter(new ImGearControlParameter(QuaternaryStrings.Lookup(1958999567), false));
			m_Parameters.AddParameter(new ImGearControlParameter(QuaternaryStrings.Lookup(1958999592), 0));
			m_Parameters.AddParameter(new ImGearControlParameter(QuaternaryStrings.Lookup(1958999566), 0));
			m_Parameters.AddParameter(new ImGearControlParameter(QuaternaryStrings.Lookup(1958999565), (int)ImGearPDF.PointsPerInch));
			m_Parameters.AddParameter(new ImGearControlParameter(TertiaryStrings.Lookup(1958999565), (int)ImGearPDF.PointsPerInch));
			m_Parameters.AddParameter(new ImGearControlParameter(EngineStrings.GetString(1958999567), ImGearPSType.POSTSCRIPT));
			m_Parameters.AddParameter(new ImGearControlParameter(EngineStrings.GetString(1958999566), ImGearPSLevel.LEVEL_3));
			m_Parameters.AddParameter(new ImGearControlParameter(EngineStrings.GetString(1958999565), (int)ImGearPDF.DefaultDepth));
			m_Parameters.AddParameter(new ImGearControlParameter(StringTableThree.GetString(1958999606), 0));
			m_Parameters.AddParameter(new ImGearControlParameter(StringTableThree.GetString(1958999560), 0));
			m_Parameters.AddParameter(new ImGearControlParameter(StringTableThree.GetString(1958999567), ImGearPDFSmoothFlags.NONE));
			// This default is a looked-up string rather than a literal, so it is the only
			// string-valued parameter registered.
			m_Parameters.AddParameter(new ImGearControlParameter(StringTableThree.GetString(1958999566), EngineStrings.GetString(1958999599)));
			m_Parameters.AddParameter(new ImGearControlParameter(SecondaryStrings.Lookup(1958999557), true));
		}

		/// <summary>
		/// Each field is read by name and unboxed with a direct cast, which never converts: a boxed
		/// long read through the int cast throws InvalidCastException instead of narrowing.
		/// </summary>
		public override ExportOptionsBase BuildOptions()
		{
			PdfExportOptions options = new PdfExportOptions();
			options.TextEncoding = (ImGearPDFTextEncoding)m_Parameters.GetByName(EngineStrings.GetString(1958999564)).Value;
			options.IndependentPagesize = (bool)m_Parameters.GetByName(TertiaryStrings.Lookup(1958999564)).Value;
			options.PageWidth = (int)m_Parameters.GetByName(QuaternaryStrings.Lookup(1958999592)).Value;
			options.PageHeight = (int)m_Parameters.GetByName(PrimaryStrings.Lookup(1958999558)).Value;
			options.ResolutionX = (int)m_Parameters.GetByName(PathStrings.GetText(1958999600)).Value;
			options.ResolutionY = (int)m_Parameters.GetByName(StringTableTwo.GetString(1958999555)).Value;
			options.Type = (ImGearPSType)m_Parameters.GetByName(SecondaryStrings.Lookup(1958999615)).Value;
			options.Level = (ImGearPSLevel)m_Parameters.GetByName(StringTableOne.GetString(1958999566)).Value;
			options.Depth = (int)m_Parameters.GetByName(StringTableThree.GetString(1958999565)).Value;
			options.Width = (int)m_Parameters.GetByName(EngineStrings.GetString(1958999555)).Value;
			options.Height = (int)m_Parameters.GetByName(TertiaryStrings.Lookup(1958999555)).Value;
			options.SmoothFlags = (ImGearPDFSmoothFlags)m_Parameters.GetByName(QuaternaryStrings.Lookup(1958999564)).Value;
			options.JobOptionsFile = (string)m_Parameters.GetByName(PrimaryStrings.Lookup(1958999557)).Value;
			options.AutoPosition = (bool)m_Parameters.GetByName(PathStrings.GetText(1958999607)).Value;

			return options;
		}

		/// <summary>
		/// Only the detector's verdict counts: true when it returns PS, false for every other
		/// format.
		/// </summary>
		public override bool Recognize(ByteStream stream)
		{
			bool result;
			if (ImGearPDF.DetectMetadataFormat(stream) != ImGearMetadataFormats.PS)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// The whole stream is opened just to read the count, and the handle is disposed before
		/// returning.
		/// </summary>
		public override int GetPageCount(ByteStream stream, ExportOptionsBase exportOptions)
		{
			PdfExportOptions options = (PdfExportOptions)exportOptions;
			PdfDocumentHandle document = PdfDocumentHandle.OpenPostScriptStream(stream, options.PageWidth, options.PageHeight, options.JobOptionsFile, options.AutoPosition);
			int count = document.PageCount;
			document.Dispose();
			return count;
		}

		public override ImGearRasterPage LoadRasterPage(ByteStream stream, int pageIndex, PageSpec pageSpec, ExportOptionsBase exportOptions)
		{
			return null;
		}

		/// <summary>
		/// pageIndex reaches GetPage without any range check here, and the stream is reopened on
		/// every call, so loading pages one at a time parses the input once per page.
		/// </summary>
		public override ImGearPage LoadPage(ByteStream stream, int pageIndex, PageSpec pageSpec, ExportOptionsBase exportOptions)
		{
			PdfExportOptions options = (PdfExportOptions)exportOptions;
			ImGearPDFPage page = null;
			PdfDocumentHandle document = PdfDocumentHandle.OpenPostScriptStream(stream, options.PageWidth, options.PageHeight, options.JobOptionsFile, options.AutoPosition);
			page = new ImGearPDFPage(document.GetPage(pageIndex), ImGearMetadataFormats.PDF);
			document.Dispose();
			return page;
		}

		/// <summary>
		/// Opens the stream once, clamps the requested range to the real page count and adds
		/// placeholders, so no page content is read here.
		/// </summary>
		public override ImGearDocument LoadDocument(ByteStream stream, int firstPage, int pageCount, PageSpec pageSpec, ExportOptionsBase exportOptions)
		{
			PdfExportOptions options = (PdfExportOptions)exportOptions;
			ImGearPDFDocument document = null;
			PdfDocumentHandle handle = PdfDocumentHandle.OpenPostScriptStream(stream, options.PageWidth, options.PageHeight, options.JobOptionsFile, options.AutoPosition);
			document = new ImGearPDFDocument(handle, pageSpec);

			// A negative firstPage starts at 0, and one past the end starts at the last page: with
			// 5 pages, firstPage 7 gives start 4. With 0 pages, start falls back to Max(0, -1) =
			// 0.
			int start = 0;
			if (firstPage >= 0)
			{
				if (firstPage < handle.PageCount)
				{
					start = firstPage;
				}
				else
				{
					start = System.Math.Max(0, handle.PageCount - 1);
				}
			}

			// A negative or too large pageCount takes every remaining page: with 5 pages and start
			// 4, a pageCount of 3 exceeds 1, so count becomes 1.
			int count;
			if (pageCount >= 0 && pageCount <= handle.PageCount - start)
			{
				count = pageCount;
			}
			else
			{
				count = handle.PageCount - start;
			}

			// Adds one null entry per page in the range, so Pages ends up with exactly count
			// entries.
			for (int i = start; i < start + count; i++)
			{
				ImGearPDFDocumentPageArray pages = (ImGearPDFDocumentPageArray)document.Pages;
				pages.AddPage(null);
			}

			document.FirstPageIndex = start;
			document.LoadedPageCount = count;
			// Forces PDF metadata. With no child, a new tree tagged 15 is added; an existing tree
			// child is retagged 15, and its first child is retagged 16 only when that child is
			// also a tree.
			document.Metadata.Format = ImGearMetadataFormats.PDF;
			if (document.Metadata.Child == null)
			{
				document.Metadata.Child = new ImGearMetadataTree(ImGearMetadataFormats.PDF, 15);
			}
			else
			{
				ImGearMetadataNode child = document.Metadata.Child;
				if (child is ImGearMetadataTree)
				{
					child.Format = ImGearMetadataFormats.PDF;
					child.Tag = 15;
					child = ((ImGearMetadataTree)child).Children[0];
					if (child is ImGearMetadataTree)
					{
						child.Format = ImGearMetadataFormats.PDF;
						child.Tag = 16;
					}
				}
			}
			return document;
		}

		/// <summary>
		/// Nothing is written here; the result is whether the PDF layer accepts this compression
		/// for the page under these save options.
		/// </summary>
		public override bool SavePage(ImGearPage page, ImGearCompressions compression, ImGearSaveOptions saveOptions)
		{
			return ImGearPDF.CanCompressPage(page, compression, saveOptions);
		}

		/// <summary>
		/// Holds plain fields with zero, false or null values until BuildOptions assigns every one
		/// of them.
		/// </summary>
		private class PdfExportOptions : ExportOptionsBase
		{
			public ImGearPDFTextEncoding TextEncoding;

			public bool IndependentPagesize;

			public int PageWidth;

			public int PageHeight;

			public int ResolutionX;

			public int ResolutionY;

			public ImGearPSType Type;

			public ImGearPSLevel Level;

			public int Depth;

			public int Width;

			public int Height;

			public ImGearPDFSmoothFlags SmoothFlags;

			public string JobOptionsFile;

			public bool AutoPosition;
		}
	}
}
