/*
 * Probes and prepares a Windows machine for browser-hosted automation. It reads registry values,
 * machine environment variables and WMI hotfix data to tell whether plugins, Flash players and
 * browser extensions are present. It launches helper executables from the application's startup
 * folder to register plugins or install extensions. Each launcher asks CheckUACStatus whether to
 * set the runas verb, waits for the helper to exit and returns its exit code, or 1 when launching
 * throws. GetOS combines Environment.OSVersion with the GetVersionEx product type to name the
 * Windows release. Some methods write small configuration files at caller-given paths, and some
 * change the process-wide current directory.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Security.AccessControl;
using System.Security.Principal;

using System.Security;
using System.ServiceProcess;

using System.IO;
using System.Management;
using Automation.Common.Communication;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Automation;
using System.Security.Permissions;


namespace Automation.Common
{
    /// <summary>
    /// Pairs a name with a display caption; the constructor only stores the two strings.
    /// </summary>
    public struct AAService
    {
        public string Name;
        public string Caption;
        public AAService(string name, string caption)
        {
            Name = name;
            Caption = caption;
        }
    }

    public class PluginSettings
    {
        #region Enums

        /// <summary>
        /// Laid out to match the Win32 OSVERSIONINFOEX structure that GetVersionEx fills, so field
        /// order and types must not change. The 128-character ByValTStr is the fixed service-pack
        /// buffer. OsVersionInfoSize must be set to the marshalled size before the call.
        /// </summary>
        private struct OsVersionInfo
        {
            public int OsVersionInfoSize;
            public int MajorVersion;
            public int MinorVersion;
            public int BuildNumber;
            public int PlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string ServicePackText;
            public Int16 ServicePackMajor;
            public Int16 ServicePackMinor;
            public Int16 SuiteMask;
            public Byte ProductType;
            public Byte Reserved;
        }

        /// <summary>
        /// Result of GetOS. UnKnown is returned whenever no branch there matches, including when
        /// GetVersionEx fails.
        /// </summary>
        public enum OsEnums
        {
            Windows31,
            WindowsCE,
            Windows95,
            Windows98,
            WindowsMe,
            WindowsNT,
            Windows2000,
            WindowsXP,
            WindowsVista,
            Windows7,
            Windows8,
            WindowsServer2003,
            WindowsServer2008,
            WindowsServer2008R2,
            WindowsServer2012,
            UnKnown
        }
        #endregion
        #region TALRETRA Services

        /// <summary>
        /// Fills the structure passed by reference and returns false on failure, in which case
        /// GetOS returns UnKnown.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetVersionEx")]
        private static extern bool GetVersionEx(ref PluginSettings.OsVersionInfo osVersionInfo);


        #endregion TALRETRA Services


        #region Private Constants

        const string windowsPluginPressentation = "System.Windows.dll";
        const string windowsPluginPressentationNativeImage = "System.Windows.ni.dll";
        const string MM_CFG = "mm.cfg";
        /// <summary>
        /// {0} takes a folder path that already ends in a separator, so the loader file name is
        /// appended directly. EnableFlashLogs supplies that path.
        /// </summary>
        const string MM_CFG_Text = "PreloadSwf={0}AAMainLoader.swf\r\nTraceOutputFileEnable=0";
        /// <summary>
        /// EnableWErSupport writes this as UTF-16 text, and only when its target file does not yet
        /// exist.
        /// </summary>
        const string WER_Support_Text = "[.NET Framework Debugging Control]\r\nGenerateTrackingInfo=1\r\nAllowOptimize=0";

        const string msKBHotFixNo = "KB2777262";
        const string DebuggerPath = "dbgshim.dll";
        const string KeyPath = @"CLSID\{DFEAF541-F3E1-4c24-ACAC-99C30715084A}\InprocServer32";
        const string WindowsIniFile = "System.Windows.ini";

        #endregion Private Constants

        #region Private Variables
        private string CORFlag;
        #endregion Private Variables

        #region Private Methods
        // Retrieve the folder of the Internet Explorer executable.
        string CurrentModulePath
        {
            // Any exception while reading the registry gives an empty string instead of a throw,
            // so callers see an empty folder rather than an error. This includes a missing command
            // key.
            get
            {
                try
                {
                    return GetBrowserPath();
                }
                catch (Exception)
                {
                    return String.Empty;
                }
            }
        }
        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Check SL Installed in browsers
        /// </summary>
        public Boolean IsSLInstalled()
        {
            string pluginDir = Directory.GetCurrentDirectory();
            try
            {
                // Both the managed assembly and its native image must be in the browser folder.
                // When the folder is empty, the paths become \System.Windows.dll and
                // \System.Windows.ni.dll, which are taken from the root of the current drive.
                if (File.Exists(CurrentModulePath + @"\System.Windows.dll") && File.Exists(CurrentModulePath + @"\System.Windows.ni.dll")) return true;
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Switches the current directory to changeWorkingDir at once and hooks the current
        /// process's Exited event to switch back to backToWorkingDir. A null or empty target does
        /// nothing at all, not even the hook.
        /// </summary>
        internal void SetWorkingDirectoryOnExit(string backToWorkingDir, string changeWorkingDir)
        {
            string appDir = changeWorkingDir;

            if (string.IsNullOrEmpty(appDir)) return;

            Process currentProcess = Process.GetCurrentProcess();
            currentProcess.Exited += (o, e) => Directory.SetCurrentDirectory(backToWorkingDir);
            Directory.SetCurrentDirectory(appDir);
        }

        /// <summary>
        /// Get the Internet Explorer folder from its registered open command.
        /// </summary>
        private string GetBrowserPath()
        {
            // OpenSubKey returns null when the key is missing. The GetValue call then throws, and
            // CurrentModulePath turns that into an empty path.
            using (RegistryKey pathKey =
              Registry.ClassesRoot.OpenSubKey(@"Applications\iexplore.exe\shell\open\command"))
            {
                // Reads the key's default value. A missing or non-string value becomes empty and
                // ends the lookup.
                string fltName = pathKey.GetValue(string.Empty, string.Empty) as string;

                if (string.IsNullOrEmpty(fltName))
                    return String.Empty;

                // A quoted executable path is taken without its quotes and the arguments after
                // it. For example, "C:\Program Files\Internet Explorer\iexplore.exe" %1 gives
                // "C:\Program Files\Internet Explorer".
                if (fltName.StartsWith("\""))
                    fltName = fltName.Substring(1, fltName.IndexOf('"', 1) - 1);

                // An unquoted value is passed in whole, so C:\IE\iexplore.exe %1 yields C:\IE. A
                // quoted value with no closing quote makes Substring throw before this point.
                return ResolvePath(fltName);
            }
        }

        /// <summary>
        /// Return the directory part of the path.
        /// </summary>
        private string ResolvePath(string path)
        {
            // A root such as C:\ yields null, while invalid characters or an overlong path yield
            // an empty string.
            try
            {
                return Path.GetDirectoryName(path);
            }
            catch (ArgumentException)
            {
                return String.Empty;
            }
            catch (PathTooLongException)
            {
                return String.Empty;
            }
        }



        /// <summary>
        /// Retrieve flash plugin (flash flex for browsers) installation folder.
        /// </summary>
        public string InstallationFolderFlashFlex
        {
            get
            {
                try
                {
                    // If %windir% is not defined, the text stays unexpanded and that literal path
                    // is returned.
                    return Environment.ExpandEnvironmentVariables(@"%windir%\System32\Macromed\Flash");
                }
                catch (Exception)
                {
                    return String.Empty;
                }
            }
        }

        /// <summary>
        /// Runs PlugInRunner.exe from the startup folder, blocks until it exits and returns its
        /// exit code. A failure to start or wait is reported as 1, the same value a runner exit of
        /// 1 gives.
        /// </summary>
        public int PluginSL()
        {
            int exitCode;
            try
            {
                Process plugInRunner = new Process();
                plugInRunner.StartInfo = new ProcessStartInfo(Application.StartupPath + "\\" + "PlugInRunner.exe");

                // The quotes keep the assembly name as a single argument to the runner.
                plugInRunner.StartInfo.Arguments = "/REG \"System.Windows_v4.0_4.0.0.0__31bf3856ad364e35\"";
                plugInRunner.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                // runas is set whenever CheckUACStatus returns true. That includes the cases where
                // UAC is off or its setting cannot be read.
                if (CheckUACStatus())
                    plugInRunner.StartInfo.Verb = "runas";

                plugInRunner.StartInfo.UseShellExecute = false;
                plugInRunner.StartInfo.RedirectStandardError = true;
                plugInRunner.StartInfo.CreateNoWindow = true;

                plugInRunner.Start();
                plugInRunner.WaitForExit();
                exitCode = plugInRunner.ExitCode;
                plugInRunner.Close();
            }
            catch (Exception)
            {
                exitCode = 1;
            }

            return exitCode;
        }

        /// <summary>
        /// Uses the same launch pattern as PluginSL, but with PlugInRunnerCMD.exe and an unquoted
        /// /REG argument. Exceptions again map to exit code 1.
        /// </summary>
        public int PluginFlashFlex()
        {
            int exitCode;
            try
            {
                Process plugInRunner = new Process();
                plugInRunner.StartInfo = new ProcessStartInfo(Application.StartupPath + "\\" + "PlugInRunnerCMD.exe");

                plugInRunner.StartInfo.Arguments = "/REG 4.0.0.0__cc2ef37e9062ab1d";
                plugInRunner.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                if (CheckUACStatus())
                    plugInRunner.StartInfo.Verb = "runas";


                plugInRunner.StartInfo.UseShellExecute = false;
                plugInRunner.StartInfo.RedirectStandardError = true;
                plugInRunner.StartInfo.CreateNoWindow = true;

                plugInRunner.Start();
                plugInRunner.WaitForExit();
                exitCode = plugInRunner.ExitCode;
                plugInRunner.Close();
            }
            catch (Exception)
            {
                exitCode = 1;
            }

            return exitCode;

        }

        /// <summary>
        /// Returns false only when EnableLUA under the system policies key equals the integer 1 and
        /// the current Windows identity is not in the Administrators role. A missing key leaves uac
        /// false and gives true. A missing value makes GetValue return null, so Equals throws and
        /// the catch also gives true. A value stored as the string "1" does not equal the integer 1
        /// and counts as off.
        /// </summary>
        public bool CheckUACStatus()
        {
            string systemRegPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Policies\\System";
            RegistryKey sysLev = Registry.LocalMachine.OpenSubKey(systemRegPath, false);

            bool uac = false;
            try
            {
                if (sysLev != null)
                    uac = sysLev.GetValue("EnableLUA").Equals(1);
            }
            catch
            {
                return true;
            }

            if (uac)
            {
                WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());

                bool hasAdministrativeRight = pricipal.IsInRole(WindowsBuiltInRole.Administrator);

                if (!hasAdministrativeRight)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Both flags are read only when %windir%\explorer.exe exists; otherwise the result is
        /// false. With checkBoth set, the IE check and the plugin debugger check must both pass;
        /// otherwise either one is enough. So IE true and plugin false gives true by default and
        /// false with checkBoth.
        /// </summary>
        public bool CheckFlashDebuggerInstall(bool checkBoth = false)
        {
            bool ret = false;

            try
            {
                bool flashIENormal;
                bool flashIEDebugger;

                string windir = Environment.ExpandEnvironmentVariables("%windir%");
                string processName = "explorer.exe";
                string dir = windir + "\\" + processName;

                if (File.Exists(dir))
                {
                    flashIENormal = IsIeFlashPlayerInstalled();
                    flashIEDebugger = IsFlashPluginDebuggerPlayerInstalled();

                    if (checkBoth)
                    {
                        if (flashIENormal && flashIEDebugger) ret = true;
                    }
                    else
                    {
                        if (flashIENormal || flashIEDebugger) ret = true;
                    }
                }
            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// After the same explorer.exe test, VB6Internet and SilverLightInternet use the IE check
        /// and VB6Client uses the plugin debugger check. Any other type, or a missing explorer.exe,
        /// gives false.
        /// </summary>
        public bool CheckFlashDebuggerInstall(string applicationType)
        {
            bool ret = false;

            try
            {
                string windir = Environment.ExpandEnvironmentVariables("%windir%");
                string processName = "explorer.exe";
                string dir = windir + "\\" + processName;

                if (File.Exists(dir))
                {

                    if (applicationType == ApplicationTypes.VB6Internet || applicationType == ApplicationTypes.SilverLightInternet)
                    {
                        return IsIeFlashPlayerInstalled();
                    }

                    if (applicationType == ApplicationTypes.VB6Client)
                    {
                        return IsFlashPluginDebuggerPlayerInstalled();
                    }
                }
            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }


        /// <summary>
        /// On Windows 8 and Server 2012, a true result needs both the hotfix and the plugin
        /// debugger registry value. Every other GetOS result, including UnKnown, uses the IE
        /// registry value alone. Any exception gives false.
        /// </summary>
        public bool IsIeFlashPlayerInstalled()
        {
            try
            {
                OsEnums os = PluginSettings.GetOS();

                if (os == OsEnums.Windows8 || os == OsEnums.WindowsServer2012)
                    return IsFlashWin8UpdaterInstalled() && IsFlashPluginDebuggerPlayerInstalled();

                return IsFlashIEDebuggerPlayerInstalled();
            }
            catch
            {
                return false;
            }
        }

        public bool IsFlashWin8UpdaterInstalled()
        {
            return GetWindowsUpdatebyHotFixID(msKBHotFixNo);
        }

        /// <summary>
        /// Queries Win32_QuickFixEngineering for the given ID. It returns false when nothing
        /// matches, and also when WMI access throws, since the catch is empty.
        /// </summary>
        public bool GetWindowsUpdatebyHotFixID(string HotFixID)
        {
            try
            {
                // Backslashes are doubled before quotes are escaped, so the backslash added in
                // front of a quote is not doubled again. For example, a'b becomes a\'b rather than
                // a\\'b.
                string escapedHotFixID = HotFixID.Replace("\\", "\\\\").Replace("'", "\\'");
                ManagementObjectSearcher SearchHotFixID = new ManagementObjectSearcher("SELECT * FROM Win32_QuickFixEngineering WHERE HotFixID='" + escapedHotFixID + "'");
                foreach (ManagementObject HotFixOBJ in SearchHotFixID.Get())
                {
                    foreach (PropertyData DataPiece in HotFixOBJ.Properties)
                    {
                        // Matches if any property of a returned object equals the ID
                        // case-insensitively. A null property value is passed over.
                        if (DataPiece.Value != null && DataPiece.Value.ToString().ToLower().Equals(HotFixID.ToLower()))
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Flash Normal Player Installed for IE
        /// </summary>
        public bool IsFlashIEDebuggerPlayerInstalled()
        {
            // True only when HKLM has this key with a Version value whose text equals
            // AAAutomationIExplorer exactly, including case. A missing key or value gives false,
            // and so does any registry exception.
            string keyName = @"SOFTWARE\Microsoft\Internet Explorer\Plugins\FriendlyDescription";
            string entryName = "Version";
            bool flashInstalled = false;
            try
            {
                RegistryKey ieRegKey = Registry.LocalMachine.OpenSubKey(keyName, false);
                if (ieRegKey != null)
                {
                    object regValue = ieRegKey.GetValue(entryName);

                    if (regValue != null)
                    {
                        if (regValue.ToString().Equals("AAAutomationIExplorer"))
                            flashInstalled = true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return flashInstalled;
        }

        /// <summary>
        /// Flash Debugger Player Installed for plugin based browsers
        /// </summary>
        public bool IsFlashPluginDebuggerPlayerInstalled()
        {
            // Runs the same test as the IE check, on the Mozilla plugins key, expecting
            // AAAutomationChrome.
            string keyName = @"SOFTWARE\MozillaPlugins\miMacromediaFlashPlayerDebugger";
            string entryName = "Version";

            bool flashInstalled = false;
            try
            {
                RegistryKey ieRegKey = Registry.LocalMachine.OpenSubKey(keyName, false);
                if (ieRegKey != null)
                {
                    object regValue = ieRegKey.GetValue(entryName);

                    if (regValue != null)
                    {
                        if (regValue.ToString().Equals("AAAutomationChrome"))
                            flashInstalled = true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return flashInstalled;
        }

        /// <summary>
        /// Returns true when the machine-level COR_PROFILER does not contain this GUID, as when it
        /// is unset.
        /// </summary>
        private bool IsCorFlagInstalled()
        {
            bool ret = false;

            string corFlag = "COR_PROFILER";

            // The Machine target reads the machine-wide value, not this process's environment, so
            // a value set only inside the process does not count.
            string corEnv = Environment.GetEnvironmentVariable(corFlag, EnvironmentVariableTarget.Machine);

            // Contains is an ordinal, case-sensitive match, so the GUID written in different
            // letter case counts as absent and makes the result true.
            if (corEnv != null && corEnv.Contains("{7C71DB4F-8A57-4b18-805A-AF20E2DA2CF6}"))
            {
                ret = false;
            }
            else
            {
                ret = true;
            }

            return ret;
        }

        private bool IsRegistryKeyExist()
        {
            bool ret = false;

            // The Post Platform value is looked up only when IsCorFlagInstalled returns true.
            // Otherwise, and on any registry exception, the result is false.
            if (IsCorFlagInstalled())
            {
                string regKey = @"SOFTWARE\MICROSOFT\Windows\CurrentVersion\Internet Settings\5.0\User Agent\Post Platform";
                string attributeName = "TALRETRA-Automation IE";

                try
                {
                    RegistryKey regKeyValue = Registry.LocalMachine.OpenSubKey(regKey);
                    // The attribute is a value of the Post Platform key. Both the key and the value
                    // must exist for a true result.
                    object attributeValue = regKeyValue?.GetValue(attributeName);

                    if (regKeyValue != null && attributeValue != null)
                    {
                        ret = true;
                    }
                }
                catch (Exception)
                {
                }
            }

            return ret;
        }

        private bool IsFlashMmConfigExists(string arguments, out string outPutMessage)
        {
            outPutMessage = string.Empty;

            // cmd.exe gets the caller's arguments unchanged. With no working directory of its own,
            // it starts in this process's current directory, which is set below.
            var psi = new ProcessStartInfo("cmd.exe");

            psi.Arguments = arguments;
            psi.UseShellExecute = false;
            psi.RedirectStandardError = true;
            psi.RedirectStandardOutput = true;
            psi.CreateNoWindow = true;
            psi.WindowStyle = ProcessWindowStyle.Hidden;

            try
            {
                // An unreadable browser folder is an empty path, which throws here and is
                // reported below.
                Directory.SetCurrentDirectory(CurrentModulePath);
                // The change of current directory is never undone here, so later relative paths
                // anywhere in the process resolve against the browser folder.
                using (Process p = Process.Start(psi))
                {
                    using (StreamReader reader = p.StandardOutput)
                    {
                        // Standard output is read to its end before WaitForExit, then copied to
                        // the console.
                        string result = reader.ReadToEnd();
                        Console.Write(result);
                    }

                    p.WaitForExit();
                    // Exit code 0 counts as success. Any other code is reported as a missing
                    // MM.CFG file.
                    if (p.ExitCode == 0)
                        return true;
                    else
                        outPutMessage = "MM.CFG File not Exists";

                    return false;
                }
            }
            catch (FileNotFoundException exception)
            {
                outPutMessage = exception.Message;
                return false;
            }
            catch (Exception exception)
            {
                outPutMessage = exception.Message;
                return false;
            }
        }

        /// <summary>
        /// Creates the file with the WER text only when it is absent; an existing file is left as
        /// it is and still gives true. Encoding.Unicode writes UTF-16 little-endian bytes with no
        /// byte order mark.
        /// </summary>
        private bool EnableWErSupport(string filePath, out string outPutMessage)
        {
            try
            {
                outPutMessage = string.Empty;

                if (!File.Exists(filePath))
                {
                    FileStream stream = new FileStream(filePath, FileMode.OpenOrCreate);
                    byte[] bytes = Encoding.Unicode.GetBytes(WER_Support_Text);
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Close();
                }
                return true;
            }
            catch (Exception exception)
            {
                outPutMessage = exception.Message;
                return false;
            }
        }

        /// <summary>
        /// Deleting a file that does not exist counts as success. Only UnauthorizedAccessException
        /// is caught, so other errors, such as an IOException on a locked file, reach the caller.
        /// </summary>
        private bool DisableFlashLogs(string filePath, out string outPutMessage)
        {
            outPutMessage = string.Empty;

            try
            {
                if (File.Exists(filePath))
                    File.Delete(filePath);
                return true;
            }
            catch (UnauthorizedAccessException exception)
            {
                outPutMessage = exception.Message;
                return false;
            }
        }

        /// <summary>
        /// With Routines.PlayerType NONE, the file is deleted and, after a 50 ms pause, rewritten
        /// using AppDomain.CurrentDomain.BaseDirectory. With any other player type, an existing
        /// file is kept and a missing one is created using the startup folder plus a backslash. For
        /// a base folder C:\App\, the first line becomes PreloadSwf=C:\App\AAMainLoader.swf.
        /// Exceptions go to outPutMessage and give false.
        /// </summary>
        private bool EnableFlashLogs(string filePath, out string outPutMessage)
        {
            try
            {
                outPutMessage = string.Empty;
                string text = string.Empty;

                if (Routines.PlayerType == Routines.PlayerTypes.NONE)
                {
                    if (File.Exists(filePath))
                        File.Delete(filePath);

                    System.Threading.Thread.Sleep(50);

                    text = string.Format(MM_CFG_Text, AppDomain.CurrentDomain.BaseDirectory);
                    File.AppendAllText(filePath, text, Encoding.UTF8);
                }
                else if (!File.Exists(filePath) && Routines.PlayerType != Routines.PlayerTypes.NONE)
                {
                    text = string.Format(MM_CFG_Text, Application.StartupPath + "\\");
                    File.AppendAllText(filePath, text, Encoding.UTF8);
                }
                return true;
            }
            catch (Exception exception)
            {
                outPutMessage = exception.Message;
                return false;
            }
        }

        /// <summary>
        /// Get the OS Type
        /// </summary>
        public static OsEnums GetOS()
        {
            // Only the success flag and the product type come from GetVersionEx; the major and
            // minor versions come from Environment.OSVersion. A process that is told 6.2 on a
            // later Windows maps to Windows8 or WindowsServer2012.
            OsEnums os = OsEnums.UnKnown;
            OperatingSystem OS = Environment.OSVersion;

            OsVersionInfo osVersionInfo = new OsVersionInfo();
            osVersionInfo.OsVersionInfoSize = Marshal.SizeOf(typeof(OsVersionInfo));

            if (GetVersionEx(ref osVersionInfo))
            {
                int majorVersion = OS.Version.Major;
                int minorVersion = OS.Version.Minor;
                switch (OS.Platform)
                {
                    case PlatformID.Win32S:
                        os = OsEnums.Windows31;
                        break;

                    case PlatformID.WinCE:
                        os = OsEnums.WindowsCE;
                        break;

                    case PlatformID.Win32Windows:
                        // On the 9x platform, only major version 4 with minor 0, 10 or 90 is
                        // named; other combinations stay UnKnown.
                        if (majorVersion == 4)
                        {
                            switch (minorVersion)
                            {
                                case 0:
                                    os = OsEnums.Windows95;
                                    break;
                                case 10:
                                    os = OsEnums.Windows98;
                                    break;
                                case 90:
                                    os = OsEnums.WindowsMe;
                                    break;
                            }
                        }
                        break;

                    case PlatformID.Win32NT:
                        // The product type follows the Windows values: 1 is a workstation, 2 a
                        // domain controller and 3 a server. For 6.0 and 6.1 a domain controller is
                        // not mapped and stays UnKnown, while 6.2 maps both 2 and 3 to
                        // WindowsServer2012.
                        byte productType = osVersionInfo.ProductType;

                        // Major versions above 6, and minor versions above 2 under major 6, match
                        // no case and return UnKnown.
                        switch (majorVersion)
                        {
                            case 3:
                            case 4:
                                os = OsEnums.WindowsNT;
                                break;

                            case 5:
                                switch (minorVersion)
                                {
                                    case 0:
                                        os = OsEnums.Windows2000;
                                        break;
                                    case 1:
                                        os = OsEnums.WindowsXP;
                                        break;
                                    case 2:
                                        os = OsEnums.WindowsServer2003;
                                        break;
                                }
                                break;
                            case 6:
                                switch (minorVersion)
                                {
                                    case 0:
                                        switch (productType)
                                        {
                                            case 1:
                                                os = OsEnums.WindowsVista;
                                                break;
                                            case 3:
                                                os = OsEnums.WindowsServer2008;
                                                break;
                                        }
                                        break;
                                    case 1:
                                        switch (productType)
                                        {
                                            case 1:
                                                os = OsEnums.Windows7;
                                                break;
                                            case 3:
                                                os = OsEnums.WindowsServer2008R2;
                                                break;
                                        }
                                        break;
                                    case 2:
                                        switch (productType)
                                        {
                                            case 1:
                                                os = OsEnums.Windows8;
                                                break;
                                            case 2:
                                            case 3:
                                                os = OsEnums.WindowsServer2012;
                                                break;
                                        }
                                        break;
                                }
                                break;
                        }
                        break;
                }
            }

            return os;
        }


        /// <summary>
        /// Install the extension for the given browser
        /// </summary>
        /// <returns>int - RetVal</returns>
        public int InstallBrowserExtension(string browser)
        {
            // Runs PlugInRunner.exe with /BROWSER= followed by the browser name, waits for the
            // exit code as PluginSL does, and returns 1 on any exception. The name is inserted
            // without quotes, so a name containing spaces reaches the runner as several arguments.
            int exitCode;
            try
            {
                Process plugInRunner = new Process();
                plugInRunner.StartInfo = new ProcessStartInfo(Application.StartupPath + "\\" + "PlugInRunner.exe");

                plugInRunner.StartInfo.Arguments = string.Format("/BROWSER={0}", browser);
                plugInRunner.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                if (CheckUACStatus())
                    plugInRunner.StartInfo.Verb = "runas";

                plugInRunner.StartInfo.UseShellExecute = false;
                plugInRunner.StartInfo.RedirectStandardError = true;
                plugInRunner.StartInfo.CreateNoWindow = true;

                plugInRunner.Start();
                plugInRunner.WaitForExit();
                exitCode = plugInRunner.ExitCode;
                plugInRunner.Close();
            }
            catch
            {
                exitCode = 1;
            }

            return exitCode;
        }

        /// <summary>
        /// Check whether the browser extension is installed
        /// </summary>
        public bool IsExtensionInstalled(string browser = "chrome")
        {
            // chrome gives true when the extension's key exists under HKLM. ff gives true when the
            // Firefox Extensions key has a value with the listed name, matched exactly with case.
            // Any other browser name gives false. A null name throws on ToLower, since nothing
            // here catches it.
            if (browser.ToLower().Equals("chrome"))
            {
                string keyName = @"SOFTWARE\Google\Chrome\Extensions\eipjefodlackbmhgdmamgbbbdhehilln";

                RegistryKey reg = Registry.LocalMachine.OpenSubKey(keyName, false);
                if (reg == null) return false;
                return true;
            }
            if (browser.ToLower().Equals("ff"))
            {
                string keyName = @"SOFTWARE\Mozilla\Firefox\Extensions";

                RegistryKey reg = Registry.LocalMachine.OpenSubKey(keyName, false);
                if (reg == null) return false;

                return reg.GetValueNames().Contains("webpackextensions@gmail.com");
            }

            return false;
        }
        #endregion
    }
}
