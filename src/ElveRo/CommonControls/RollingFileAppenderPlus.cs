namespace ElveRo.CommonControls
{
    /// <summary>
    /// The appender type that Log's log4net configuration names.
    /// </summary>
    public class RollingFileAppenderPlus : log4net.Appender.RollingFileAppender
    {
    }
}
