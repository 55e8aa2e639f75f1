/*
 * Tests LogXml, the system log kept as XML. It checks that nothing is written under the standard
 * edition, that GenerateLog lists hand-built entries and DeleteRows removes them, that type codes
 * and category pairs map both ways, and how relative file paths are composed. The Entry helper
 * builds entries with the same private composer WriteToSystemLog uses, so the file matches the
 * layout the class produces.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using Automation.Common.SystemLog;
using Xunit;

namespace Automation.Common.Tests
{
    [Collection("AppFolder")]
    public class LogXmlTests
    {
        private readonly AppFolder folder;

        public LogXmlTests(AppFolder folder)
        {
            this.folder = folder;
        }

        [Fact]
        public void StandardEditionWritesNoSystemLog()
        {
            // The path is inside the fixture's folder, so the file's absence after the write shows
            // that nothing was written.
            var log = new LogXml { SystemLogPath = Path.Combine(folder.Path, "Unwritten.xml"), LogDate = "03/15/2024" };

            log.WriteToSystemLog();

            Assert.False(File.Exists(log.SystemLogPath));
        }

        [Fact]
        public void WrittenEntriesAreListedAndOneIsDeleted()
        {
            var log = new LogXml { SystemLogPath = Path.Combine(folder.Path, "SystemLog.xml") };
            // The layout WriteToSystemLog gives a new file and one append.
            File.WriteAllText(log.SystemLogPath, "<?xml version=\"1.0\" standalone=\"yes\"?><NewDataSet>"
                + Entry(log, SysLogMainCat.Task, SysLogSubCat.Create, "first.astsk", "03/15/2024") + "</Table>"
                + Entry(log, SysLogMainCat.Workflow, SysLogSubCat.Run, "second.aswf", "03/16/2024") + "</Table></NewDataSet>");

            // SystemLogType.All together with the full DateTime range covers every entry, and the
            // rows come back in file order.
            DataRow[] rows = log.GenerateLog((int)SystemLogType.All, DateTime.MinValue, DateTime.MaxValue);
            Assert.Equal(new[] { "first.astsk", "second.aswf" }, Array.ConvertAll(rows, row => (string)row["NAM"]));
            // SortingDate is read from the month/day/year text, so "03/15/2024" becomes 15 March
            // 2024.
            Assert.Equal(new DateTime(2024, 3, 15), rows[0]["SortingDate"]);

            // DeleteRows returns true when it removes a row and rewrites the file.
            Assert.True(log.DeleteRows(new[] { rows[0] }));

            rows = log.GenerateLog((int)SystemLogType.All, DateTime.MinValue, DateTime.MaxValue);
            Assert.Equal("second.aswf", Assert.Single(rows)["NAM"]);
            // After the rewrite the file still ends with the closing tag, so a later append still
            // finds it.
            Assert.EndsWith("</NewDataSet>", File.ReadAllText(log.SystemLogPath));

            // The last entry goes too; the log keeps the closing tag that the append steps back
            // over, and deleting from the empty log leaves it as it is.
            Assert.True(log.DeleteRows(rows));
            Assert.EndsWith("<NewDataSet></NewDataSet>", File.ReadAllText(log.SystemLogPath));
            Assert.False(log.DeleteRows(rows));
            Assert.EndsWith("<NewDataSet></NewDataSet>", File.ReadAllText(log.SystemLogPath));
        }

        [Fact]
        public void CategoriesAndTypesAgree()
        {
            var log = new LogXml();

            // Workflow_Run splits into the Workflow main category and the Run subcategory, and
            // GetLogTypefromCat turns that pair back into the display text.
            log.GetLogCatFromType((int)SystemLogType.Workflow_Run, out int main, out int sub);

            Assert.Equal((int)SysLogMainCat.Workflow, main);
            Assert.Equal((int)SysLogSubCat.Run, sub);
            Assert.Equal("Workflow Run", log.GetLogTypefromCat(main, sub));
        }

        [Fact]
        public void BareRelativePathGetsTheProductFolder()
        {
            var log = new LogXml();

            // With an empty first argument, the leading backslash is dropped, and the name is
            // placed under the product-name folder, relative to the application path.
            string fullPath = log.SetFileNameAndPath(string.Empty, "\\report.asrpt");

            Assert.Equal(Path.Combine(Routines.GetProductName(false), "report.asrpt"), log.FileRelPath);
            Assert.Equal(Path.Combine(Routines.GetApplicationPath(), log.FileRelPath), fullPath);
        }

        /// <summary>
        /// One entry as WriteToSystemLog composes it.
        /// </summary>
        private static string Entry(LogXml log, SysLogMainCat main, SysLogSubCat sub, string name, string date)
        {
            // Entry sets these fields on the shared log object, so after the call the object holds
            // the last entry's values.
            log.SysLogMainC = (int)main;
            log.SysLogSubC = (int)sub;
            log.SetFileNameAndPath(string.Empty, name);
            log.LogDate = date;
            log.LogTime = "10:00";
            // GetLogEntryBytes is a private instance method with no parameters, so it is found by
            // reflection and invoked with a null argument list.
            MethodInfo compose = typeof(LogXml).GetMethod("GetLogEntryBytes", BindingFlags.Instance | BindingFlags.NonPublic);
            // The bytes are decoded as UTF-8 so the entry can be spliced into the file text.
            return Encoding.UTF8.GetString((byte[])compose.Invoke(log, null));
        }
    }
}
