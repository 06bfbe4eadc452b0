/*
 * Runs an external program and optionally waits for it and captures its output, as chosen by the
 * bit flags in `mode`. PWAIT waits for exit, PSOUT captures output with no console window, and
 * CSOUT captures output but keeps the normal window settings. Captured stdout, followed by stderr
 * after a dashed separator, is left in `m_stdout` for the caller to read after the call.
 */
using System.Diagnostics;

namespace calriRio
{
    public class ProcUtil
    {
        /// <summary>
        /// Flags are bit values combined with OR, e.g. PWAIT|PSOUT = 5 waits for the program and
        /// captures its output with no window.
        /// </summary>
        public int PWAIT = 1;
        public int PTHRO = 2;
        public int PSOUT = 4;
        public int CSOUT = 8;
        /// <summary>
        /// Cleared at the start of every ExeProcess call, so it only ever holds output from the
        /// most recent run.
        /// </summary>
        public string m_stdout = "";

        public ProcUtil()
        {
        }

        public int ExeProcess(string cmd, string param, int mode)
        {
            // An empty working directory means none is set, so the child starts in the caller's
            // current directory.
            int errcode = ExeProcess(cmd, param, "", mode);
            return errcode;
        }

        public int ExeProcess(string cmd, string param, string work, int mode)
        {
            m_stdout = "";
            int errcode = 0;
            try
            {
                ProcessStartInfo p = new ProcessStartInfo();
                p.FileName = cmd;
                p.Arguments = param;
                if (work != "")
                {
                    p.WorkingDirectory = work;
                }

                if ((mode & PSOUT) == PSOUT)
                {
                    p.CreateNoWindow = true;
                    // Redirecting standard streams requires UseShellExecute to be false.
                    p.UseShellExecute = false;
                    p.RedirectStandardOutput = true;
                    p.RedirectStandardError = true;
                }
                if ((mode & CSOUT) == CSOUT)
                {
                    p.UseShellExecute = false;
                    p.RedirectStandardOutput = true;
                    p.RedirectStandardError = true;
                }

                Process proc = Process.Start(p);
                System.Threading.Tasks.Task<string> outTask = null;
                System.Threading.Tasks.Task<string> errTask = null;
                if (((mode & PSOUT) == PSOUT) || ((mode & CSOUT) == CSOUT))
                {
                    // Both streams are drained asynchronously before waiting, so a child that
                    // fills one pipe cannot block while the parent waits for it to exit.
                    outTask = proc.StandardOutput.ReadToEndAsync();
                    errTask = proc.StandardError.ReadToEndAsync();
                }
                if ((mode & PWAIT) == PWAIT)
                {
                    proc.WaitForExit();
                }
                // Reading Result blocks until both streams close, so a capturing call returns only
                // after the child closes its output, even without PWAIT.
                if (((mode & PSOUT) == PSOUT) || ((mode & CSOUT) == CSOUT))
                {
                    m_stdout = outTask.Result;
                    string err = errTask.Result;
                    if (err != "")
                    {
                        m_stdout += "------------\r\n" + err;
                    }
                }
            }
            catch
            {
                // Any exception, such as a missing executable, yields -1; the child's own exit
                // code is never returned.
                errcode = -1;
            }
            return errcode;
        }

    }
}
