/*
 * Keeps a per-task record of saved time (ROI) in ROILog.xml and appends dated ROISERVER entries to
 * ROIReportLog.xml, both in the application folder, then reads the report back as running totals
 * by date. WriteToRoiLogFile is the entry point. It makes sure the log exists and parses, then
 * either updates the task's ROIReport element or adds a new one. Both routes pass through
 * AddChildLog, which applies the task status (play count, delete, rename), adds the computed
 * seconds to secsave and appends a report entry for any positive amount. Every date attribute
 * comes from timeLog (MM/dd/yyyy), which ReadFromXmlFile parses back by position.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Automation.Common.Configuration;
using System.Xml.Linq;
using Licensing;

namespace Automation.Common.ROI
{
    /// <summary>
    /// Contains value of the task for updating ROI log.
    /// </summary>
    public struct TaskROIProperty
    {
        /// <summary>
        /// To store task name.
        /// </summary>
        public String taskName;

        /// <summary>
        /// To store task rename name.
        /// </summary>
        public String renameTaskName;

        /// <summary>
        /// To store status of the task.
        /// </summary>
        public TaskStatusEnum taskStatus;

        /// <summary>
        /// To store the number of times task to be excuted
        /// </summary>
        public double taskRoi;

        /// <summary>
        /// Runs once before the struct is first used; LicenseManager.Validate throws when no valid
        /// license is granted, which leaves the type unusable.
        /// </summary>
        static TaskROIProperty()
        {
            LicenseManager.Validate(typeof(TaskROIProperty));
        }
    }

    /// <summary>
    /// This class contains ROI Log Process
    /// </summary>
	[LicenseProvider(typeof(LicenseKeyProvider))]
	public class ROILogClass
    {

        #region "Constants"

        /// <summary>
        /// The constant "ROILog"- File Name for Logging ROI
        /// </summary>
        private const String XMLROIFileName = "ROILog.xml";

        /// <summary>
        /// The constant "ROIReportLog"- File Name for Logging ROI Report
        /// </summary>
        private const String XMLROIReportFileName = "ROIReportLog.xml";

        /// <summary>
        /// Initial content of the ROI report file
        /// </summary>
        private const String ReportFileHeader = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><TagExpert></TagExpert>";

        /// <summary>
        /// Closing text of the ROI report file
        /// </summary>
        private const String ReportFileFooter = "</TagExpert>";

        /// <summary>
        /// Text written before each ROI report entry
        /// </summary>
        private const String ReportEntryPrefix = "\r\n";

        #endregion

        #region "Variables"

        /// <summary>
        /// Full File path to State the ROI Log
        /// </summary>
        private string filePath;

        /// <summary>
        /// Report file path; it gets one ROISERVER entry for each positive ROI amount written by
        /// AddChildLog.
        /// </summary>
        private string xmlFilePath;
        /// <summary>
        /// Fixed at construction, so every entry written through one instance carries the same date
        /// even across midnight.
        /// </summary>
        private string timeLog;

        /// <summary>
        /// For Storing Task Details
        /// </summary>
        private TaskROIProperty objTaskLog;

        bool isDeletedTask;


        #endregion

        #region "Constructor"

        /// <summary>
        /// License check against the LicenseKeyProvider named in the attribute, done once per type;
        /// if it throws, no instance can be created.
        /// </summary>
        static ROILogClass()
        {
            LicenseManager.Validate(typeof(ROILogClass));
        }

        /// <summary>
        /// This constructor defines initializes objects
        /// </summary>
        public ROILogClass()
        {
            // Both files live in the folder from Routines.GetApplicationPath(), and
            // CheckFileCorrupt puts its backup copies there too.
            this.filePath = Path.Combine(Routines.GetApplicationPath(), XMLROIFileName);

            this.xmlFilePath = Path.Combine(Routines.GetApplicationPath(), XMLROIReportFileName);

            this.isDeletedTask = false;

            // The "/" is quoted in the format, so it stays a slash whatever the culture's date
            // separator, as ReadFromXmlFile splits on "/".
            this.timeLog = String.Format("{0:MM'/'dd'/'yyyy}", DateTime.Today);
        }

        /// <summary>
        /// Initialization with structure task log
        /// </summary>
        /// <param name="roiTaskLog">Task Details</param>
        public ROILogClass(TaskROIProperty roiTaskLog)
        {
            // Only this overload sets objTaskLog, which WriteToRoiLogFile and the methods it calls
            // read; the parameterless constructor leaves it at its default.
            this.filePath = Path.Combine(Routines.GetApplicationPath(), XMLROIFileName);

            this.xmlFilePath = Path.Combine(Routines.GetApplicationPath(), XMLROIReportFileName);

            this.isDeletedTask = false;

            this.timeLog = String.Format("{0:MM'/'dd'/'yyyy}", DateTime.Today);

            // The struct is copied, so when AddChildLog doubles taskRoi it changes this copy and
            // not the caller's value.
            this.objTaskLog = roiTaskLog;

        }
        #endregion

        #region "Public Methods"

        /// <summary>
        /// This method creates a log entry to roilog.xml after task has completed
        /// </summary>
        public void WriteToRoiLogFile()
        {
            // Any exception from the steps below is swallowed, so the caller gets no signal and
            // the files stay as they were at the point of failure.
            try
            {
                // The log is written only when PlayerType is NONE; any other player type returns
                // without touching either file.
                if( Routines.PlayerType != Routines.PlayerTypes.NONE)
                    return;

                // Both branches of CheckLogFile return true; the call matters because it creates
                // or replaces the log so that the Load calls below find a parseable file.
                if (!CheckLogFile()) return;

                // FindTask and UpdateTask/AddTask each load the file separately; the lookup only
                // decides between changing the existing element and appending a new one.
                if (FindTask())
                {
                    UpdateTask();
                }
                else
                {
                    AddTask();
                }

            }
            catch (Exception)
            {
                //Error Dialog does not need
            }
        }

        /// <summary>
        /// This method checks whether the task is already logged.
        /// </summary>
        /// <returns></returns>
        private bool FindTask()
        {
            XmlDocument doc = new XmlDocument();
            // Load sits outside the try, so a load failure propagates to WriteToRoiLogFile's catch
            // and ends the whole write.
            doc.Load(filePath);
            try
            {
                // The task name is quoted with ToXPathLiteral, so quotes inside it cannot break
                // the expression.
                var xPath = "/TagExpert/ROIReport[@taskName=" + UserConfiguration.ToXPathLiteral(objTaskLog.taskName) + "]";
                XmlNodeList nodeList = doc.SelectNodes(xPath);
                if (nodeList.Count > 0)
                {
                    foreach (XmlNode node in nodeList)
                    {
                        // Attributes[0] is taskName for elements built by AddTask, because it is
                        // appended first; the XPath literal already filters on the same name.
                        if (node.Attributes[0].Value == objTaskLog.taskName) return true;
                    }
                }
            }
            catch (Exception)
            {

            }
            // Also reached when the query throws, which sends the caller to AddTask.
            return false;

        }

        /// <summary>
        /// This method creates a ROI log entry to roilog.xml
        /// </summary>
        private void AddTask()
        {
            XmlDocument xmldoc = new XmlDocument();
            try
            {
                isDeletedTask = true;
                xmldoc.Load(filePath);
                // The root element, which also holds the descriptive ROI element written by
                // CreateXMLLogFile.
                XmlNode argNode = xmldoc.SelectSingleNode("TagExpert");

                XmlNode element = xmldoc.CreateElement("ROIReport");
                XmlAttribute atttaskname = xmldoc.CreateAttribute("taskName");
                atttaskname.Value = objTaskLog.taskName;
                XmlAttribute attdate = xmldoc.CreateAttribute("date");
                attdate.Value = timeLog;
                XmlAttribute attsecsave = xmldoc.CreateAttribute("secsave");
                // A new element starts at zero seconds and zero plays, so AddChildLog counts its
                // first Play as play 1 and adds the first-time amount.
                attsecsave.Value = "0";
                XmlAttribute attcountsplay = xmldoc.CreateAttribute("countsplay");
                attcountsplay.Value = "0";
                element.Attributes.Append(atttaskname);
                element.Attributes.Append(attdate);
                element.Attributes.Append(attsecsave);
                element.Attributes.Append(attcountsplay);

                // AddChildLog applies the status to the still-detached element before it is
                // appended and saved.
                argNode.AppendChild(AddChildLog(element));

                xmldoc.Save(filePath);
            }
            catch (Exception)
            {
                //Error Dialog does not need.
            }
        }

        /// <summary>
        /// This method updates a ROI log entry to roilog.xm
        /// </summary>
        private void UpdateTask()
        {
            XmlDocument xmldoc = new XmlDocument();
            // Loaded outside the try; a failure here skips the save and reaches
            // WriteToRoiLogFile's catch.
            xmldoc.Load(filePath);
            try
            {
                var xPath = "/TagExpert/ROIReport[@taskName=" + UserConfiguration.ToXPathLiteral(objTaskLog.taskName) + "]";
                XmlNodeList nodeList = xmldoc.SelectNodes(xPath);
                if (nodeList != null || nodeList.Count > 0)
                {
                    foreach (XmlNode node in nodeList)
                    {
                        // Each element whose first attribute equals the name gets AddChildLog; for
                        // Delete this removes it from the document that is saved below.
                        if (node.Attributes[0].Value == objTaskLog.taskName)
                        {
                            AddChildLog(node);
                        }

                    }
                }
            }
            catch (Exception)
            {

            }

            // Saves the document even when the query step threw, so changes made before the
            // exception are kept.
            xmldoc.Save(filePath);
        }

        /// <summary>
        /// This method updates the given task node according to the task status
        /// </summary>
        /// <param name="child">XML node of the task</param>
        /// <returns>Xml Node</returns>
        private XmlNode AddChildLog(XmlNode child)
        {
            // Seconds to add for this run; Delete and Rename leave it at 0 and the second switch
            // skips them.
            double roiTime = 0;
            switch (objTaskLog.taskStatus)
            {
                case TaskStatusEnum.Hotkey:
                case TaskStatusEnum.Password:
                case TaskStatusEnum.Trigger:
                case TaskStatusEnum.Schedule:
                case TaskStatusEnum.Autologin:
                case TaskStatusEnum.CreateExe:
                case TaskStatusEnum.DeployTask:
                case TaskStatusEnum.Workflow:
                case TaskStatusEnum.ObjectRecorder:

                    // For statuses other than Play, taskRoi is used as given.
                    roiTime += objTaskLog.taskRoi;
                    break;
                case TaskStatusEnum.Play:
                    bool toCheckUploadFirstTime = false;
                    // For a new element the stored play count is "0", so this call becomes play 1.
                    int playCount = System.Convert.ToInt32(child.Attributes["countsplay"].Value);
                    playCount++;
                    roiTime = objTaskLog.taskRoi;
                    if (playCount == 1) toCheckUploadFirstTime = true;
                    // On every sixth play taskRoi is doubled and stored back into objTaskLog,
                    // which GetSecondWithMultyplier reads; for example countsplay "5" with taskRoi
                    // 10 gives playCount 6 and taskRoi 20.
                    if ((playCount % 6) == 0)
                    {
                        roiTime = (roiTime * 2);
                        objTaskLog.taskRoi = roiTime;
                    }

                    child.Attributes["countsplay"].Value = playCount.ToString();
                    // Replaces the value set above with the scaled amount, which includes the tier
                    // and the first-play additions.
                    roiTime = GetSecondWithMultyplier(toCheckUploadFirstTime);
                    break;
                case TaskStatusEnum.Delete:
                    // Detaching the element means the next save drops the task from the log.
                    child.ParentNode.RemoveChild(child);
                    break;
                case TaskStatusEnum.Rename:
                    // Later lookups must use the new name, since FindTask and UpdateTask match on
                    // taskName.
                    child.Attributes["taskName"].Value = objTaskLog.renameTaskName;
                    break;
            }

            // Covers the same statuses as the first switch plus Play: it refreshes the date and
            // adds to the running secsave total.
            switch (objTaskLog.taskStatus)
            {
                case TaskStatusEnum.Hotkey:
                case TaskStatusEnum.Password:
                case TaskStatusEnum.Trigger:
                case TaskStatusEnum.Schedule:
                case TaskStatusEnum.Autologin:
                case TaskStatusEnum.Play:
                case TaskStatusEnum.CreateExe:
                case TaskStatusEnum.DeployTask:
                case TaskStatusEnum.Workflow:
                case TaskStatusEnum.ObjectRecorder:
                    try
                    {
                        child.Attributes["date"].Value = timeLog;
                        // The report entry is written before secsave is converted, so it stays in
                        // the report even if the conversion below throws.
                        if (roiTime > 0) WriteROIReportLog(roiTime);
                        double totalroiTime = System.Convert.ToDouble(child.Attributes["secsave"].Value) + roiTime;
                        child.Attributes["secsave"].Value = totalroiTime.ToString();
                    }
                    catch (OverflowException)
                    {
                        // If converting the stored total throws OverflowException, secsave is
                        // pinned to double.MaxValue.
                        child.Attributes["secsave"].Value = double.MaxValue.ToString();
                    }
                    break;
            }

            return child;
        }

        /// <summary>
        /// This method calculates roi time with TAE constant and given input
        /// </summary>
        /// <param name="toCheckUploadFirstTime">True if first play count</param>
        /// <returns>Total ROI time</returns>
        private double GetSecondWithMultyplier(bool toCheckUploadFirstTime)
        {
            string agentCount = ProductConfiguration.GetValue(ProductComponents.Main,
                ConfigConstants.ConfigurationSectionName,
                ConfigConstants.AgentCount, ConfigConstants.DefaultAgentCount);
            double agentcount = Convert.ToDouble(agentCount);
            double roiTime = 0;
            switch (objTaskLog.taskStatus)
            {
                // For statuses other than Play the amount is returned early: DeployTask is scaled
                // by ROIConstant.ROIRunTask, and the others return taskRoi unchanged, with no
                // tier, first-play or agent scaling.
                case TaskStatusEnum.DeployTask:
                    roiTime += objTaskLog.taskRoi * ROIConstant.ROIRunTask;
                    return roiTime;
                case TaskStatusEnum.Hotkey:
                case TaskStatusEnum.Password:
                case TaskStatusEnum.Trigger:
                case TaskStatusEnum.Schedule:
                case TaskStatusEnum.Autologin:
                case TaskStatusEnum.CreateExe:
                case TaskStatusEnum.Workflow:
                case TaskStatusEnum.ObjectRecorder:
                    roiTime += objTaskLog.taskRoi;
                    return roiTime;
                case TaskStatusEnum.Play:
                    roiTime += objTaskLog.taskRoi;
                    // Play adds a tiered amount from GetCPUTime, chosen by the rounded taskRoi.
                    roiTime += GetCPUTime(roiTime);
                    break;
                default:
                    return roiTime;
            }

            if (toCheckUploadFirstTime) roiTime += ROIConstant.ROIKnowledgeCap;

            // Example: taskRoi 15 gives tier 30, so 45; not a first play and 2 agents gives
            // Math.Round(45 / 60 * 2, 2) = 1.5.
            roiTime = Math.Round(((roiTime / 60) * agentcount), 2);
            return roiTime;
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest whole number, with halves going to the even one
        /// (10.5 becomes 10, 10.6 becomes 11 and falls in the 30 tier). Values below 1 fall through
        /// every branch and return 0; tiers from 81 upward also add ROIConstant.ROIFTP.
        /// </summary>
        private double GetCPUTime(double flotaskRoi)
        {
            int roitime = 0;
            int toCheckCPUTime = System.Convert.ToInt32(flotaskRoi);

            if ((toCheckCPUTime >= 1) && (toCheckCPUTime <= 10))
            {
                roitime = 15;
            }
            else if ((toCheckCPUTime >= 11) && (toCheckCPUTime <= 20))
            {
                roitime = 30;
            }
            else if ((toCheckCPUTime >= 21) && (toCheckCPUTime <= 40))
            {
                roitime = 60;
            }
            else if ((toCheckCPUTime >= 41) && (toCheckCPUTime <= 60))
            {
                roitime = 80;
            }
            else if ((toCheckCPUTime >= 61) && (toCheckCPUTime <= 80))
            {
                roitime = 120;
            }
            else if ((toCheckCPUTime >= 81) && (toCheckCPUTime <= 100))
                roitime = 150 + ROIConstant.ROIFTP;
            else if ((toCheckCPUTime >= 101) && (toCheckCPUTime <= 200))
                roitime = 180 + ROIConstant.ROIFTP;
            else if ((toCheckCPUTime >= 201) && (toCheckCPUTime <= 300))
                roitime = 240 + ROIConstant.ROIFTP;
            else if (toCheckCPUTime >= 301)
                roitime = 300 + ROIConstant.ROIFTP;

            return roitime;
        }

        /// <summary>
        /// This method checks log file location is available
        /// </summary>
        /// <returns>True if log file is available</returns>
        private bool CheckLogFile()
        {
            // CheckFileCorrupt runs only when the log already exists, so the report file is
            // checked only on that path; a missing log is simply created.
            if (File.Exists(this.filePath))
            {
                CheckFileCorrupt();
                return true;
            }
            else
            {
                CreateXMLLogFile();
                return true;
            }
        }

        /// <summary>
        /// This method creates the report file in the given path
        /// </summary>
        /// <returns>True if log file has created</returns>
        private bool CreateReportFile()
        {
            // File.Create empties any existing report. The header ends with the footer text, so
            // the first append can seek back over the closing tag.
            FileStream reportfsWriter = File.Create(this.xmlFilePath);
            Byte[] reportwriter = new UTF8Encoding(true).GetBytes(ReportFileHeader);
            reportfsWriter.Write(reportwriter, 0, reportwriter.Length);
            reportfsWriter.Close();
            return true;
        }

        /// <summary>
        /// This method appends the ROI time to the report file
        /// </summary>
        /// <param name="sectosave">ROI time in Second</param>
        private void WriteROIReportLog(double sectosave)
        {
            try
            {
                if (!File.Exists(this.xmlFilePath)) CreateReportFile();

                // OpenWrite keeps the existing bytes. The write position moves back by the
                // footer's byte length, so the closing tag is overwritten by the entry and then
                // written again after it. This relies on the file ending exactly in
                // "</TagExpert>".
                FileStream fswriter = File.OpenWrite(this.xmlFilePath);
                Byte[] writer = new UTF8Encoding(true).GetBytes(ReportFileFooter);
                fswriter.Seek(-writer.Length, SeekOrigin.End);
                Byte[] value = GetRoiLog(sectosave);
                fswriter.Write(value, 0, value.Length);
                fswriter.Write(writer, 0, writer.Length);
                fswriter.Flush();
                fswriter.Close();
            }

            catch (Exception)
            {
                //Error Dialog does not need.

            }
        }

        private byte[] GetRoiLog(double sectosave)
        {
            string logroi = string.Format("{0}<ROISERVER date=\"{1}\" roi=\"{2}\" />", ReportEntryPrefix, this.timeLog, sectosave);
            return (new UTF8Encoding(true)).GetBytes(logroi);
        }

        /// <summary>
        /// This method gets data table from xml file
        /// </summary>
        /// <returns>DataTable contains Fetch,Sumsec datain column</returns>
        public DataTable GetROIReportData()
        {
            // Null when the report is missing, empty or unreadable, which skips the grouping and
            // yields null below.
            DataTable dtroigraph = ReadFromXmlFile();
            DataTable dt = new DataTable("ROISERVER");
            try
            {
                if (dtroigraph != null)
                {

                    // Groups the rows by date, sums each day's seconds and orders the days
                    // ascending.
                    var groups = dtroigraph.AsEnumerable().GroupBy(r => r["Fetch"])
                        .OrderBy(grp => grp.Key)
                        .Select(grp => new { Fetchdt = grp.Key, FetchSum = grp.Sum(r => r.Field<double>("Sumsec")) });

                    dt.Columns.Add("Fetch", typeof(DateTime));
                    dt.Columns.Add("Sumsec", typeof(double));

                    // Each row holds the cumulative total up to its date. Example: 01/02 1.5 and
                    // 2, then 01/03 1, gives rows (01/02, 3.5) and (01/03, 4.5).
                    double roiPreviousTime = 0;
                    foreach (var rt in groups)
                    {
                        double roiNewTimepreCheck = roiPreviousTime;
                        try
                        {
                            roiPreviousTime += rt.FetchSum;
                            dt.Rows.Add(new object[] { System.Convert.ToDateTime(rt.Fetchdt), roiPreviousTime }); ;
                        }
                        catch (OverflowException)
                        {
                            // If adding a row throws OverflowException, the total goes back to its
                            // value before this date and no row is added for it.
                            if (roiNewTimepreCheck <= double.MaxValue)
                                roiPreviousTime = roiNewTimepreCheck;
                            else
                                roiPreviousTime = 999;
                        }

                    }
                }
            }
            catch (Exception)
            {

            }
            // Callers get null rather than an empty table.
            if (dt.Rows.Count > 0)
                return dt;
            else
                return null;

        }

        private DataTable ReadFromXmlFile()
        {

            XmlDocument doc = new XmlDocument();
            DataTable dt = new DataTable("ROISERVER");
            try
            {
                if (File.Exists(this.xmlFilePath))
                {
                    doc.Load(this.xmlFilePath);
                    var xPath = "TagExpert/ROISERVER";
                    XmlNodeList nodeList = doc.SelectNodes(xPath);
                    dt.Columns.Add("Fetch", typeof(DateTime));
                    dt.Columns.Add("Sumsec", typeof(double));
                    if (nodeList.Count > 0)
                    {
                        foreach (XmlNode node in nodeList)
                        {
                            // The date is split as month/day/year, the form written by timeLog. A
                            // malformed entry throws to the catch, and rows added before it are
                            // still returned.
                            string[] formatdate = node.Attributes[0].Value.Split('/');

                            dt.Rows.Add(new object[] { new DateTime(System.Convert.ToInt32(formatdate[2]), System.Convert.ToInt32(formatdate[0]), System.Convert.ToInt32(formatdate[1])), System.Convert.ToDouble(node.Attributes[1].Value) });
                        }
                    }

                }
            }
            catch (Exception)
            {

            }
            if (dt.Rows.Count > 0)
                return dt;
            else
                return null;

        }

        /// <summary>
        /// Stores the text under the ROIFileRead key in the Main section of the product
        /// configuration.
        /// </summary>
        public void SetROIValueToSettings(String finalRoi)
        {
            ProductConfiguration.SetValue(ProductComponents.Main,
            ConfigConstants.ConfigurationSectionName,
            ConfigConstants.ROIFileRead, finalRoi);
        }

        public String GetROIValueFromSettings()
        {
            String roiValue = ProductConfiguration.GetValue(ProductComponents.Main,
                    ConfigConstants.ConfigurationSectionName,
                        ConfigConstants.ROIFileRead, ConfigConstants.ROIFileNotRead);

            // The ROIFileNotRead sentinel, also the default when the key is missing, is returned
            // as an empty string.
            if (roiValue == ConfigConstants.ROIFileNotRead)
                return "";
            else
                return roiValue;
        }

        /// <summary>
        /// Deletes both files and writes the sentinel back, so GetROIValueFromSettings returns ""
        /// and the next WriteToRoiLogFile creates a fresh log.
        /// </summary>
        public void ResetROI()
        {
            FileInfo xmlFile;
            if (File.Exists(this.filePath))
            {
                xmlFile = new FileInfo(this.filePath);
                xmlFile.Delete();
            }

            if (File.Exists(this.xmlFilePath))
            {
                xmlFile = new FileInfo(this.xmlFilePath);
                xmlFile.Delete();
            }
            SetROIValueToSettings(ConfigConstants.ROIFileNotRead);
        }
        /// <summary>
        /// This method creates xml log file in the given path
        /// </summary>
        private void CreateXMLLogFile()
        {
            XmlDocument xmldoc = new XmlDocument();

            XmlDeclaration xmldec = xmldoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xmldoc.AppendChild(xmldec);
            XmlElement argElement = xmldoc.CreateElement("TagExpert");
            XmlElement roilogElement = xmldoc.CreateElement("ROI");
            // Task ROIReport elements are appended after this descriptive element under the same
            // root.
            roilogElement.InnerText = "Robotic Operations Intelligence (ROI) is a methodology followed in an IT environment where sophisticated machines execute routine tasks, replacing manual efforts";
            argElement.AppendChild(roilogElement);
            xmldoc.AppendChild(argElement);
            xmldoc.Save(this.filePath);
        }

        private void CheckFileCorrupt()
        {
            // Backup names use the sortable "s" timestamp with colons removed, since Windows file
            // names cannot contain colons.
            string filename = Path.GetFileNameWithoutExtension(filePath) + "_Corrupt_" + string.Format("{0:s}", DateTime.Now).Replace(":", string.Empty) + ".xml";
            string reportfilename = Path.GetFileNameWithoutExtension(this.xmlFilePath) + "_Corrupt_" + string.Format("{0:s}", DateTime.Now).Replace(":", string.Empty) + ".xml";
            string corruptRFileName = Path.Combine(Routines.GetApplicationPath(), filename);
            string corruptROIFilename = Path.Combine(Routines.GetApplicationPath(), reportfilename);
            XDocument doc = new XDocument();

            try
            {

                doc = XDocument.Load(this.filePath);

            }
            catch
            {
                // An unparseable log is moved aside and replaced with an empty one, so its task
                // totals are not carried over to the new log.
                File.Move(this.filePath, corruptRFileName);
                CreateXMLLogFile();


            }
            try
            {
                // A missing report file also throws here. Only a file that is there is kept
                // under the _Corrupt_ name; either way a fresh report file is created.
                doc = XDocument.Load(this.xmlFilePath);
            }
            catch
            {
                if (File.Exists(this.xmlFilePath))
                    File.Move(this.xmlFilePath, corruptROIFilename);
                CreateReportFile();


            }
        }
        #endregion
    }
}
