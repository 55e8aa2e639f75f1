/*
 * Starts the Java Access Bridge on the Windows side by calling the Windows_run entry of the 32-bit
 * or 64-bit WindowsAccessBridge DLL. The bitness comes either from a configured operating-system
 * value (JavaWindowRun) or from a JavaInfo.exe helper run against a window handle
 * (SearchJavaExeFolder). SetJresetting is the main path: it detects the Java home for the window
 * into TAJREPath, checks for the bridge DLLs under it and, if they are missing, copies bundled
 * bridge files into the Java lib and bin folders and records the Java home in FLEX_Config.xml
 * files. The static javarunflag is shared by both start paths so that, once set, neither starts
 * the bridge again.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Management;
using Microsoft.Win32;
using Automation.Common.Configuration;

namespace Automation.Common
{
    /// <summary>
    /// Java API windows related API's are handling here
    /// </summary>
    public static class JavaAPI
    {
        /// <summary>
        /// libraries list of jvmandcwinaccess dll
        /// </summary>
        public static string[] strFiles64 = { "WindowsAccessBridge-64.DLL", "JAWTAccessBridge-64.DLL",
                                                "JavaAccessBridge-64.DLL", "access-bridge-64.jar", "JAWT.DLL", "jvmtiMonitor.exe",
                                                  "WindowsAccessBridge-64.DLL"};

        /// <summary>
        /// libraries list of jvmandcwinaccess dll
        /// </summary>
        public static string[] strFiles32 = { "WindowsAccessBridge.DLL", "JAWTAccessBridge.DLL",
                                                "JavaAccessBridge.DLL", "access-bridge.jar", "JAWT.DLL", "jvmtiMonitor.exe",
                                                "WindowsAccessBridge.DLL"};

        /// <summary>
        /// Java Folders variable
        /// </summary>
        public static string javafolders = @"\lib\";

        /// <summary>
        /// Java Path variable
        /// </summary>
        public static string _javaPath;

        /// <summary>
        /// Java Bin Folders variable
        /// </summary>
        public static string javaBinfolders = @"\bin\";

        /// <summary>
        /// Java runflag variable
        /// </summary>
        public static bool javarunflag = false;

        /// <summary>
        /// Is Java 64 variable
        /// </summary>
        private static bool isJava64BitFlag = false;

        /// <summary>
        /// TAJRE Path variable
        /// </summary>
        private static string tajrePath;

        /// <summary>
        /// Is Java Create Exe variable
        /// </summary>
        private static bool isJavaCreateExe = false;

        /// <summary>
        /// Gets or sets Is Java 64 variable
        /// </summary>
        public static bool IsJava64BitFlag
        {
            get { return isJava64BitFlag; }
            set { isJava64BitFlag = value; }
        }

        /// <summary>
        /// Gets or sets TAJRE Path variable
        /// </summary>
        public static string TAJREPath
        {
            get { return tajrePath; }
            set { tajrePath = value; }
        }

        /// <summary>
        /// Gets or sets Is Java Create Exe variable
        /// </summary>
        public static bool IsJavaCreateExe
        {
            get { return isJavaCreateExe; }
            set { isJavaCreateExe = value; }
        }

        /// <summary>
        /// API library for find java windows
        /// </summary>
        #region APIs->FindWindow
        [DllImport("user32.dll")]
        public static extern int FindWindow(string strclassName, string strWindowName);
        #endregion
        /// <summary>
        /// API library for Get window text
        /// </summary>
        #region APIs->GetWindowText
        [DllImport("user32.dll")]
        private static extern int GetWindowText(int hwnd, StringBuilder lpString, int cch);
        #endregion

        /// <summary>
        /// API library for setting Show window of java
        /// </summary>
        #region APIs->ShowWindow
        [DllImport("user32.dll")]
        private static extern bool ShowWindow(System.IntPtr hWnd, int nCmdShow);
        #endregion

        /// <summary>
        /// Method to get java Bit information
        /// </summary>
        /// <returns></returns>
        public static bool GetjavaBitFlag()
        {
            try
            {
                // Reads OPERATING_SYSTEM_BITS from the DIAG section with an empty-string default;
                // only the exact text "64" yields true, so a missing value, "x64" or " 64" all
                // mean 32-bit.
                string operatingSystemBits = ProductConfiguration.GetValue(ProductComponents.Main, "DIAG", "OPERATING_SYSTEM_BITS", string.Empty);
                if (operatingSystemBits.Equals("64"))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                // Any exception from the configuration lookup is treated as a 32-bit system rather
                // than passed on.
                return false;
            }
        }
        /// <summary>
        /// Method to Run WindowsAccessBridge dll
        /// </summary>
        public static void JavaWindowRun()
        {
            try
            {
                // javarunflag is also checked and set by SearchJavaExeFolder, so whichever of the
                // two runs first starts the bridge and the other leaves it alone.
                if (!javarunflag)
                {
                    if (GetjavaBitFlag())
                    {
                        // In each branch the bridge entry point is called twice, each time after a
                        // 200 ms pause.
                        System.Threading.Thread.Sleep(200);
                        AccessBridge64.WindowsRun();
                        System.Threading.Thread.Sleep(200);
                        AccessBridge64.WindowsRun();
                        // This flag is overwritten later if SearchJavaExeFolder reads a different
                        // bitness from JavaInfo.exe.
                        IsJava64BitFlag = true;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(200);
                        AccessBridge32.WindowsRun();
                        System.Threading.Thread.Sleep(200);
                        AccessBridge32.WindowsRun();
                        IsJava64BitFlag = false;
                    }
                    // Set only after both calls return; if WindowsRun throws, for example because
                    // the DLL cannot be loaded, the empty catch swallows it and the flag stays
                    // false, so a later call tries again.
                    javarunflag = true;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Method to check Is mentioned path contain Win x86 or Win amd64 
        /// </summary>
        /// <param name="tajrePath"></param>
        /// <returns></returns>
        private static bool IsJREbinReferenceExist(string tajrePath)
        {
            // Returns true only when both bridge DLLs are present,
            // bin\amd64\WindowsAccessBridge-64.DLL and bin\x86\WindowsAccessBridge.DLL; e.g. for
            // "C:\Java\jre" both "C:\Java\jre\bin\amd64\..." and "C:\Java\jre\bin\x86\..." must
            // exist, and if either is missing SetJresetting copies files.
            string binReference = tajrePath + @"\bin\amd64";
            if (File.Exists(binReference + "\\WindowsAccessBridge-64.DLL")) // 64 bit
            {
                binReference = tajrePath + @"\bin\x86";
                if (File.Exists(binReference + "\\WindowsAccessBridge.DLL")) // 32 bit
                {
                    return true;
                }
                else
                    return false;

            }
            else
                return false;
        }
        /// <summary>
        /// Method to find the java exe folder of the given window and start the matching access bridge
        /// </summary>
        /// <param name="winHnd"></param>
        private static void SearchJavaExeFolder(IntPtr winHnd)
        {
            try
            {
                // JavaInfo.exe must sit beside the running executable; without it nothing is
                // detected and TAJREPath and IsJava64BitFlag keep their previous values.
                if (File.Exists(Application.StartupPath + "\\JavaInfo.exe"))
                {
                    // The window handle is passed to the helper as its decimal text, and all later
                    // steps read only the helper's standard output.
                    SubprocessResult result = Subprocess.RunProgram(Application.StartupPath + "\\JavaInfo.exe", winHnd.ToString(), 1000);
                    if (result.Stdout.Length > 0)
                    {
                        // Any occurrence of "64" anywhere in the output, including the path part,
                        // selects the 64-bit bridge; otherwise the 32-bit one is used.
                        if (result.Stdout.Contains("64"))
                        {
                            IsJava64BitFlag = true;
                            // If the bridge was already started, the bitness flag is still updated
                            // but Windows_run is not called again.
                            if (!javarunflag)
                            {
                                System.Threading.Thread.Sleep(200);
                                AccessBridge64.WindowsRun();
                                System.Threading.Thread.Sleep(200);
                                AccessBridge64.WindowsRun();
                                javarunflag = true;
                            }
                        }
                        else
                        {
                            IsJava64BitFlag = false;
                            if (!javarunflag)
                            {
                                System.Threading.Thread.Sleep(200);
                                AccessBridge32.WindowsRun();
                                System.Threading.Thread.Sleep(200);
                                AccessBridge32.WindowsRun();
                                javarunflag = true;
                            }
                        }
                        // The output must start with the java executable path followed by '|';
                        // e.g. "C:\Java\jre\bin\javaw.exe|64" gives "C:\Java\jre\bin", then the
                        // parent "C:\Java\jre". Without a '|' IndexOf returns -1, Substring
                        // throws, and the catch leaves TAJREPath unchanged.
                        TAJREPath = Path.GetDirectoryName(result.Stdout.Substring(0, result.Stdout.IndexOf("|")));
                        TAJREPath = Directory.GetParent(TAJREPath).ToString();
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Method to set the JRE reference for the given java window
        /// </summary>
        /// <param name="winHnd"></param>
        public static string SetJresetting(IntPtr winHnd)
        {
            // Check java exe path for JRE or JDK folder

            SearchJavaExeFolder(winHnd);
            
                // An empty string tells the caller that the bridge DLLs were already in place and
                // nothing was copied or shown.
                if (IsJREbinReferenceExist(TAJREPath)) //bin\amd64\WAB64\dll 
                {
                    return string.Empty;
                }
                else
                {
                    // The bitness set by SearchJavaExeFolder decides which file list is copied
                    // into the Java home.
                    if (IsJava64BitFlag)
                    {
                        CopyJVMandcampDllKeep64Prefix(TAJREPath);
                        // The copy method's true/false result is not read; this message is shown
                        // after the copy attempt either way.
                        MessageBox.Show(string.Concat(new string[] { "Program has detected 64 bit Java Version of ", TAJREPath, ". In case of any access error, add ", TAJREPath, @"\bin\jvmtimonitor.exe, ", TAJREPath, ", ", TAJREPath, ", ", TAJREPath, ", ", TAJREPath, ", ", TAJREPath, ", ", TAJREPath, " to the firewall exception list and try again so that the Program can access this java file." }), Routines.GetProductTitle(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        CopyJVMandcampDllKeep32Prefix(TAJREPath);
                        MessageBox.Show(string.Concat(new string[] { "Program has detected 32 bit Java Version of ", TAJREPath, ". In case of any access error, add ", TAJREPath, @"\bin\jvmtimonitor.exe, ", TAJREPath, ", ", TAJREPath, ", ", TAJREPath, ", ", TAJREPath, ", ", TAJREPath, ", ", TAJREPath, " to the firewall exception list and try again so that the Program can access this java file." }), Routines.GetProductTitle(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                // This text is returned whenever the copy branch was taken.
                return "JRE reference updated";
        }
        /// <summary>
        /// Method to copy dll's from assembly's location to java build path
        /// **For NON 64 BIT MACHINE**
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static bool CopyJVMandcampDllKeep32Prefix(string path)
        {
            try
            {
                // Indices 0 to 4 go to <path>\lib\, index 4 (JAWT.DLL) is also copied to the Java
                // home root, and indices 5 and 6 go to <path>\bin\. Each source must exist in
                // Application.StartupPath, and existing targets are overwritten.
                for (int i = 0; i < strFiles32.Length; i++)
                {
                    if (i > 4)
                    {
                        File.Copy(Application.StartupPath + "\\" + strFiles32[i], path + javaBinfolders + strFiles32[i], true);
                    }
                    else
                    {
                        File.Copy(Application.StartupPath + "\\" + strFiles32[i], path + javafolders + strFiles32[i], true);
                        if (i == 4)
                        {
                            File.Copy(Application.StartupPath + "\\" + strFiles32[i], path + @"\" + strFiles32[i], true);
                        }
                    }
                }
                   // Reached only after every file has been copied; an exception here, including
                   // the one rethrown after logging, lands in the catch below.
                   SetJVMReferenceToConfigurationFile(path, @"\bin\amd64");    
            }
            catch
            {
                // The first failing copy stops the loop, leaving the earlier files in place, and
                // the configuration is not updated.
                MessageBox.Show("Please grant administrative privileges for the execution of this program.");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Method to settings values in ini file
        /// </summary>
        /// <param name="path"></param>
        /// <param name="jvm"></param>
        /// <param name="cmp"></param>
        private static void ExeFileIniReference(string path, string jvm, string cmp)
        {
            // Setting XmlResolver to null stops external resources such as DTDs from being fetched
            // while the file loads.
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load(path);
            XmlNode rootnode = null;
            // Looks for a JavaPaths element under a System element anywhere in the document; if
            // none exists, a new one is created and later attached to the root System element.
            XmlNode parentnode = xDoc.SelectSingleNode("//System/JavaPaths");
            if (parentnode == null)
            {
                rootnode = xDoc.SelectSingleNode("/System");
                parentnode = xDoc.CreateElement("JavaPaths");
            }
            else
            {
                // Children that lack either a JVM or a CMP element are skipped in the duplicate
                // check.
                foreach (XmlNode child in parentnode.ChildNodes)
                {
                    if (child["JVM"] != null && child["CMP"] != null)
                    {
                        // The pair is compared without regard to case; a match returns early, so
                        // neither the file nor the DIAG values are written.
                        if (child["JVM"].InnerText.ToLower().Equals(jvm.ToLower()) && child["CMP"].InnerText.ToLower().Equals(cmp.ToLower()))
                            return;
                    }
                }
            }
            XmlNode childnode = xDoc.CreateElement("JavaPath");
            XmlNode childnodejvm = xDoc.CreateElement("JVM");
            XmlNode childnodecmp = xDoc.CreateElement("CMP");
            // Both values are stored lowercased, e.g. "C:\Java\JRE" becomes "c:\java\jre", which
            // keeps the case-insensitive duplicate check consistent.
            childnodejvm.InnerText = jvm.ToLower();
            childnodecmp.InnerText = cmp.ToLower();
            childnode.AppendChild(childnodejvm);
            childnode.AppendChild(childnodecmp);
            parentnode.AppendChild(childnode);
            if (rootnode != null)
            {
                // A newly created JavaPaths is attached only after its first JavaPath child has
                // been added.
                rootnode.AppendChild(parentnode);
            }
            //Save the document to the file it was loaded from
            xDoc.Save(path);
            // The DIAG jvm and cmp values follow the latest pair added, and are written only when
            // a new entry was appended.
            ProductConfiguration.SetValue(ProductComponents.Main, "DIAG", "jvm", jvm.ToLower());
            ProductConfiguration.SetValue(ProductComponents.Main, "DIAG", "cmp", cmp.ToLower());
        }
        /// <summary>
        /// Method to set jvm reference path to configuration file
        /// </summary>
        /// <param name="binFolder"></param>
        /// <param name="dllFolder"></param>
        private static void SetJVMReferenceToConfigurationFile(string binFolder, string dllFolder)
        {
            try
            {
                // Two locations are tried, this class's registry-based folder and
                // Routines.GetApplicationPath; if both give the same folder, the second call finds
                // the pair already there and returns early.
                if (File.Exists(Path.Combine(GetApplicationPath(), "FLEX_Config.xml")))
                {
                    ExeFileIniReference(Path.Combine(GetApplicationPath(), "FLEX_Config.xml"), binFolder, dllFolder);
                }
                if (File.Exists(Path.Combine(Routines.GetApplicationPath(), "FLEX_Config.xml")))
                {
                    ExeFileIniReference(Path.Combine(Routines.GetApplicationPath(), "FLEX_Config.xml"), binFolder, dllFolder);
                }
            }
            catch (Exception ex)
            {
                // The failure is logged as FATAL and rethrown, so the copy method's catch shows
                // its privileges message and returns false.
                Log.Write(Log.Modules.Main, Log.LogTypes.FATAL, "Error in writing to FLEX_Config.xml", string.Empty, ex);
                throw;
            }
        }
        /// <summary>
        ///  Method to copy dll's from assembly's location to java build path
        ///  FOR 64 BIT MACHINE
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static bool CopyJVMandcampDllKeep64Prefix(string path)
        {
            try
            {
                for (int i = 0; i < strFiles64.Length; i++)
                {
                    if (i > 4)
                    {
                        // Same layout as the 32-bit list: the first five files go to lib, JAWT.DLL
                        // also to the Java home root, and the last two to bin.
                        File.Copy(Application.StartupPath + "\\" + strFiles64[i], path + javaBinfolders + strFiles64[i], true);
                    }
                    else
                    {
                        File.Copy(Application.StartupPath + "\\" + strFiles64[i], path + javafolders + strFiles64[i], true);
                        if (i == 4)
                        {
                            File.Copy(Application.StartupPath + "\\" + strFiles64[i], path + @"\" + strFiles64[i], true);
                        }
                    }
                }
                // Runs only after all seven files have been copied; a failure here is caught below
                // like a failed copy.
                SetJVMReferenceToConfigurationFile(path, @"\bin\amd64");
            }
            catch
            {
                MessageBox.Show("Please grant administrative privileges for the execution of this program.");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Method to get application path
        /// </summary>
        /// <returns></returns>
        public static string GetApplicationPath()
        {
            // The folder is taken from the DownloadPath value under this HKEY_CURRENT_USER key,
            // with Documents\Temporary Test Data Generator as the default.
            string registrypath = "Software\\Temporary Test Data Generator";
            string registryvalue = "DownloadPath";
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Temporary Test Data Generator";
            try
            {
                // The key is opened writable because a missing key is created and a missing value
                // is filled with the default.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(registrypath, true);
                if (key == null) key = Registry.CurrentUser.CreateSubKey(registrypath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (key.GetValue(registryvalue) != null)
                {
                    path = key.GetValue(registryvalue).ToString();
                }
                else
                {
                    // Writing the default back means later calls read the same value from the
                    // registry instead of recomputing it.
                    key.SetValue(registryvalue, path, RegistryValueKind.String);
                }
                key.Close();
            }
            catch
            {
            }
            // Any registry error is swallowed, and the Documents default or the value already read
            // is returned. The folder itself is not created on disk.
            return path;
        }

        #region API Declaration
            /// <summary>
            /// Windows_run is bound by DLL name and loaded on first call, so a missing or
            /// wrong-bitness DLL only fails when WindowsRun is invoked, where the callers' catch
            /// blocks handle it.
            /// </summary>
            class AccessBridge32
            {
                /// <summary>
                /// API library for WindowsAccessBridge dll run
                /// </summary>
                [DllImport("WindowsAccessBridge.DLL", EntryPoint = "Windows_run")]
                public static extern void WindowsRun();
            }

            /// <summary>
            /// Same entry point as AccessBridge32, bound to the 64-bit DLL name; the two classes
            /// are selected by the bitness checks above.
            /// </summary>
            class AccessBridge64
            {
                /// <summary>
                /// API library for WindowsAccessBridge dll run
                /// </summary>
                [DllImport("WindowsAccessBridge-64.DLL", EntryPoint = "Windows_run")]
                public static extern void WindowsRun();
            }
        #endregion
    }
}
