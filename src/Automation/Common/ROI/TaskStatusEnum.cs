namespace Automation.Common.ROI
{
    /// <summary>
    /// How a task was run or changed, which decides the time ROILogClass records.
    /// </summary>
    public enum TaskStatusEnum
    {
        Play,
        Hotkey,
        Password,
        Trigger,
        Schedule,
        Autologin,
        CreateExe,
        DeployTask,
        Workflow,
        ObjectRecorder,
        Delete,
        Rename
    }

    /// <summary>
    /// Times in seconds that ROILogClass adds to a task's own time.
    /// </summary>
    public static class ROIConstant
    {
        public const int ROIRunTask = 1;
        public const int ROIKnowledgeCap = 60;
        public const int ROIFTP = 30;
    }
}
