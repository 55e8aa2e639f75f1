/*
 * Keeps a system log as an XML file of <Table> entries under a <NewDataSet> root, and supports
 * appending entries, querying them by category and date range, and deleting chosen ones. A caller
 * fills the entry through the setters and the helpers SetSysLogMainType, SetDateTime and
 * SetFileNameAndPath, then calls WriteToSystemLog, which checks the enable switch, builds the
 * entry text with GetLogEntryBytes and GetCommonNodes, and splices it in before the closing root
 * tag. GenerateLog stores the type and date range in fields, and GetLogRows loads the file into a
 * DataSet and filters it with GetSelectExpression. DeleteRows reloads the file, removes the rows
 * that CheckRows matches by value, and rewrites the whole file. All state between calls lives in
 * instance fields, so values stay until they are overwritten.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Globalization;
using ProcessMemoryAccess;

namespace Automation.Common.SystemLog
{
    /// <summary>
    /// One instance carries the values of the entry being built and the current query settings.
    /// SystemLogPath names the file that every read, append and rewrite opens. DateFormatC and
    /// TimeFormatC are the formats SetDateTime applies.
    /// </summary>
    public class LogXml
    {
        // File Constants
        public string SystemLogPath = String.Empty;

        // Messages Constants
        public string CreatedC = String.Empty;
        public string AddedC = String.Empty;
        public string RunC = String.Empty;
        public string ModifyC = String.Empty;
        public string EditC = String.Empty;
        public string DeleteC = String.Empty;
        public string EnableC = String.Empty;
        public string DisableC = String.Empty;
        public string RunSuiteC = String.Empty;
        public string ScheduleC = String.Empty;
        public string TriggerC = String.Empty;

        // Other Constants
        public string spaceC = String.Empty;
        public string CommaC = String.Empty;
        /// <summary>
        /// Must produce month/day/year separated by '/'. GetCommonNodes and GetLogRows split the
        /// stored date on '/' and read the parts as month, day and year, so any other order or
        /// separator makes writes fail and queries return null.
        /// </summary>
        public string DateFormatC = String.Empty;
        /// <summary>
        /// Applied with the current culture, so time separators and AM/PM text follow the user's
        /// locale. The result is stored unparsed in TIM and compared only as text by CheckRows.
        /// </summary>
        public string TimeFormatC = String.Empty;
        public string RepeatTimeC = String.Empty;
        public string DescriptionC = String.Empty;
        public string RepeatDoNotC = String.Empty;
        public string RepeatIntervalC = String.Empty;
        public string RepeatUntilC = String.Empty;
        public string RepeatOnErrorC = String.Empty;
        public string PriorityC = String.Empty;
        public string PlayModeTypeC = String.Empty;
        public string RunOtherWindC = String.Empty;
        public string RunSpeedC = String.Empty;
        public string EmailNotifyC = String.Empty;
        public string EmailAddressC = String.Empty;
        public string HotkeyC = String.Empty;
        public string HotkeyRemovedC = String.Empty;
        public string MouseKeyboardC = String.Empty;
        public string PasswordProtectC = String.Empty;
        public string RemovePasswordC = String.Empty;
        public string PsswordChangedC = String.Empty;
        public string StealthModeC = String.Empty;
        public string EmailTemplateC = String.Empty;
        public string EmailSettingC = String.Empty;
        public string ServerSettingC = String.Empty;
        public string EmailGreenC = String.Empty;
        public string HotkeyStartRecC = String.Empty;
        public string HotkeyStopRecC = String.Empty;
        public string HotkeyStopTaskC = String.Empty;
        public string EnableMovedIconC = String.Empty;
        public string RecMouseMoveC = String.Empty;
        public string RecMouseClickC = String.Empty;
        public string RecKeyStrokesC = String.Empty;
        public string IntTimeOutC = String.Empty;
        public string IntTimeOutChangeC = String.Empty;
        public string CapScreenRecC = String.Empty;
        public string CapScreenPlayC = String.Empty;
        public string EnableSysLog = String.Empty;
        public string EditOnDblClkC = String.Empty;
        public string ShowStartupPageC = String.Empty;
        public string ShowRunTimeWndC = String.Empty;
        public string ShowErrorC = String.Empty;
        public string AutoLoginC = String.Empty;
        public string ApplicationPathC = String.Empty;
        public string RoiSettingsC = String.Empty;
        public string RunAsAdminC = String.Empty;
        public string StartInPathC = String.Empty;
        /// <summary>
        /// Pairs of a character and its XML entity. GetLogEntryBytes uses them to escape the file
        /// name, relative path and description before they are placed as element text.
        /// </summary>
        private string apostropheC = "'";
        private string apostropheEntityC = "&#39;";
        private string lessThanC = "<";
        private string lessThanEntityC = "&lt;";
        private string greaterThanC = ">";
        private string greaterThanEntityC = "&gt;";
        private string quoteC = "\"";
        private string quoteEntityC = "&quot;";
        /// <summary>
        /// In each escaping sequence the ampersand is replaced first. Done later, it would also
        /// catch the '&amp;' of entities already inserted: '&lt;' would become "&amp;lt;" and then
        /// "&amp;amp;lt;".
        /// </summary>
        private string ampersandC = "&";
        private string ampersandEntityC = "&amp;";

        public string EnableVisualLogC = string.Empty;
        public string VisualLogValueC = String.Empty;
        public string IssueMgmtSettingsC = string.Empty;
        public string TestMangamentSettingsC = string.Empty;
        public string JavaSettingsC = string.Empty;
        public string JavaSettingsD = string.Empty;

        public string BrowserTypeC = string.Empty;

        // Variables
        int sysLogMain, sysLogSub;
        /// <summary>
        /// Values of the entry being built. GetLogEntryBytes stores the escaped forms of fileName,
        /// fileRelPath and description back into these fields, so a later write from the same
        /// instance starts from the escaped text unless they are set again.
        /// </summary>
        string fileName, fileRelPath, logDate, logTime, description;
        /// <summary>
        /// Written as the STA element only when nonzero. SetSysLogMainType resets it to 0.
        /// </summary>
        int status;
        /// <summary>
        /// Written as the SNM element only when not null or empty.
        /// </summary>
        string suiteName;
        /// <summary>
        /// Date range for GenerateLog's query. GetSelectExpression reads both bounds.
        /// </summary>
        DateTime logStartDate, logEndDate;
        /// <summary>
        /// SystemLogType value selecting which categories GetSelectExpression filters for.
        /// </summary>
        int sysLogType;

        // It sets the value for the main log category
        public int SysLogMainC
        {
            // Becomes the TYP element of every entry, including the value 0.
            set { sysLogMain = value; }
        }

        // It sets the value for the sub log category
        public int SysLogSubC
        {
            // Becomes the ID element only when nonzero, so 0 means the entry has no sub category.
            set { sysLogSub = value; }
        }

        // It sets the value to filename attribute
        public string FileName
        {
            set { fileName = value; }
        }

        // It sets the value to file path attribute
        public string FileRelPath
        {
            // The only readable property. SetFileNameAndPath reads it back to take the file name.
            get { return fileRelPath; }
            set { fileRelPath = value; }
        }

        // It sets the value to log date attribute
        public string LogDate
        {
            // Must be month/day/year with '/' separators. GetCommonNodes parses it and throws on
            // any other form.
            set { logDate = value; }
        }

        // It sets the value to log time attribute
        public string LogTime
        {
            // Stored as given, without parsing or escaping.
            set { logTime = value; }
        }

        // It sets the value to descpription attribute
        public string Description
        {
            // Escaped in GetLogEntryBytes. The DESC element is written even when this is empty.
            set { description = value; }
        }

        // It sets the value to status attribute
        public int Status
        {
            // Nonzero values add an STA element.
            set { status = value; }
        }

        // It sets the value to suite name attribute
        public string SuiteName
        {
            // An empty or null value leaves out the SNM element.
            set { suiteName = value; }
        }

        // It sets the value to log start date attribute
        public DateTime LogStartDate
        {
            // Lower bound of the query range built in GetSelectExpression.
            set { logStartDate = value; }
        }

        // It sets the value to log end date attribute
        public DateTime LogEndDate
        {
            // Upper bound of the query range built in GetSelectExpression.
            set { logEndDate = value; }
        }

        // It sets the value to log type attribute
        public int SysLogType
        {
            // Cast to SystemLogType when the select expression is built.
            set { sysLogType = value; }
        }

        /// <summary>
        /// Write to system log
        /// </summary>
        public void WriteToSystemLog()
        {
            // Every failure, such as a missing folder or a locked file, is swallowed, so the
            // caller gets no sign that the entry was not written.
            try
            {
                // Checked first, so nothing is built and no file is touched while logging is off.
                if (CheckIsSystemLogEnable() == false) return;

                FileStream fsSyslog;
                byte[] arrayDataSyslog = null;

                //write row
                byte[] arrayDataTableSyslog = GetLogEntryBytes();
                // GetLogEntryBytes returns null on any failure, such as a date it cannot split.
                // The entry is then dropped before the file is opened or created.
                if (arrayDataTableSyslog == null) return;

                string strFilelogPath = SystemLogPath;
                // Closes both the entry and the root. GetLogEntryBytes opens <Table> but never
                // closes it, so this tail ends the entry before it ends the root.
                byte[] arrayEnd = System.Text.Encoding.UTF8.GetBytes("</Table></NewDataSet>");

                // For a new file, the declaration and the opening root are written here, and the
                // entry and tail below complete a document with one entry.
                if (!File.Exists(strFilelogPath))
                {
                    fsSyslog = File.Create(strFilelogPath);
                    arrayDataSyslog = System.Text.Encoding.UTF8.GetBytes("<?xml version=\"1.0\" standalone=\"yes\"?>");
                    fsSyslog.Write(arrayDataSyslog, 0, arrayDataSyslog.Length);
                    arrayDataSyslog = System.Text.Encoding.UTF8.GetBytes("<NewDataSet>");
                    fsSyslog.Write(arrayDataSyslog, 0, arrayDataSyslog.Length);
                }
                else
                {
                    // OpenWrite keeps the existing bytes. The entry and tail written from the seek
                    // position are always longer than the closing tag they overwrite, so no old
                    // bytes remain past the new end.
                    fsSyslog = File.OpenWrite(strFilelogPath);                   
                    // Steps back over the root's closing tag, so the new row follows the last
                    // one and the tail is written again after it. This relies on the file ending
                    // with exactly that tag.
                    fsSyslog.Seek(-System.Text.Encoding.UTF8.GetByteCount("</NewDataSet>"), System.IO.SeekOrigin.End);
                }

                // Example: a file ending "...</Table></NewDataSet>" is positioned right after
                // "</Table>". Then "<Table><TYP>..." is written, followed by the tail, giving
                // "...</Table><Table>...</Table></NewDataSet>".
                fsSyslog.Write(arrayDataTableSyslog, 0, arrayDataTableSyslog.Length);

                fsSyslog.Write(arrayEnd, 0, arrayEnd.Length);

                fsSyslog.Flush();
                fsSyslog.Close();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Sets the system log details
        /// </summary>
        private byte[] GetLogEntryBytes()
        {
            // Builds the entry text without its closing </Table>. The order of elements is TYP,
            // optional ID, NAM, RPATH, DT, TIM, optional STA, optional SNM, then DESC.
            string strSyslog = string.Empty;

            try
            {
                // Defaults keep NAM and RPATH from being empty. They are stored back into the
                // fields, so later entries from this instance also show "N/A" until the fields are
                // set again.
                if (string.IsNullOrEmpty(fileName)) fileName = "N/A";
                if (string.IsNullOrEmpty(fileRelPath)) fileRelPath = "N/A";

                // Opens the entry and writes the main category, even when it is 0. The <Table>
                // element is left open for WriteToSystemLog to close.
                strSyslog = string.Format("<Table><{0}>{1}</{0}>", LogEntires.TYP.ToString(), sysLogMain.ToString());
                // Left out when 0. DataSet then reads ID as missing for this entry, and CheckRows
                // compares such values as empty text.
                if (sysLogSub != 0) strSyslog += string.Format("<{0}>{1}</{0}>", LogEntires.ID.ToString(), sysLogSub.ToString());

                #region Modify For Security Vulnerability
                //For string fileName
                if (fileName.Contains(ampersandC))
                    fileName = fileName.Replace(ampersandC, ampersandEntityC);

                // The ampersand has already been replaced above, so the four replacements below do
                // not touch the entities they add. Example: "a<b&c" becomes "a<b&amp;c" and then
                // "a&lt;b&amp;c". Each Contains check only skips a Replace that would change
                // nothing.
                if (fileName.Contains(apostropheC))
                    fileName = fileName.Replace(apostropheC, apostropheEntityC);

                if (fileName.Contains(lessThanC))
                    fileName = fileName.Replace(lessThanC, lessThanEntityC);

                if (fileName.Contains(quoteC))
                    fileName = fileName.Replace(quoteC, quoteEntityC);

                if (fileName.Contains(greaterThanC))
                    fileName = fileName.Replace(greaterThanC, greaterThanEntityC);

                //For string strRelPath
                if (fileRelPath.Contains(ampersandC))
                    fileRelPath = fileRelPath.Replace(ampersandC, ampersandEntityC);

                // Same replacements, in the same order, for the relative path that becomes the
                // RPATH element.
                if (fileRelPath.Contains(apostropheC))
                    fileRelPath = fileRelPath.Replace(apostropheC, apostropheEntityC);

                if (fileRelPath.Contains(lessThanC))
                    fileRelPath = fileRelPath.Replace(lessThanC, lessThanEntityC);

                if (fileRelPath.Contains(quoteC))
                    fileRelPath = fileRelPath.Replace(quoteC, quoteEntityC);

                if (fileRelPath.Contains(greaterThanC))
                    fileRelPath = fileRelPath.Replace(greaterThanC, greaterThanEntityC);
                #endregion

                // GetCommonNodes throws when logDate is null or not month/day/year. So SetDateTime
                // or LogDate must be set before WriteToSystemLog, or the entry is dropped.
                strSyslog += GetCommonNodes();
                // The format string comes from resources and is given the STA tag name and the
                // status value.
                if (status != 0) strSyslog += string.Format(StringResources.DecodePayloadText(21084), LogEntires.STA.ToString(), status);
                // The format string comes from resources and is given the SNM tag name and the
                // suite name.
                if (!string.IsNullOrEmpty(suiteName)) strSyslog += string.Format(StringResources.DecodePayloadText(21108), LogEntires.SNM.ToString(), suiteName);

                //For string description
                if (!string.IsNullOrEmpty(description))
                {
                    // Escaping runs only for a non-empty description, in the same order as for the
                    // file name, with the ampersand first.
                    if (description.Contains(ampersandC))
                        description = description.Replace(ampersandC, ampersandEntityC);

                    if (description.Contains(apostropheC))
                        description = description.Replace(apostropheC, apostropheEntityC);

                    if (description.Contains(lessThanC))
                        description = description.Replace(lessThanC, lessThanEntityC);

                    if (description.Contains(quoteC))
                        description = description.Replace(quoteC, quoteEntityC);

                    if (description.Contains(greaterThanC))
                        description = description.Replace(greaterThanC, greaterThanEntityC);
                }

                // Always written. A null description formats as empty text, giving
                // "<DESC></DESC>".
                strSyslog += string.Format("<{0}>{1}</{0}>", LogEntires.DESC.ToString(), description);

                // UTF-8, matching the header and tail bytes that WriteToSystemLog writes around
                // this text.
                return System.Text.Encoding.UTF8.GetBytes(strSyslog);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Generates a common log
        /// </summary>
        /// <returns></returns>
        private string GetCommonNodes()
        {
            // Returns the NAM, RPATH, DT and TIM elements in that order. The file name and path
            // are already escaped by the caller, while the date and time go in unchanged.
            string strXMLNodes;

            DateTime dtLogDate;
            string[] strDateArr;

            // logDate must be month/day/year. For example, "03/15/2024" gives 2024-03-15, and
            // any other form throws. SetDateTime formats with InvariantCulture, so
            // '/' in DateFormatC stays a literal slash whatever the user's locale.
            strDateArr = logDate.Split('/');

            // Example: "03/15/2024" splits into {"03","15","2024"}, giving year 2024, month 3, day
            // 15. Fewer than three parts, non-numeric parts or an impossible day all throw here,
            // before any text is built. The parsed value is not used in the output; the original
            // string is stored.
            dtLogDate = new DateTime(Convert.ToInt16(strDateArr[2]),
                                     Convert.ToInt16(strDateArr[0]),
                                     Convert.ToInt16(strDateArr[1]));

            strXMLNodes = string.Format("<{0}>{1}</{0}>" +
                                        "<{2}>{3}</{2}>" +
                                        "<{4}>{5}</{4}>" +
                                        "<{6}>{7}</{6}>",
                                        LogEntires.NAM.ToString(), fileName,
                                        LogEntires.RPATH.ToString(), fileRelPath,
                                        LogEntires.DT.ToString(), logDate,
                                        LogEntires.TIM.ToString(), logTime);
            // The element names come from LogEntires, the same names that GetLogRows,
            // GetSelectExpression and CheckRows read back as DataSet column names.
            return strXMLNodes;
        }

        /// <summary>
        /// Checks if the user has enabled the sytem log
        /// </summary>
        /// <returns></returns>
        public bool CheckIsSystemLogEnable()
        {
            // Logging is on only when the certificate is not Standard, a configuration value from
            // the Main component differs from a fixed resource text, and PlayerType is NONE. Any
            // exception, such as a configuration read failure, gives false, turning logging off.
            try
            {
                // Standard edition
                if (Routines.GetCertificateType() == Routines.CertificateTypes.Standard)
                    return false;

                // Check whether which mode is application running in
                if (Configuration.ProductConfiguration.GetValue(Configuration.ProductComponents.Main,
                                                                StringResources.DecodePayloadText(21320),
                                                                StringResources.DecodePayloadText(21372),
                                                                StringResources.DecodePayloadText(21402)) != StringResources.DecodePayloadText(21408)
                    && Routines.PlayerType == Routines.PlayerTypes.NONE) return true;
                else return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets main log category
        /// </summary>
        /// <param name="fileExt"></param>
        /// <returns></returns>
        public string SetSysLogMainType(string fileExt)
        {
            // Sets the main category as a side effect and returns the word used to describe the
            // file type. An extension matching no branch returns an empty string and leaves the
            // main category unchanged.
            string strLogType = string.Empty;

            // Clears the status, so an STA value from an earlier entry is not written with the
            // next one.
            Status = 0;
            strLogType = string.Empty;
            // Exact, case-sensitive comparison, so ".ASWF" matches none of the branches. Example:
            // ".asrpt" sets the Report main category and returns "Report".
            if (fileExt == EnvironmentVariables.EXT_TASKFILE)
            {
                SysLogMainC = Convert.ToInt32(SysLogMainCat.Task);
                strLogType = EnvironmentVariables.TaskWord;
            }
            else if (fileExt == ".aswf")
            {
                SysLogMainC = Convert.ToInt32(SysLogMainCat.Workflow);
                strLogType = SysLogMainCat.Workflow.ToString();
            }
            else if (fileExt == ".asrpt")
            {
                SysLogMainC = Convert.ToInt32(SysLogMainCat.Report);
                strLogType = SysLogMainCat.Report.ToString();
            }
            else if (fileExt == ".exe")
            {
                SysLogMainC = Convert.ToInt32(SysLogMainCat.Exe);
                strLogType = SysLogMainCat.Exe.ToString();
            }
            else if (fileExt == ".bdd" || fileExt == StringResources.DecodePayloadText(21466))
            {
                SysLogMainC = Convert.ToInt32(SysLogMainCat.Script);
                strLogType = SysLogMainCat.Script.ToString();
            }
            else if (fileExt == StringResources.DecodePayloadText(21476))
            {
                // For this extension, the main category is set only for the TA, TAS and TAES
                // product types. Any other product returns an empty string and keeps the previous
                // main category.
                Routines.ProductTypes productType = Routines.GetProductType();
                switch (productType)
                {
                    case Routines.ProductTypes.TA:
                    case Routines.ProductTypes.TAS:
                    case Routines.ProductTypes.TAES:
                        {
                            SysLogMainC = Convert.ToInt32(SysLogMainCat.Run_Suite);
                            // The enum name is returned with its underscore replaced, giving "Run
                            // Suite".
                            strLogType = SysLogMainCat.Run_Suite.ToString().Replace('_', ' ');
                        }
                        break;
                }
            }
            return strLogType;
        }

        /// <summary>
        /// Sets the current date and time
        /// </summary>
        public void SetDateTime()
        {
            // InvariantCulture keeps the '/' in DateFormatC literal, so the month/day/year text
            // parses later regardless of the user's locale.
            LogDate = System.DateTime.Now.ToString(DateFormatC, CultureInfo.InvariantCulture);
            // No culture is given, so the time text follows the current culture.
            LogTime = System.DateTime.Now.ToString(TimeFormatC);
        }

        /// <summary>
        /// Sets the file name and path in the system log
        /// </summary>
        /// <param name="FullPath"></param>
        /// <param name="RelPath"></param>
        /// <returns></returns>
        public string SetFileNameAndPath(string FullPath, string RelPath)
        {
            // Returns the full path of the file. If an exception occurs, it returns whatever had
            // been assigned by then, possibly an empty string, and FileName may be left unset.
            string strReturnPath = string.Empty;
            try
            {
                // A full path given by the caller is converted to a relative path through
                // Routines, and the full path itself is returned unchanged.
                if (FullPath != string.Empty)
                {
                    FileRelPath = Routines.ConvertToRelativePath(FullPath);
                    strReturnPath = FullPath;
                }
                else // Called from product components use this
                {
                    // Example: with RelPath "\Tasks\a.x" and product name "Prod", the leading
                    // backslash is removed once, giving "Tasks\a.x". Then the product name is
                    // prefixed, giving "Prod\Tasks\a.x". The returned path is the application path
                    // combined with that.
                    if (RelPath.StartsWith("\\")) RelPath = RelPath.Remove(0, 1);
                    // Case-sensitive prefix test, so a path already starting with the product name
                    // in different case gets the prefix a second time.
                    if (!RelPath.StartsWith(Routines.GetProductName(false))) RelPath = Path.Combine(Routines.GetProductName(false), RelPath);
                    FileRelPath = RelPath;

                    strReturnPath = Path.Combine(Routines.GetApplicationPath(), RelPath);
                }

                // Both branches end here, so the file name is always the last segment of the
                // stored relative path.
                this.FileName = Path.GetFileName(FileRelPath);
            }
            catch (Exception) { }
            return strReturnPath;
        }

        /// <summary>
        /// Generate main & sub category from type
        /// </summary>
        /// <param name="SysLogType"></param>
        /// <param name="MainCat"></param>
        /// <param name="SubCat"></param>
        public void GetLogCatFromType(int SysLogType, out int MainCat, out int SubCat)
        {
            // Both outputs start at 0, so a value matching no case, as well as All, yields 0 and
            // 0. GetSelectExpression then adds no category clause.
            MainCat = 0;
            SubCat = 0;
            // Any integer can be cast here. Values outside the enum fall through every case and
            // keep the zeros.
            switch ((SystemLogType)SysLogType)
            {
                case SystemLogType.All:
                    MainCat = 0;
                    SubCat = 0;
                    break;

                case SystemLogType.Test_Creation:
                // Test and Task types share categories, so the stored entry does not record which
                // name was used. GetLogTypefromCat picks the name from the product type.
                case SystemLogType.Task_Creation:
                    MainCat = Convert.ToInt32(SysLogMainCat.Task);
                    SubCat = Convert.ToInt32(SysLogSubCat.Create);
                    break;
                case SystemLogType.Test_Run:
                case SystemLogType.Test_Run_From_Runsuite:
                // These run variants map to the same categories as Task_Run. GetLogRows narrows
                // them further for the TA, TAS and TAES products.
                case SystemLogType.Test_Run_Only:
                case SystemLogType.Task_Run:
                    MainCat = Convert.ToInt32(SysLogMainCat.Task);
                    SubCat = Convert.ToInt32(SysLogSubCat.Run);
                    break;
                case SystemLogType.Test_Modification:
                case SystemLogType.Task_Modification:
                    MainCat = Convert.ToInt32(SysLogMainCat.Task);
                    SubCat = Convert.ToInt32(SysLogSubCat.Modify);
                    break;
                case SystemLogType.Test_Deleted:
                case SystemLogType.Task_Deleted:
                    MainCat = Convert.ToInt32(SysLogMainCat.Task);
                    SubCat = Convert.ToInt32(SysLogSubCat.Delete);
                    break;

                case SystemLogType.WorkFlow_Creation:
                    MainCat = Convert.ToInt32(SysLogMainCat.Workflow);
                    SubCat = Convert.ToInt32(SysLogSubCat.Create);
                    break;
                case SystemLogType.Workflow_Run:
                    MainCat = Convert.ToInt32(SysLogMainCat.Workflow);
                    SubCat = Convert.ToInt32(SysLogSubCat.Run);
                    break;
                case SystemLogType.Workflow_Modification:
                    MainCat = Convert.ToInt32(SysLogMainCat.Workflow);
                    SubCat = Convert.ToInt32(SysLogSubCat.Modify);
                    break;
                case SystemLogType.Workflow_Deleted:
                    MainCat = Convert.ToInt32(SysLogMainCat.Workflow);
                    SubCat = Convert.ToInt32(SysLogSubCat.Delete);
                    break;

                case SystemLogType.Run_Suite_Creation:
                    MainCat = Convert.ToInt32(SysLogMainCat.Run_Suite);
                    SubCat = Convert.ToInt32(SysLogSubCat.Create);
                    break;
                case SystemLogType.Run_Suite_Run:
                    MainCat = Convert.ToInt32(SysLogMainCat.Run_Suite);
                    SubCat = Convert.ToInt32(SysLogSubCat.Run);
                    break;
                case SystemLogType.Run_Suite_Modification:
                    MainCat = Convert.ToInt32(SysLogMainCat.Run_Suite);
                    SubCat = Convert.ToInt32(SysLogSubCat.Modify);
                    break;
                case SystemLogType.Run_Suite_Deleted:
                    MainCat = Convert.ToInt32(SysLogMainCat.Run_Suite);
                    SubCat = Convert.ToInt32(SysLogSubCat.Delete);
                    break;

                case SystemLogType.Report_Creation:
                    MainCat = Convert.ToInt32(SysLogMainCat.Report);
                    SubCat = Convert.ToInt32(SysLogSubCat.Create);
                    break;
                case SystemLogType.Report_Run:
                    MainCat = Convert.ToInt32(SysLogMainCat.Report);
                    SubCat = Convert.ToInt32(SysLogSubCat.Run);
                    break;
                case SystemLogType.Report_Modification:
                    MainCat = Convert.ToInt32(SysLogMainCat.Report);
                    SubCat = Convert.ToInt32(SysLogSubCat.Modify);
                    break;
                case SystemLogType.Report_Deleted:
                    MainCat = Convert.ToInt32(SysLogMainCat.Report);
                    SubCat = Convert.ToInt32(SysLogSubCat.Delete);
                    break;

                case SystemLogType.Test_To_Exe:
                case SystemLogType.Task_To_Exe:
                    // Main category 0 means the query filters on ID alone, so these match entries
                    // of any main category.
                    MainCat = 0;
                    SubCat = Convert.ToInt32(SysLogSubCat.Toexe);
                    break;
                case SystemLogType.Test_Properties:
                case SystemLogType.Task_Properties:
                    MainCat = 0;
                    SubCat = Convert.ToInt32(SysLogSubCat.Properties);
                    break;
                case SystemLogType.App_Configuration:
                    MainCat = Convert.ToInt32(SysLogMainCat.AppConfig);
                    // Sub category 0 means the query filters on TYP alone, so every sub category
                    // of that main category matches.
                    SubCat = 0;
                    break;
                case SystemLogType.File:
                    MainCat = Convert.ToInt32(SysLogMainCat.File);
                    SubCat = 0;
                    break;
                case SystemLogType.Folder:
                    MainCat = Convert.ToInt32(SysLogMainCat.Folder);
                    SubCat = 0;
                    break;
                case SystemLogType.Script:
                    MainCat = Convert.ToInt32(SysLogMainCat.Script);
                    SubCat = 0;
                    break;
                case SystemLogType.Other:
                    MainCat = Convert.ToInt32(SysLogMainCat.Other);
                    SubCat = 0;
                    break;
            }
        }

        /// <summary>
        /// Generates type from the main and sub category
        /// </summary>
        /// <param name="MainCat"></param>
        /// <param name="SubCat"></param>
        /// <returns></returns>
        public string GetLogTypefromCat(int MainCat, int SubCat)
        {
            // Maps a stored pair back to a display label, with underscores replaced by spaces. A
            // pair matching no branch gives an empty string.
            string strSysLogType = String.Empty;
            Routines.ProductTypes productType = Routines.GetProductType();

            // For the four Task pairs, TA, TAS and TAES products get the Test_ names and all other
            // products get the Task_ names.
            if (MainCat == Convert.ToInt32(SysLogMainCat.Task) &&
                SubCat == Convert.ToInt32(SysLogSubCat.Create))
            {
                switch (productType)
                {
                    case Routines.ProductTypes.TA:
                    case Routines.ProductTypes.TAS:
                    case Routines.ProductTypes.TAES:
                        strSysLogType = SystemLogType.Test_Creation.ToString();
                        break;
                    default:
                        strSysLogType = SystemLogType.Task_Creation.ToString();
                        break;
                }
            }
            else if (MainCat == Convert.ToInt32(SysLogMainCat.Task) &&
                     SubCat == Convert.ToInt32(SysLogSubCat.Run))
            {
                switch (productType)
                {
                    case Routines.ProductTypes.TA:
                    case Routines.ProductTypes.TAS:
                    case Routines.ProductTypes.TAES:
                        strSysLogType = SystemLogType.Test_Run.ToString();
                        break;
                    default:
                        strSysLogType = SystemLogType.Task_Run.ToString();
                        break;
                }
            }
            else if (MainCat == Convert.ToInt32(SysLogMainCat.Task) &&
                     SubCat == Convert.ToInt32(SysLogSubCat.Modify))
            {
                switch (productType)
                {
                    case Routines.ProductTypes.TA:
                    case Routines.ProductTypes.TAS:
                    case Routines.ProductTypes.TAES:
                        strSysLogType = SystemLogType.Test_Modification.ToString();
                        break;
                    default:
                        strSysLogType = SystemLogType.Task_Modification.ToString();
                        break;
                }
            }
            else if (MainCat == Convert.ToInt32(SysLogMainCat.Task) &&
                     SubCat == Convert.ToInt32(SysLogSubCat.Delete))
            {
                switch (productType)
                {
                    case Routines.ProductTypes.TA:
                    case Routines.ProductTypes.TAS:
                    case Routines.ProductTypes.TAES:
                        strSysLogType = SystemLogType.Test_Deleted.ToString();
                        break;
                    default:
                        strSysLogType = SystemLogType.Task_Deleted.ToString();
                        break;
                }
            }

            else if (MainCat == Convert.ToInt32(SysLogMainCat.Workflow) &&
                     SubCat == Convert.ToInt32(SysLogSubCat.Create))
                strSysLogType = SystemLogType.WorkFlow_Creation.ToString();
            else if (MainCat == Convert.ToInt32(SysLogMainCat.Workflow) &&
                     SubCat == Convert.ToInt32(SysLogSubCat.Run))
                strSysLogType = SystemLogType.Workflow_Run.ToString();
            else if (MainCat == Convert.ToInt32(SysLogMainCat.Workflow) &&
                     SubCat == Convert.ToInt32(SysLogSubCat.Modify))
                strSysLogType = SystemLogType.Workflow_Modification.ToString();
            else if (MainCat == Convert.ToInt32(SysLogMainCat.Workflow) &&
                     SubCat == Convert.ToInt32(SysLogSubCat.Delete))
                strSysLogType = SystemLogType.Workflow_Deleted.ToString();

            else if (MainCat == Convert.ToInt32(SysLogMainCat.Run_Suite) &&
                     SubCat == Convert.ToInt32(SysLogSubCat.Create))
                strSysLogType = SystemLogType.Run_Suite_Creation.ToString();
            else if (MainCat == Convert.ToInt32(SysLogMainCat.Run_Suite) &&
                     SubCat == Convert.ToInt32(SysLogSubCat.Run))
                strSysLogType = SystemLogType.Run_Suite_Run.ToString();
            else if (MainCat == Convert.ToInt32(SysLogMainCat.Run_Suite) &&
                     SubCat == Convert.ToInt32(SysLogSubCat.Modify))
                strSysLogType = SystemLogType.Run_Suite_Modification.ToString();
            else if (MainCat == Convert.ToInt32(SysLogMainCat.Run_Suite) &&
                     SubCat == Convert.ToInt32(SysLogSubCat.Delete))
                strSysLogType = SystemLogType.Run_Suite_Deleted.ToString();

            else if (MainCat == Convert.ToInt32(SysLogMainCat.Report) &&
                     SubCat == Convert.ToInt32(SysLogSubCat.Create))
                strSysLogType = SystemLogType.Report_Creation.ToString();
            else if (MainCat == Convert.ToInt32(SysLogMainCat.Report) &&
                     SubCat == Convert.ToInt32(SysLogSubCat.Run))
                strSysLogType = SystemLogType.Report_Run.ToString();
            else if (MainCat == Convert.ToInt32(SysLogMainCat.Report) &&
                     SubCat == Convert.ToInt32(SysLogSubCat.Modify))
                strSysLogType = SystemLogType.Report_Modification.ToString();
            else if (MainCat == Convert.ToInt32(SysLogMainCat.Report) &&
                     SubCat == Convert.ToInt32(SysLogSubCat.Delete))
                strSysLogType = SystemLogType.Report_Deleted.ToString();

            else if (SubCat == Convert.ToInt32(SysLogSubCat.Toexe))
            {
                // Checked by sub category alone, after every main-specific pair, so Toexe matches
                // whatever main category the entry has.
                switch (productType)
                {
                    case Routines.ProductTypes.TA:
                    case Routines.ProductTypes.TAS:
                    case Routines.ProductTypes.TAES:
                        strSysLogType = SystemLogType.Test_To_Exe.ToString();
                        break;
                    default:
                        strSysLogType = SystemLogType.Task_To_Exe.ToString();
                        break;
                }
            }
            else if (SubCat == Convert.ToInt32(SysLogSubCat.Properties))
            {
                switch (productType)
                {
                    case Routines.ProductTypes.TA:
                    case Routines.ProductTypes.TAS:
                    case Routines.ProductTypes.TAES:
                        strSysLogType = SystemLogType.Test_Properties.ToString();
                        break;
                    default:
                        strSysLogType = SystemLogType.Task_Properties.ToString();
                        break;
                }
            }
            else if (MainCat == Convert.ToInt32(SysLogMainCat.AppConfig) && SubCat == 0)
                strSysLogType = SystemLogType.App_Configuration.ToString();
            else if (MainCat == Convert.ToInt32(SysLogMainCat.File))
                strSysLogType = SystemLogType.File.ToString();
            else if (MainCat == Convert.ToInt32(SysLogMainCat.Folder))
                strSysLogType = SystemLogType.Folder.ToString();

            else if (SubCat == Convert.ToInt32(SysLogSubCat.SchCreate)||
                     SubCat == Convert.ToInt32(SysLogSubCat.SchModify)  ||
                     SubCat == Convert.ToInt32(SysLogSubCat.SchDelete))
                strSysLogType = SystemLogType.Schedule.ToString() ;

            else if (SubCat == Convert.ToInt32(SysLogSubCat.TriCreate) ||
                     SubCat == Convert.ToInt32(SysLogSubCat.TriModify) ||
                     SubCat == Convert.ToInt32(SysLogSubCat.TriDelete) ||
                     SubCat == Convert.ToInt32(SysLogSubCat.TriEnable) ||
                     SubCat == Convert.ToInt32(SysLogSubCat.TriDisable))
                strSysLogType = SystemLogType.Trigger.ToString() ;


            else if (MainCat == Convert.ToInt32(SysLogMainCat.Script))
                strSysLogType = SystemLogType.Script.ToString();

            // Example: a Run_Suite main category with the Run sub category gives "Run_Suite_Run",
            // returned as "Run Suite Run".
            return strSysLogType.Replace("_", " ");
        }

        /// <summary>
        /// Generates select expression for log type
        /// </summary>
        private string GetSelectExpression()
        {
            // Builds a DataTable.Select filter, a category clause joined by AND to a date clause.
            // Values are quoted because DataSet reads the inferred XML columns as text.
            int MainCat;
            int SubCat;
            string strPath = string.Empty;

            // If an exception occurs, the partial expression built so far is returned.
            try
            {
                // Schedule and Trigger are filtered by matching the ID column against each of
                // their sub category values, instead of through GetLogCatFromType. The
                // alternatives are bracketed so that the date range below applies to all of them.
                if (sysLogType == (int)SystemLogType.Schedule)
                {
                    strPath = "(ID='" + Convert.ToInt32(SysLogSubCat.SchCreate).ToString() +
                              "' OR ID='" + Convert.ToInt32(SysLogSubCat.SchModify).ToString() +
                              "' OR ID='" + Convert.ToInt32(SysLogSubCat.SchDelete).ToString() + "')";
                }
                else if (sysLogType == (int)SystemLogType.Trigger)
                {
                    strPath = "(ID='" + Convert.ToInt32(SysLogSubCat.TriCreate).ToString() +
                              "' OR ID='" + Convert.ToInt32(SysLogSubCat.TriModify).ToString() +
                              "' OR ID='" + Convert.ToInt32(SysLogSubCat.TriDelete).ToString() +
                              "' OR ID='" + Convert.ToInt32(SysLogSubCat.TriEnable).ToString() +
                              "' OR ID='" + Convert.ToInt32(SysLogSubCat.TriDisable).ToString() + "')";
                }
                else
                {
                    // Example: Task_Run gives "TYP='m' AND ID='s'", where m and s are the Task and
                    // Run enum values. A type that yields 0 and 0 leaves strPath empty, so only
                    // the date clause applies.
                    GetLogCatFromType(sysLogType, out MainCat, out SubCat);

                    if (MainCat != 0) strPath = "TYP='" + MainCat.ToString() + "'";
                    if (SubCat != 0)
                    {
                        if (strPath != string.Empty) strPath += " AND ID='" + SubCat.ToString() + "'";
                        else strPath += "ID='" + SubCat.ToString() + "'";
                    }
                }

                // The date clause is always appended, so a non-empty category clause needs this
                // joiner.
                if (strPath != string.Empty) strPath += " AND ";

                #region StartDateEndDate

                // The start and end bounds are built from resource format strings, filled with
                // formatted parts of logStartDate and logEndDate and their years, and joined with
                // a resource connector.
                strPath += string.Format(CultureInfo.InvariantCulture,
                                         StringResources.DecodePayloadText(21808),
                                         logStartDate.ToString(StringResources.DecodePayloadText(21852)),
                                         logStartDate.ToString(StringResources.DecodePayloadText(21860)),
                                         logStartDate.Year);
                strPath += StringResources.DecodePayloadText(21868) +
                           string.Format(CultureInfo.InvariantCulture,
                                         StringResources.DecodePayloadText(21882),
                                         logEndDate.ToString(StringResources.DecodePayloadText(21926)),
                                         logEndDate.ToString(StringResources.DecodePayloadText(21934)),
                                         logEndDate.Year);

                #endregion
            }
            catch (Exception) { }
            return strPath;
        }

        /// <summary>
        /// Generates system log data rows
        /// </summary>
        /// <returns></returns>
        private DataRow[] GetLogRows()
        {
            // Any failure returns null: the file missing or locked, no entries, a DT value not in
            // month/day/year form, or an invalid expression.
            try
            {
                DataSet dsSystemLog = new DataSet();
                string strSelctExpr = string.Empty;
                strSelctExpr = GetSelectExpression();

                // FileMode.Open throws when the file is missing. GenerateLog checks that it exists
                // before calling.
                FileStream fsrsytemLog = new FileStream(SystemLogPath, FileMode.Open);
                try
                {
                    // With no schema in the file, ReadXml infers one. The <Table> elements become
                    // table "Table", with one text column per element name.
                    dsSystemLog.ReadXml(fsrsytemLog);
                    fsrsytemLog.Flush();
                }
                finally
                {
                    fsrsytemLog.Close();
                }

                // Null when the file holds only an empty root. The column add below then throws,
                // and the catch returns null.
                DataTable dtSelectTable = dsSystemLog.Tables["Table"];

                // A DateTime copy of DT that the filter can use. It is parsed in the same
                // month/day/year order that GetCommonNodes checks on write, so "03/15/2024"
                // becomes 2024-03-15.
                dtSelectTable.Columns.Add("SortingDate", System.Type.GetType("System.DateTime"));

                for (int i = 0; i < dtSelectTable.Rows.Count; i++)
                {
                    DataRow drColumn = dtSelectTable.Rows[i];
                    string[] strLogDate = drColumn["DT"].ToString().Split('/');
                    dtSelectTable.Rows[i]["SortingDate"] = new DateTime(Convert.ToInt32(strLogDate[2]),
                                                                        Convert.ToInt32(strLogDate[0]),
                                                                        Convert.ToInt32(strLogDate[1]));

                }

                // Commits the filled SortingDate values, so every row is in the Unchanged state
                // before selection.
                dtSelectTable.AcceptChanges();
                // Rows come back in table order, which is the order they were appended to the
                // file.
                DataRow[] selectedRows = dtSelectTable.Select(strSelctExpr);

                Routines.ProductTypes productType = Routines.GetProductType();
                if (productType == Routines.ProductTypes.TA ||
                    productType == Routines.ProductTypes.TAS ||
                    productType == Routines.ProductTypes.TAES)
                {
                    // The Test_Run_From_Runsuite and Test_Run_Only types were selected as Task Run
                    // entries and are narrowed by a further resource expression. CopyToDataTable
                    // throws on an empty selection, so no matching run entries gives null rather
                    // than an empty array. The returned rows belong to the copy, which DeleteRows
                    // allows because CheckRows compares values.
                    if (sysLogType == (int)SystemLogType.Test_Run_From_Runsuite)
                    {
                        DataTable dtTemp = selectedRows.CopyToDataTable();
                        string strExpr = StringResources.DecodePayloadText(21980);
                        selectedRows = dtTemp.Select(strExpr);
                    }
                    if (sysLogType == (int)SystemLogType.Test_Run_Only)
                    {
                        DataTable dtTemp = selectedRows.CopyToDataTable();
                        string strExpr = StringResources.DecodePayloadText(22014);
                        selectedRows = dtTemp.Select(strExpr);
                    }
                }
                return selectedRows;
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Generates system log
        /// </summary>
        /// <param name="LogType"></param>
        /// <param name="StartDate"></param>
        /// <param name="EndDate"></param>
        /// <returns></returns>
        public DataRow[] GenerateLog(int LogType, DateTime StartDate, DateTime EndDate)
        {
            // Returns null both when the file does not exist and when reading or filtering fails,
            // so null never means an empty but readable log.
            try
            {
                DataRow[] selectedRows;
                if (File.Exists(SystemLogPath))
                {
                    // These fields must be set before GetLogRows, which reads them through
                    // GetSelectExpression.
                    LogStartDate = StartDate;
                    LogEndDate = EndDate;
                    SysLogType = LogType;
                    selectedRows = GetLogRows();
                }
                else
                {
                    selectedRows = null;
                }
                return selectedRows;
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Removes rows from log
        /// </summary>
        /// <param name="deleteRow"></param>
        /// <returns></returns>
        public bool DeleteRows(DataRow[] deleteRow)
        {
            // Takes rows as returned by GenerateLog and removes the matching entries from the
            // file. A null array throws and returns false before the file is opened.
            try
            {
                DataSet dsSystemLog = new DataSet();
                byte[] arrayDataSyslog = System.Text.Encoding.UTF8.GetBytes("<?xml version=\"1.0\" standalone=\"yes\"?>");
                int deletedrow = 0;
                int rows2Del = deleteRow.Length;

                // The whole file is read into memory and later rewritten in full, so the cost of a
                // delete grows with the size of the log.
                FileStream fsrsytemLog = new FileStream(SystemLogPath, FileMode.Open);
                try
                {
                    // Read with an inferred schema. The entries are read into the table named
                    // "Table", as in GetLogRows.
                    dsSystemLog.ReadXml(fsrsytemLog, XmlReadMode.InferSchema);
                    fsrsytemLog.Flush();
                }
                finally
                {
                    fsrsytemLog.Close();
                }

                // Each selected row removes at most the first matching file entry, and the break
                // starts the next scan from the top. A deleted row is never matched again, because
                // CheckRows returns false when reading it throws, so two identical selected rows
                // remove two identical entries.
                for (int dataRow = 0; dataRow < deleteRow.Length; dataRow++)
                {
                    for (int Row = 0; Row < dsSystemLog.Tables["Table"].Rows.Count; Row++)
                    {
                        if (CheckRows(dsSystemLog.Tables["Table"].Rows[Row], deleteRow[dataRow]))
                        {
                            dsSystemLog.Tables["Table"].Rows[Row].Delete();
                            break;
                        }
                    }
                }

                // Drops the deleted rows from the table, so the count checked below and the XML
                // written contain only what remains.
                dsSystemLog.Tables["Table"].AcceptChanges();
                dsSystemLog.GetChanges();

                // The file is replaced only once the rows are matched. If anything fails before
                // this point, the catch returns false and the file is left as it was.
                File.Delete(SystemLogPath);

                // The header bytes prepared at the start are written first, since DataSet.WriteXml
                // adds no declaration of its own here.
                fsrsytemLog = File.Create(SystemLogPath);
                try
                {
                    fsrsytemLog.Write(arrayDataSyslog, 0, arrayDataSyslog.Length);

                    // Written without a schema after the declaration written above, so the file
                    // keeps the same plain layout that WriteToSystemLog appends to. With no entry
                    // left, DataSet writes the root as "<NewDataSet />", which the append cannot
                    // step back into, so the root is then written with its closing tag.
                    if (dsSystemLog.Tables["Table"].Rows.Count > 0)
                        dsSystemLog.WriteXml(fsrsytemLog, XmlWriteMode.IgnoreSchema);
                    else
                    {
                        arrayDataSyslog = System.Text.Encoding.UTF8.GetBytes("<NewDataSet></NewDataSet>");
                        fsrsytemLog.Write(arrayDataSyslog, 0, arrayDataSyslog.Length);
                    }
                    fsrsytemLog.Flush();
                }
                finally
                {
                    fsrsytemLog.Close();
                }
                // The rewrite finished, and the file again ends with "</NewDataSet>", as
                // WriteToSystemLog needs to append.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks the rows present in log
        /// </summary>
        /// <param name="dr1"></param>
        /// <param name="dr2"></param>
        /// <returns></returns>
        private bool CheckRows(DataRow dr1, DataRow dr2)
        {
            // Compares a file row with a selected row as text. DBNull reads as an empty string, so
            // two rows that both lack a value still match on it.
            bool Result = false;

            try
            {
                // STA and ID are compared only when the file's table has those columns. A file in
                // which no entry carries a status or sub category has no such column at all.
                if (dr1.Table.Columns.Contains(LogEntires.STA.ToString()))
                    if (!dr1[LogEntires.STA.ToString()].ToString().Equals(dr2[LogEntires.STA.ToString()].ToString()))
                        return false;
                if (dr1.Table.Columns.Contains(LogEntires.ID.ToString()))
                    if (!dr1[LogEntires.ID.ToString()].ToString().Equals(dr2[LogEntires.ID.ToString()].ToString()))
                        return false;

                // DESC and SNM are not compared, so two entries that differ only in description or
                // suite name count as the same. Reading a row already deleted throws and lands in
                // the catch, which returns false.
                if (dr1[LogEntires.TYP.ToString()].ToString().Equals(dr2[LogEntires.TYP.ToString()].ToString())
                    && dr1[LogEntires.DT.ToString()].ToString().Equals(dr2[LogEntires.DT.ToString()].ToString())
                    && dr1[LogEntires.TIM.ToString()].ToString().Equals(dr2[LogEntires.TIM.ToString()].ToString())
                    && dr1[LogEntires.NAM.ToString()].ToString().Equals(dr2[LogEntires.NAM.ToString()].ToString())
                    && dr1[LogEntires.RPATH.ToString()].ToString().Equals(dr2[LogEntires.RPATH.ToString()].ToString()))
                    return true;
                else
                    return false;
            }
            catch (Exception) { return false; }
        }
    }
}
