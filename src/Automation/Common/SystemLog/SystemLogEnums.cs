namespace Automation.Common.SystemLog
{
    /// <summary>
    /// Element names of one system log entry.
    /// </summary>
    public enum LogEntires
    {
        TYP,
        ID,
        STA,
        SNM,
        DESC,
        NAM,
        RPATH,
        DT,
        TIM
    }

    /// <summary>
    /// Main categories, numbered from 1: 0 means "no filter".
    /// </summary>
    public enum SysLogMainCat
    {
        Task = 1,
        Workflow,
        Report,
        Exe,
        Script,
        Run_Suite,
        AppConfig,
        File,
        Folder,
        Other
    }

    /// <summary>
    /// Sub categories, numbered from 1: 0 means "no filter".
    /// </summary>
    public enum SysLogSubCat
    {
        Create = 1,
        Run,
        Modify,
        Delete,
        Toexe,
        Properties,
        SchCreate,
        SchModify,
        SchDelete,
        TriCreate,
        TriModify,
        TriDelete,
        TriEnable,
        TriDisable
    }

    /// <summary>
    /// The kinds of entry a caller can ask GenerateLog for.
    /// </summary>
    public enum SystemLogType
    {
        All = 0,
        Test_Creation,
        Test_Run,
        Test_Run_From_Runsuite,
        Test_Run_Only,
        Test_Modification,
        Test_Deleted,
        Test_To_Exe,
        Test_Properties,
        Task_Creation,
        Task_Run,
        Task_Modification,
        Task_Deleted,
        Task_To_Exe,
        Task_Properties,
        WorkFlow_Creation,
        Workflow_Run,
        Workflow_Modification,
        Workflow_Deleted,
        Run_Suite_Creation,
        Run_Suite_Run,
        Run_Suite_Modification,
        Run_Suite_Deleted,
        Report_Creation,
        Report_Run,
        Report_Modification,
        Report_Deleted,
        App_Configuration,
        File,
        Folder,
        Script,
        Schedule,
        Trigger,
        Other
    }
}
