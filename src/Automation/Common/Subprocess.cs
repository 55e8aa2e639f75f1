/*
 * Runs an external program without a shell or window, with its standard output and error
 * redirected, and returns its run time, trimmed output, exit code and whether it was killed for
 * overrunning. RunProgram hands the process to a ProcessOutputReader, whose Attach blocks while
 * the reader threads drain both streams. It then waits up to the given timeout for exit, kills an
 * overrunning process, and aborts the readers on every path before the output is read back into an
 * immutable SubprocessResult.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;

using ProcessIO;

namespace Automation.Common
{
    [LicenseProvider(typeof(global::Licensing.LicenseKeyProvider))]
    public class Subprocess
    {
        static Subprocess()
        {
            LicenseManager.Validate(typeof(Subprocess));
        }

        /// <summary>
        /// Private, so the class is only used through its static RunProgram.
        /// </summary>
        private Subprocess()
        {
        }

        public static SubprocessResult RunProgram(string command, string args, int timeout)
        {
            bool timedOut = false;

            ProcessStartInfo psi = new ProcessStartInfo(command);
            psi.Arguments = args;
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            Process proc = Process.Start(psi);
             
            ProcessOutputReader outputHandler = new ProcessOutputReader();

            try
            {
                // Attach returns only when both reader threads end or each has been joined for up
                // to 60 s, so the timeout on the next line starts counting after that wait.
                outputHandler.Attach(proc);

                proc.WaitForExit(timeout);

                outputHandler.AbortReaders();

                if (!proc.HasExited)
                {
                    timedOut = true;
                    try
                    {
                        proc.Kill();
                        outputHandler.AbortReaders();
                    }
                    catch
                    {
                    }

                    // Waits without limit after the kill so ExitTime and ExitCode below can be
                    // read from an exited process.
                    proc.WaitForExit();
                }
            }
            catch (Exception)
            {
                // A process that has already exited cannot be killed; the original error is
                // rethrown with its stack trace either way.
                try
                {
                    proc.Kill();
                }
                catch
                {
                }

                outputHandler.AbortReaders();

                throw;
            }
            finally
            {
                outputHandler.AbortReaders();
            }

            // For a start and exit 2.5 s apart, TotalSeconds gives 2.5f.
            TimeSpan span = proc.ExitTime - proc.StartTime;
            //time in terms of seconds
            float executionTime = (float)span.TotalSeconds;

         

            // Both texts are trimmed, which drops the line break the reader appends after each
            // line; in DebugMode the reader collects nothing and both are empty.
            SubprocessResult result = new SubprocessResult(
                                        executionTime,
                    outputHandler.GetStandardOutput().Trim(),
                    outputHandler.GetStandardError().Trim(),
                                         proc.ExitCode,timedOut);
            proc.Close();

            return result;
        }       
    }

    [LicenseProvider(typeof(global::Licensing.LicenseKeyProvider))]
    public class SubprocessResult
    {
        private readonly float executionTime;
        private readonly string stdout, stderr;
        private readonly int exitCode;
        private readonly bool timedOut;

        static SubprocessResult()
        {
            LicenseManager.Validate(typeof(SubprocessResult));
        }

        internal SubprocessResult(float executionTime, string stdout, string stderr, int exitCode, bool timedOut)
        {
            this.executionTime = executionTime;
            this.stdout = stdout;
            this.stderr = stderr;
            this.exitCode = exitCode;
            this.timedOut = timedOut;
        }

        public float ExecutionTime
        {
            get
            {
                return this.executionTime;
            }
        }

        public string Stdout
        {
            get
            {
                return this.stdout;
            }
        }

        public string Stderr
        {
            get
            {
                return this.stderr;
            }
        }

        public int ExitCode
        {
            get
            {
                return this.exitCode;
            }
        }

        public bool TimedOut
        {
            get
            {
                return this.timedOut;
            }
        }
    }
}
