/*
 * Collects a child process's redirected standard output and standard error, each on its own
 * background thread that reads line by line until the stream ends. Attach resets earlier state,
 * stores the process, starts a thread for each redirected stream and joins them. The threads write
 * their text into the shared stdOut and stdErr fields only once their stream ends, and
 * GetStandardOutput and GetStandardError read those fields back. AbortReaders stops any thread
 * still running and drops the references, so output not yet complete is lost and stays empty.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;

using Automation.Common;

namespace ProcessIO
{
    /// <summary>
    /// Captures output/error from a subprocess on background threads and hands it back to the invoker.
    /// </summary>
    [LicenseProvider(typeof(global::Licensing.LicenseKeyProvider))]
    internal class ProcessOutputReader
    {
        Thread stdOutThread;
        Thread stdErrThread;

        Process process;

        string stdOut;
        string stdErr;

        static ProcessOutputReader()
        {
            LicenseManager.Validate(typeof(ProcessOutputReader));
        }

        public ProcessOutputReader()
        {
             stdOut = "";
             stdErr = "";
             // The reader threads are still null here, so ClearData only resets the text and
             // process.
             ClearData();
        }

        public void Attach(Process p)
        {
            if (!GlobalConstants.DebugMode)
            {
                try
                {
                    // Clearing first aborts threads left from an earlier Attach before the new
                    // process is stored.
                    ClearData();

                    this.process = p;

                    if (process.StartInfo.RedirectStandardOutput)
                    {
                        stdOutThread = new Thread(new ThreadStart(StdOutReader));
                        stdOutThread.Start();
                    }

                    if (process.StartInfo.RedirectStandardError)
                    {
                        stdErrThread = new Thread(new ThreadStart(StdErrReader));
                        stdErrThread.Start();
                    }

                    // The joins run one after the other while both threads read, so Attach can
                    // block up to 120 s when both streams stay open.
                    int timeoutInMilliseconds = 60000;

                    //sometimes this attaches to itself (?) and results in an error
                    //which I'm wrapping in try/catch for now
                    if (stdOutThread != null)
                        stdOutThread.Join(timeoutInMilliseconds); //wait for at most timeoutInMilliseconds
                    if (stdErrThread != null)
                        stdErrThread.Join(timeoutInMilliseconds);
                }
                catch
                {
                }
            }        
        }

        private void StdOutReader()
        {
            if (!GlobalConstants.DebugMode)
            {
                // The process is read once, so a reader left from an earlier Attach keeps to its
                // own process.
                Process p = process;
                // With no process stored, the thread ends leaving the text empty.
                if (p == null)
                    return;

                try
                {
                    StringBuilder builder = new StringBuilder();
                    string currLine = null;
                    // ReadLine returns null once the process closes its output, which ends the
                    // loop.
                    while ((currLine = p.StandardOutput.ReadLine()) != null)
                    {
                        builder.Append(currLine);
                        builder.Append(Environment.NewLine);
                    }
                    // Assigned only after the stream ends, so an abort during reading leaves the
                    // earlier empty text.
                    stdOut = builder.ToString();
                }
                catch
                {
                }
            }
        }

        private void StdErrReader()
        {
            if (!GlobalConstants.DebugMode)
            {
                Process p = process;
                if (p == null)
                    return;

                try
                {
                    StringBuilder builder = new StringBuilder();
                    string currLine = null;
                    while ((currLine = p.StandardError.ReadLine()) != null)
                    {
                        builder.Append(currLine);
                        builder.Append(Environment.NewLine);
                    }
                    stdErr = builder.ToString();
                }
                catch
                {
                }
            }
        }

        private void ClearData()
        {
            stdErr = "";
            stdOut = "";
            process = null;
            AbortReaders();
        }

        /// <summary>
        /// Each abort is tried separately so a failure on one thread does not skip the other;
        /// nulling both makes a repeated call do nothing.
        /// </summary>
        public void AbortReaders()
        {
            try
            {
                if (stdOutThread != null)
                    stdOutThread.Abort();
            }
            catch
            {
            }

            try
            {
                if (stdErrThread != null)
                    stdErrThread.Abort();
            }
            catch
            {
            }

            stdOutThread = null;
            stdErrThread = null;
        }

        public string GetStandardOutput()
        {
            return stdOut;
        }

        public string GetStandardError()
        {
            return stdErr;
        }
    }
}
