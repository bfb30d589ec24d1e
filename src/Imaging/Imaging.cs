using ImageGear.Core;

namespace Imaging
{
    /// <summary>Palette tests.</summary>
    internal static class PaletteHelper
    {
        /// <summary>Gets whether every entry of a palette is a gray (red, green and blue equal).</summary>
        public static bool IsGrayscale(ImGearRGBQuad[] palette)
        {
            if (palette == null)
                return false;
            foreach (ImGearRGBQuad entry in palette)
            {
                if (entry.Red != entry.Green || entry.Green != entry.Blue)
                    return false;
            }
            return true;
        }
    }

    /// <summary>The product licence of a component: its name, version and the library path it was given.</summary>
    internal class ProductLicense
    {
        public ProductLicense(string product, string version)
        {
            Product = product;
            Version = version;
        }

        public string Product { get; }

        public string Version { get; }

        public string LibraryPath { get; private set; }

        public void SetLibraryPath(string path)
        {
            LibraryPath = path;
        }
    }
}
