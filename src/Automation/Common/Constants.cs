/*
 * Holds shared strings: display names for the user's folder groups and sample folders, file
 * extensions for the product's documents, results and logs, a schema file name, and message texts.
 * The section, key and missing-file messages are what UserConfiguration methods return on failure,
 * where an empty string means success, so callers can compare a result with these constants to
 * tell the failures apart.
 */
namespace Automation.Common
{
    public class Constants
    {
        public const string MyDocs = "My Docs";
        public const string MyExes = "My Exes";
        public const string MyDeployedTasks = "My Deployed Tests";
        public const string MyPushedTasks = "My Pushed Tasks";
        public const string MyReports = "My Reports";
        public const string MyScripts = "My Scripts";
        public const string MyTasks = "My Tasks";
        public const string MyWorkflow = "My Workflow";
        public const string MyOrchestra = "My Lists";
        public const string MyProjects = "My Projects";
        public const string MyRunSuites = "My Run Suites";        
        public const string SampleTask = "Sample Tasks";
        public const string SampleScript = "Sample Scripts";

        //added for external processing
        public const string EXT_WORKFLOW = ".wkfx";
        /// <summary>
        /// Each extension includes its leading dot, the same form Path.GetExtension returns, so the
        /// two can be compared directly.
        /// </summary>
        public const string EXT_WORKFLOW_RES = ".wkfr";
        public const string EXT_REPORT = ".rtdx";
        public const string EXT_VISUAL_LOG = ".vlgx";
        public const string EXT_EXE = ".exe";
        public const string EXT_JAVA_SCRIPT = ".js";
        public const string EXT_VB_SCRIPT = ".vbs";
        public const string EXT_ORCHESTRAFILE = ".mtlx";
        public const string EXT_ORCHESTRA_RES_FILE = ".mtlr";
        public const string EXT_RUNSUITE = ".rnsx";
        public const string EXT_RUNSUITE_RES = ".rnsr";
        public const string EXT_TEST_LOG = ".tlgx";
        public const string EXT_RUNSUITE_LOG = ".rlgx";        
        public const string TYPE_RUNSUITE = "Run Suite";
        public const string SCHEMA_FILE_NAME = "SysLogSchema.xsd";

        /// <summary>
        /// The {0} placeholder has to be filled with the feature name through string.Format before
        /// display.
        /// </summary>
        public const string MSG_INVALID_FEATURE_INFO = "The {0} feature is not available in current product.To upgrade, please contact us at sales@examplesoft.example";
        public const string MSG_OS_RESTRICTION="The Premier, Server && Enterprise versions from Examplesoft have features that are certified and work best with all the editions of Windows OS. The Standard version is compatible to work only with specific editions of Windows OS.";
        public const string MSG_INVALID_SECTION = "Invalid section";
        public const string MSG_INVALID_KEY = "Invalid key";
        public const string MSG_CONFIG_FILE_DOES_NOT_EXIST = "The configuration file does not exist";



    }
}
