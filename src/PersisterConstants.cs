using System;

namespace Slide3
{
    /// <summary>
    /// Holds the labels, versions and file extensions shared by the writers and readers of slide
    /// files.
    /// </summary>
    public class PersisterConstants :  RFC.RFCPersisterConstants
    {
        ///////////// 
        //   Constants for File Version 3.0
        ////////////

        public const string SLIDE_SURFACE_OPTION_VERSION_LABEL = "SLIDE_SURFACE_OPTION_VERSION";
        /// <summary>
        /// Version numbers are stored alongside their labels in each file. Changing a value changes
        /// what newer files declare, so readers must still accept the earlier values.
        /// </summary>
        public const double SLIDE_SURFACE_OPTION_VERSION = 1.002;

        public const string SLIDE_ASSEMBLY_VERSION_LABEL = "SLIDE_ASSEMBLY_VERSION";

        public const string SLIDE_FILE_VERSION_LABEL = "SLIDE_FILE_VERSION";
        public const double SLIDE_FILE_VERSION = 3.0;

        /// <summary>
        /// The non-2017 extensions are the current names and the _2017 ones are the earlier names.
        /// Both are kept so that files with either name can still be recognized.
        /// </summary>
        public const string Slide_PROJECT_EXTENSION = "slide3m2";
        public const string Slide_PROJECT_2017_EXTENSION = "slide3dmodel";

        public const string SLIDE3_GEOMETRY_NODE_VERSION_LABEL = "SLIDE3_GEOMETRY_NODE_VERSION_LABEL";
        public const double SLIDE3_GEOMETRY_NODE_VERSION = 1.001;

        public const string SLIDE3_BLOCK_MODEL_VERSION_LABEL = "SLIDE3_BLOCK_MODEL_VERSION_LABEL";
        /// <summary>
        /// This is written as the double 2, unlike the other versions, which carry three decimals.
        /// </summary>
        public const double SLIDE3_BLOCK_MODEL_VERSION = 2;

        public const string Slide_GEOM_EXTENSION = "slide3dgeom";
        public const string Slide_BLOCK_MODEL_EXTENSION = "slide3dbm";

        /////////////
        //	Constants for Solver III
        ////////////

        public const string Slide_COMPUTE_EXTENSION = "slide3c2";
        public const string Slide_COMPUTE_2017_EXTENSION = "slide3compute";
        public const string Slide_SURFACE_LOG_FILE = "error_summary.txt";
        /// <summary>
        /// These are names of files inside the compute output. Whatever reads those files has to
        /// use exactly the same names.
        /// </summary>
        public const string Slide_ENGINE_LOG_FILE = @"errorcodes.txt";
        public const string Slide_ENGINE_CRC_FILE = "results.crc";
        public const string Slide_COMPUTE_TIME_FILE = "compute_time.txt";
        public const string Slide_BINARY_INDX_2017_FILE = "idx";
        public const string Slide_BINARY_INDX_FILE = "RFCIDX";

        /////////////
        //	Constants for Results
        ////////////

        public const string RALTEVIO_SLIDERESULT_GEOM_OBJECT_EXTENSION = "slide3dresobj";
        public const string RALTEVIO_SLIDERESULT_VERSION_LABEL = "SLIDE_RESULT_VERSION";
        public const double RALTEVIO_SLIDERESULT_VERSION = 2.008;



        /// <summary>
        /// File Version for SBS that is slide3.  Version 7.024
        /// </summary>
        public const double SLIDE7_FILE_VERSION = 7.024;

        /// <summary>
        /// File Version for SBS that is slide3.  Version 9.033
        /// </summary>
        public const double SLIDE8_FILE_VERSION = 9.033;


        /// <summary>
        /// Block Model Version for SBM that is slide2.
        /// </summary>
        public const double SLIDE2_BLOCK_MODEL_VERSION = 9.033;

        /// <summary>
        /// Extension for files used to store global minimum data. json format version "sl3p"
        /// </summary>
        public const string Slide_STATS_GLOBAL_MIN_FILE_EXT = "sl3p";

        /////////////
        //	Multi File defines
        ////////////

        // string for the file names
        public const string SLIDE_MULTI_SCENARIO_FILE_EXT = ".slmd";
        /// <summary>
        /// Multi-file extensions include the leading dot, while the extensions above do not. Build
        /// paths with the right kind of extension.
        /// </summary>
        public const string SLIDE_SINGLE_FILE_EXT = ".sli";
        public const string SLIDE_ZIPPED_SINGLE_FILE_EXT = ".slim";

        public const string SLIDE_SHARED_PROP_FILE_EXT = ".slsp";
        public const string SLIDE_MULTI_MANAGER_FILE_EXT = ".slmm";
        public const string SLIDE_SCENARIO_FILE_EXT = ".slsc";

        // File Result Extension for SBS.
        public const string SLIDE_RESULT_FILE_EXT = ".s01";

        public const string SLIDE_BLOCK_MODEL_SECTION_FILE_EXT = ".slscbm";



        //RS3 Files
        /// <summary>
        /// compressed version of the project file (similar to microsoft .docx files)
        /// </summary>
        public const string RS3_ZIP_EXTENSION = "rs3d";

        /// <summary>
        /// project file format style (for project files written by Phase2 versions)
        /// </summary>
        public const string RS3_2_PROJECT_EXTENSION = "rs3dmodel";

        /// <summary>
        /// project file format style (for project files after Phase2 version 6.010, circa Oct 2011)
        /// </summary>
        public const string RS3_3_PROJECT_EXTENSION = "rs3v3model";




        // RS3 Constants
        public const string RS3_GEOM_EXTENSION = "rs3dgeom";
        /// <summary>
        /// RS3 writes only one mesh per file, so a single fixed mesh extension is enough.
        /// </summary>
        public const string RS3_MESH_EXTENSION = "rs3dmesh"; //RS3 has only one mesh per file.  So we can keep the .rs3dmesh, S2V5 has potentially many and is .s2d

    }
}
