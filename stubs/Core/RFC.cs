// Stand-in for the framework's application data hooks in namespace RFC: the strings an application supplies to the framework.

namespace RFC
{
    /// <summary>Application strings the framework asks the application for.</summary>
    public enum eRFCIOStrings
    {
        PROJECT_EXTENSION_LEGACY,
        PROJECT_EXTENSION_DEFAULT,
        APP_NAME_WindowsReg,
        APP_NAME_FullText,
        APP_RELEASE_NOTES_URI,
        DOWNLOAD_URI,
        APP_ASSETS_LABEL,
        APP_CREDITS_URI,
        REG_CONSTANTS_BASE_SOFTWARE,
        REG_CONSTANTS_HKCU_SOFTWARE,
        MESH_CACHE_PATH,
    }

    /// <summary>Supplies application strings and defaults to the framework.</summary>
    public partial interface IGenerateAppData
    {
        string GetAppString(eRFCIOStrings stringToGenerate);
        Units.UnitSystem GetDefaultUnitSystem();
    }

    /// <summary>Holds the application's data generator for the framework.</summary>
    public static partial class AppData
    {
        public static IGenerateAppData Generator { get; set; }
    }
}
