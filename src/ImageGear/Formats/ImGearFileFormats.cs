using System.Collections.Generic;

namespace ImageGear.Formats
{
    /// <summary>The registered file formats.</summary>
    public static class ImGearFileFormats
    {
        /// <summary>Gets the list of registered formats.</summary>
        public static ImGearFormatList Filters { get; } = new ImGearFormatList();
    }

    /// <summary>A list of registered formats.</summary>
    public class ImGearFormatList : List<IImGearFormat>
    {
        /// <summary>Gets whether a format of an identifier is registered.</summary>
        public bool Contains(ImGearFormats id)
        {
            return Exists(format => format.ID == id);
        }
    }
}
