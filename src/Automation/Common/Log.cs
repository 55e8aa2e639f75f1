/*
 * Writes log lines through log4net, configured once by the static constructor from an embedded XML
 * template whose file path placeholder is filled before the stream reaches XmlConfigurator. Each
 * Write first asks IsLogEnabled, which maps the module to a product component and reads an on or
 * off switch for the level, then prefixes the time and function name and logs at the matching
 * level. Setting LogFilePath points the configured FileAppender at a new file, and Stop turns the
 * whole repository off.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using log4net;

namespace Automation.Common
{
    /// <summary>
    /// This class performs logging for the entire application.
    /// </summary>
    public static class Log 
    {
        /// <summary>
        /// This stores the log file path.
        /// At this point in time, this value is not supposed to change.
        /// </summary>
        private static string logFilePath;

        /// <summary>
        /// This is a log4net instance
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// #LOGFILEPATH# is replaced only while the constructor configures log4net; later path
        /// changes go through SetFileLocationInLog4NetConfig.
        /// </summary>
        private static string logConfiguration;

        /// <summary>
        /// This stores the LogFilePath.
        /// </summary>
        public static string LogFilePath
        {
            get
            {
                return logFilePath;
            }
            set
            {
                // The field changes even if no FileAppender is found, since the returned bool is
                // ignored.
                logFilePath = value;
                SetFileLocationInLog4NetConfig("FileAppender", value);
            }
        }

        /// <summary>
        /// Enum to denote the log type.
        /// </summary>
        public enum LogTypes
        {
            /// <summary>
            /// IsLogEnabled uses the member names, not the numbers, as configuration keys, so
            /// renaming a member changes which setting controls it.
            /// </summary>
            DEBUG = 1, ERROR = 2, FATAL = 3, INFORMATION = 4, WARNING = 5
        }

        public enum Modules
        {
            Main = 0,
            Editor = 1,
            EventWatcher_App = 2,
            EventWatcher_DLL = 3,
            Player = 4,
            CustomControl = 5
        }

        #region "   ..Constructor.."
        /// <summary>
        /// This is a static constructor.
        /// </summary>
        static Log()
        {
          
            logFilePath = Common.Routines.GetApplicationPath() + @"Log.txt";
            // The layout writes only the message and a newline, so time and function name come
            // solely from Write's prefix; files roll over at 1000KB, keeping five backups.
            logConfiguration = @"<?xml version=""1.0"" encoding=""UTF-8""?>
                        <configuration>
	                        <log4net>
    		                        <appender name=""FileAppender"" type=""ElveRo.CommonControls.RollingFileAppenderPlus"">
      	                        <file value=""#LOGFILEPATH#"" />
						                        <appendToFile value=""true"" />

						                        <maximumFileSize value=""1000KB"" />
						                        <maxSizeRollBackups value=""5"" />

						                        <layout type=""log4net.Layout.PatternLayout"">		
        							                        <conversionPattern value=""%message%newline"" />
      						                        </layout>
    		                        </appender>

    		                        <!-- Set root logger level to DEBUG and its only appender to A1 -->
    		                        <root>
      			                        <level value=""ALL"" />
      			                        <appender-ref ref=""FileAppender"" />
    		                        </root>
	                        </log4net>
                        </configuration>";

            // The UTF-8 bytes are rewound to the start because XmlConfigurator reads the stream
            // from its current position.
            using (MemoryStream stream = new MemoryStream())
            {
                byte[] buffer = UTF8Encoding.UTF8.GetBytes(logConfiguration.Replace("#LOGFILEPATH#", logFilePath));
                stream.Write(buffer, 0, buffer.Length);
                stream.Seek(0, SeekOrigin.Begin);
                log4net.Config.XmlConfigurator.Configure(stream);
            }
        }

        #endregion

        #region   "   ..Public Methods..   "

        /// <summary>
        /// Write the given text to the log file.
        /// </summary>
        /// <param name="LogType">log type to be logged.</param>
        /// <param name="FunctionName">function name that was responsible for logging.</param>
        /// <param name="Text">text to be logged.</param>
        /// 
        public static void Write(Modules Module,LogTypes LogType, string FunctionName, string Text,Exception LogException)
        {
            if (!IsLogEnabled(Module, LogType)) return;
            // E.g. FunctionName "Load" and Text "failed" give "[current time] [Load] [failed]";
            // the exception is passed to log4net separately.
            Text = String.Format("[{0}] [{1}] [{2}]", System.DateTime.Now.ToString(), FunctionName, Text);

            if (!String.IsNullOrEmpty(Text))
            {
                switch (LogType)
                {
                    case (LogTypes.DEBUG): log.Debug(Text, LogException); break;
                    case (LogTypes.WARNING): log.Warn(Text, LogException); break;
                    case (LogTypes.ERROR): log.Error(Text, LogException); break;
                    case (LogTypes.FATAL): log.Fatal(Text, LogException); break;
                    case (LogTypes.INFORMATION): log.Info(Text, LogException); break;
                }
            }

        }

        public static void Write(Modules Module, LogTypes LogType, string FunctionName, string Text)
        {
            
            if (!IsLogEnabled(Module, LogType)) return;
            // Unlike the exception overload, this one drops null or empty text.
            if (String.IsNullOrEmpty(Text)) return;
            Text = String.Format("[{0}] [{1}] [{2}]", System.DateTime.Now.ToString(), FunctionName, Text);

            if (!String.IsNullOrEmpty(Text))
            {
                switch (LogType)
                {
                    case (LogTypes.DEBUG): log.Debug(Text); break;
                    case (LogTypes.WARNING): log.Warn(Text); break;
                    case (LogTypes.ERROR): log.Error(Text); break;
                    case (LogTypes.FATAL): log.Fatal(Text); break;
                    case (LogTypes.INFORMATION): log.Info(Text); break;
                }
            }

        }

        #endregion

        #region   "   ..Private Methods..   "

        private static bool IsLogEnabled(Modules e, LogTypes t)
        {
            Configuration.ProductComponents compnent = new Configuration.ProductComponents();

            // Both EventWatcher modules share one component, and CustomControl falls to Main
            // through the default branch.
            switch (e)
            {
                case Modules.Editor:
                    compnent = Configuration.ProductComponents.Editor;
                    break;
                case Modules.EventWatcher_App:
                    compnent= Configuration.ProductComponents.EventWatcher;
                    break;
                case Modules.EventWatcher_DLL:
                    compnent = Configuration.ProductComponents.EventWatcher;
                    break;
                case Modules.Player:
                    compnent = Configuration.ProductComponents.Player;
                    break;
                default:
                    compnent = Configuration.ProductComponents.Main;
                    break;
            }

            // The level name, for example "DEBUG", is the key under commonsettings\logsettings; a
            // missing key reads as "off", so logging is disabled unless switched on.
            string enableLog = Configuration.ProductConfiguration.GetValue(compnent, "commonsettings\\logsettings", t.ToString(), "off").ToLower();
            if (enableLog.Equals("on") || enableLog.Equals("true")) return true;
            return false;
        }

        /// <summary>
        /// Points the first FileAppender with this name at the new file and calls ActivateOptions
        /// so it reopens there; returns false when none matches.
        /// </summary>
        private static bool SetFileLocationInLog4NetConfig(string logger, string logFile)
        {
            log4net.Appender.FileAppender appender;
            var selectedLogger = log4net.LogManager.GetRepository();
            var appenders = selectedLogger.GetAppenders();
            foreach (var log4NetAppender in appenders)
            {
                if (log4NetAppender.Name.CompareTo(logger) == 0 && log4NetAppender is log4net.Appender.FileAppender)
                {
                    appender =(log4net.Appender.FileAppender) log4NetAppender;
                    appender.File = logFile;
                    appender.ActivateOptions();
                    return true;

                }
            }
            return false;
        }


        #endregion


        /// <summary>
        /// Use this method to suspend the logging operation for the active LoggerRepository object
        /// </summary>
        public static void Stop()
        {
            // With the threshold at OFF, log4net drops every later Write even when IsLogEnabled
            // passes; nothing in this class raises it again.
            log4net.LogManager.GetLoggerRepository().Threshold = log4net.LogManager.GetLoggerRepository().LevelMap["OFF"];
        }
    }
}
