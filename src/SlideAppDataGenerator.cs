/*
 * Hands out the application's fixed strings and its default unit system through IGenerateAppData,
 * from one instance made on first use. GetAppString maps each key to a literal, or to another
 * key's result with text appended, or to a folder under the user's local application data. A key
 * with no case gives an empty string.
 */
using System;
using devDept.Geometry;

using RFC;

namespace Slide3
{
    /// <summary>
    /// The Singleton for Slide3.
    /// </summary>
    public class SlideAppDataGenerator : IGenerateAppData
    {
        private static SlideAppDataGenerator _instance = null;
        /// <summary>
        /// Created on first read; the protected constructor stops code outside subclasses from
        /// making further instances.
        /// </summary>
        public static SlideAppDataGenerator Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new SlideAppDataGenerator();
                return _instance;
            }
        }

        protected SlideAppDataGenerator() { }

        public string GetAppString(eRFCIOStrings stringToGenerate)
        {
            switch (stringToGenerate)
            {
                case eRFCIOStrings.PROJECT_EXTENSION_LEGACY:
                    return "slide3m2";      //Slide 3.001 is "slide3m2" and so are all versions before

                case eRFCIOStrings.PROJECT_EXTENSION_DEFAULT:
                    return "Slide3_3";

                case eRFCIOStrings.APP_NAME_WindowsReg:
                    return "Slide3";

                case eRFCIOStrings.APP_NAME_FullText:
                    return "Slide3 3.0";

                case eRFCIOStrings.APP_RELEASE_NOTES_URI:
                    return "https://www.vendor.example/support/slide3/release-notes";

                case eRFCIOStrings.DOWNLOAD_URI:
                    return "https://www.vendor.example/support/program-downloads#getlink";

                case eRFCIOStrings.APP_ASSETS_LABEL:
                    return "Slide3.htm";

                case eRFCIOStrings.APP_CREDITS_URI:
                    return "https://www.vendor.example/support/credits";

                case eRFCIOStrings.REG_CONSTANTS_BASE_SOFTWARE:
                    return @"Software\Dallatix\";

                case eRFCIOStrings.REG_CONSTANTS_HKCU_SOFTWARE:
                    // Built from the base registry key case, so changing that string also moves
                    // this key.
                    return GetAppString(eRFCIOStrings.REG_CONSTANTS_BASE_SOFTWARE) + "Slide3 3.0";

                case eRFCIOStrings.MESH_CACHE_PATH:
                    // A fixed subfolder is appended to the current user's local application data
                    // folder, with no trailing separator.
                    return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Rocscience\Slide3 3.0";
            }

            // Any key not matched above gets an empty string rather than an exception.
            return "";
        }

        public Units.UnitSystem GetDefaultUnitSystem()
        {
            // Fixed: no setting is consulted.
            return Units.UnitSystem.SI;
        }
    }  
}
