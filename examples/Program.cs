/*
 * Runs one pass through the shared library and prints each result. It prints the application
 * folder, writes a product setting and reads it back, and fills a short recent list for the
 * editor. Feature flags are read only after FeatureAvailibility.Initialize has run. A failure to
 * start a process is reported from the inner exception of the type initializer rather than
 * rethrown.
 */
using System;
using Automation.Common;
using Automation.Common.Configuration;

namespace Example
{
    /// <summary>
    /// Calls the library as a caller would and prints what comes back. Every file it writes lies
    /// under the folder Routines.GetApplicationPath returns.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Console.WriteLine("Application folder: " + Routines.GetApplicationPath());

            ProductConfiguration.SetValue(ProductComponents.Main, "example\\settings", "Greeting", "hello");
            // Reads back the key written just above, with "none" passed as the default.
            Console.WriteLine("Product setting: " + ProductConfiguration.GetValue(ProductComponents.Main, "example\\settings", "Greeting", "none"));

            // Three names go into a list whose size is given as 2, so the printed list shows what
            // the cap keeps.
            foreach (string task in new[] { "first.astsk", "second.astsk", "third.astsk" })
                UserConfiguration.AddEntryInFixedList(ProductComponents.Editor, "example\\recent", 2, task);
            Console.WriteLine("Recent list: " + string.Join(", ", UserConfiguration.GetValue(ProductComponents.Editor, "example\\recent")));

            // Initialize runs before the feature properties are read on the next line.
            FeatureAvailibility.Initialize();
            Console.WriteLine("Edition: " + FeatureAvailibility.CertificateType + ", autologin: " + FeatureAvailibility.AutologinFeature + ", create exe: " + FeatureAvailibility.CreateExeFeature);

            try
            {
                Subprocess.RunProgram("echo", "hello", 1000);
            }
            catch (TypeInitializationException refusal)
            {
                // The inner exception carries the message from the failed type initializer.
                Console.WriteLine("Subprocess: " + refusal.InnerException.Message);
            }
        }
    }
}
