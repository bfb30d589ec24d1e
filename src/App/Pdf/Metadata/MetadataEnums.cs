using System;

namespace App.Pdf.Metadata
{
    /// <summary>Access modes of a file opened in the PDF engine.</summary>
    [Flags]
    internal enum AccessFlags
    {
        READ = 1,
        WRITE = 2,
        CREATE = 4
    }

    /// <summary>Annotation flags (/F).</summary>
    [Flags]
    internal enum AnnotationVisibility
    {
        INVISIBLE = 1,
        HIDDEN = 2,
        PRINT = 4
    }

    /// <summary>Color models of a device color.</summary>
    public enum ColorModel
    {
        /// <summary>Not set.</summary>
        NONE = 0,
        /// <summary>Gray.</summary>
        GRAY = 1,
        /// <summary>Red, green, blue.</summary>
        RGB = 2,
        /// <summary>Cyan, magenta, yellow, black.</summary>
        CMYK = 3
    }
}
