using System;

namespace ImageGear.Formats.PDF
{
    /// <summary>Basic types of PDF (COS) objects.</summary>
    public enum ImGearPDFBasicType
    {
        /// <summary>The null object.</summary>
        NULL = 0,
        /// <summary>An integer.</summary>
        INTEGER = 1,
        /// <summary>A real number, as a fixed-point value.</summary>
        FIXED = 2,
        /// <summary>A boolean.</summary>
        BOOLEAN = 3,
        /// <summary>A name.</summary>
        NAME = 4,
        /// <summary>A string.</summary>
        STRING = 5,
        /// <summary>A dictionary.</summary>
        DICTIONARY = 6,
        /// <summary>An array.</summary>
        ARRAY = 7,
        /// <summary>A stream.</summary>
        STREAM = 8
    }

    /// <summary>Text style flags of a bookmark.</summary>
    [Flags]
    public enum ImGearPDFBookmarkFlags
    {
        /// <summary>Plain text.</summary>
        NONE = 0,
        /// <summary>Italic text.</summary>
        ITALIC = 1,
        /// <summary>Bold text.</summary>
        BOLD = 2
    }

    /// <summary>Smoothing applied when a page is drawn.</summary>
    [Flags]
    public enum ImGearPDFSmoothFlags
    {
        /// <summary>No smoothing.</summary>
        NONE = 0,
        /// <summary>Smooth text.</summary>
        TEXT = 1,
        /// <summary>Smooth line art.</summary>
        LINEART = 2,
        /// <summary>Smooth images.</summary>
        IMAGE = 4,
        /// <summary>Bicubic image interpolation.</summary>
        BICUBIC = 8
    }

    /// <summary>Flags of saving a PDF document.</summary>
    [Flags]
    public enum ImGearPDFSaveFlags
    {
        /// <summary>Write the whole document.</summary>
        FULL = 1,
        /// <summary>Drop unreferenced objects.</summary>
        COLLECT_GARBAGE = 0x20
    }

    /// <summary>Modes of drawing a page.</summary>
    public enum ImGearPDFPageDrawMode
    {
        /// <summary>Draw the page content.</summary>
        NORMAL = 1
    }

    /// <summary>Text encodings of PDF text.</summary>
    public enum ImGearPDFTextEncoding
    {
        /// <summary>No particular encoding.</summary>
        NONE
    }

    /// <summary>Kinds of PostScript input.</summary>
    public enum ImGearPSType
    {
        /// <summary>PostScript.</summary>
        POSTSCRIPT
    }

    /// <summary>PostScript language levels.</summary>
    public enum ImGearPSLevel
    {
        /// <summary>Level 3.</summary>
        LEVEL_3 = 3
    }

    /// <summary>Profiles a document can be checked against.</summary>
    public enum ImGearPDFPreflightProfile
    {
        /// <summary>PDF/A-1b.</summary>
        PDFA_1B_2005 = 0
    }

    /// <summary>Codes of preflight reports.</summary>
    public enum ImGearPDFPreflightReportCodes
    {
        /// <summary>The document complies with the profile.</summary>
        OK = 0,
        /// <summary>The document does not comply with the profile.</summary>
        NOT_COMPLIANT = 1,
        /// <summary>The profile is not supported.</summary>
        NOT_SUPPORTED = 2,
        /// <summary>The catalog has no XMP metadata stream.</summary>
        METADATA_MISSING = 100,
        /// <summary>The document is encrypted.</summary>
        ENCRYPTED = 101,
        /// <summary>A font is not embedded.</summary>
        FONT_NOT_EMBEDDED = 102
    }
}
