namespace Automation.Common
{
    public static class GlobalConstants
    {
        /// <summary>
        /// When true, the pipe, socket and process helpers do nothing.
        /// </summary>
        public static bool DebugMode = false;
    }
}
