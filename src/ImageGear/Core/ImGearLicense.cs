using System.Collections.Generic;

namespace ImageGear.Core
{
    /// <summary>Licensed components.</summary>
    public enum LicenseComponent
    {
        /// <summary>The PDF and PostScript formats.</summary>
        Pdf
    }

    /// <summary>
    /// The SDK's licence check. No licence can be set in this build: the check always refuses,
    /// whatever was requested before.
    /// </summary>
    public static class ImGearLicense
    {
        private static readonly Dictionary<LicenseComponent, int> m_Requested = new Dictionary<LicenseComponent, int>();

        /// <summary>Records that a component is requested at a feature level.</summary>
        public static void RequestFeature(LicenseComponent component, int level)
        {
            lock (m_Requested)
                m_Requested[component] = level;
        }

        /// <summary>Gets whether the requested components are licensed: never, since no licence is set.</summary>
        public static bool IsLicensed()
        {
            return false;
        }
    }

    /// <summary>The version of the SDK.</summary>
    public static class ImGearVersion
    {
        /// <summary>Gets the version string.</summary>
        public static string VersionString
        {
            get { return typeof(ImGearVersion).Assembly.GetName().Version.ToString(); }
        }
    }
}
