namespace ImageGear.Formats
{
    /// <summary>File format identifiers.</summary>
    public enum ImGearFormats
    {
        /// <summary>Not recognised.</summary>
        UNKNOWN = 0,
        /// <summary>TIFF.</summary>
        TIFF = 1,
        /// <summary>Adobe PDF.</summary>
        PDF = 13,
        /// <summary>Adobe PostScript.</summary>
        PS = 14
    }

    /// <summary>Compressions a page can be saved with.</summary>
    public enum ImGearCompressions
    {
        /// <summary>No compression.</summary>
        Uncompressed = 0,
        /// <summary>Deflate (zlib).</summary>
        Deflate = 1,
        /// <summary>Run-length.</summary>
        RunLength,
        /// <summary>JPEG.</summary>
        JPEG,
        /// <summary>JPEG 2000.</summary>
        JPEG2000,
        /// <summary>CCITT fax.</summary>
        Fax,
        /// <summary>CCITT fax group 4.</summary>
        FaxGroup4,
        /// <summary>JBIG2.</summary>
        JBIG2,
        /// <summary>TIFF group 4.</summary>
        TIFFg4,
        /// <summary>LZW.</summary>
        LempelZivWelch
    }

    /// <summary>Options of saving a page.</summary>
    public class ImGearSaveOptions
    {
    }

    /// <summary>Options a format driver builds from its control parameters.</summary>
    public class ExportOptionsBase
    {
    }

    /// <summary>Describes which pages of a document a caller asks for.</summary>
    public class PageSpec
    {
    }
}
