using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.IO;
using System.Drawing.Imaging;
using System.Windows.Forms;


namespace quaneTro
{
    public class ProcUtil
    {
        public int PWAIT = 0x01;
        public int PTHRO = 0x02;
        public int PSOUT = 0x04;
        public int CSOUT = 0x08;

        public String m_stdout = "";

        /// <summary>
        /// 制御文字を考慮してコマンドのスプリットを行う。
        /// </summary>
        /// <param name="cmdline"></param>
        /// <returns></returns>
        public ProcessStartInfo CmdSplit(string cmdline)
        {
            ProcessStartInfo proc = null;
            char[] ctmp = cmdline.ToCharArray();

            string item = "";
            int flg = 0;

            for (int ix = 0; ix < ctmp.Length; ix++)
            {
                if (flg == 0)
                {
                    if (ctmp[ix] == ' ')
                    {
                        if (item != "")
                        {
                            if (proc == null)
                            {
                                proc = new ProcessStartInfo();
                                proc.FileName = item;
                            }
                            else
                            {
                                if (proc.Arguments != "")
                                    proc.Arguments += " ";

                                proc.Arguments += item;
                            }
                            item = "";
                        }
                    }
                    else
                    {
                        if (ctmp[ix] == '\"')
                            flg = 1;
                        else
                            item += ctmp[ix];
                    }
                }
                else
                {
                    if (ctmp[ix] == '\"')
                        flg = 0;
                    else
                        item += ctmp[ix];
                }
            }

            if (item != "")
            {
                if (proc == null)
                {
                    proc = new ProcessStartInfo();
                    proc.FileName = item;
                }
                else
                {
                    if (proc.Arguments != "")
                        proc.Arguments += " ";

                    proc.Arguments += item;
                }

            }

            return proc;
        }


        /// <summary>
        /// 外部プログラムの実行。
        /// </summary>
        /// <param name="cmdline">コマンドラインを実行</param>
        /// <param name="mode">0x01:終了まで待つ</param>
        /// <returns></returns>
        public int ExeProcess(string cmdline,int mode)
        {
            m_stdout = "";
            int prv = 0;
            try
            {
                ProcessStartInfo proc = CmdSplit(cmdline);
                if ((mode & PSOUT) == PSOUT)
                {
                    proc.CreateNoWindow = true;
                    proc.UseShellExecute = false;
                    proc.RedirectStandardOutput = true;
                    proc.RedirectStandardError = true;
                }
                if ((mode & CSOUT) == CSOUT)
                {
                    proc.UseShellExecute = false;
                    proc.RedirectStandardOutput = true;
                    proc.RedirectStandardError = true;
                }
                
                Process rp = Process.Start(proc);
                System.Threading.Tasks.Task<string> otask = null;
                System.Threading.Tasks.Task<string> etask = null;
                if ((mode & PSOUT) == PSOUT || (mode & CSOUT) == CSOUT)
                {
                    otask = rp.StandardOutput.ReadToEndAsync();
                    etask = rp.StandardError.ReadToEndAsync();
                }
                if ((mode & PWAIT) == PWAIT)
                {
                    rp.WaitForExit();
                }
                if ((mode & PSOUT) == PSOUT || (mode & CSOUT) == CSOUT)
                {

                    m_stdout = otask.Result;
                    string eout = etask.Result;
                    if (eout != "")
                    {
                        m_stdout = m_stdout +
                            "------------\r\n" +
                            eout;
                    }
                }
                    
            }
            catch
            {
                prv = -1;
            }
            return prv;
        }

        /// <summary>
        /// 外部プログラムの実行。
        /// </summary>
        /// <param name="cmd">実行プログラム名</param>
        /// <param name="param">実行プログラムパラメータ</param>
        /// <param name="mode">0x01:終了まで待つ</param>
        /// <returns></returns>
        public int ExeProcess(string cmd, string param, int mode)
        {
            int prv = ExeProcess(cmd, param, "", mode);
            return prv;

        }
        /// <summary>
        /// 外部プログラムの実行。
        /// </summary>
        /// <param name="cmd">実行プログラム名</param>
        /// <param name="param">実行プログラムパラメータ</param>
        /// <param name="work">作業フォルダ</param>
        /// <param name="mode">0x01:終了まで待つ</param>
        /// <returns></returns>
        public int ExeProcess(string cmd, string param,string work, int mode)
        {
            m_stdout = "";
            int prv = 0;
            try
            {
                ProcessStartInfo proc = new ProcessStartInfo();
                proc.FileName = cmd;
                proc.Arguments = param;
                if (work != "")
                {
                    proc.WorkingDirectory = work;
                }
                if ((mode & PSOUT) == PSOUT)
                {
                    proc.CreateNoWindow = true;
                    proc.UseShellExecute = false;
                    proc.RedirectStandardOutput = true;
                    proc.RedirectStandardError = true;
                }
                if ((mode & CSOUT) == CSOUT)
                {
                    proc.UseShellExecute = false;
                    proc.RedirectStandardOutput = true;
                    proc.RedirectStandardError = true;
                }

                Process rp = Process.Start(proc);
                System.Threading.Tasks.Task<string> otask = null;
                System.Threading.Tasks.Task<string> etask = null;
                if ((mode & PSOUT) == PSOUT || (mode & CSOUT) == CSOUT)
                {
                    otask = rp.StandardOutput.ReadToEndAsync();
                    etask = rp.StandardError.ReadToEndAsync();
                }
                if ((mode & PWAIT) == PWAIT)
                {
                    rp.WaitForExit();
                }
                if ((mode & PSOUT) == PSOUT || (mode & CSOUT) == CSOUT)
                {

                    m_stdout = otask.Result;
                    string eout = etask.Result;
                    if (eout != "")
                    {
                        m_stdout = m_stdout +
                            "------------\r\n" +
                            eout;
                    }
                }

            }
            catch
            {
                prv = -1;
            }

            return prv;
        }

        /// <summary>
        /// DOSのコマンドを実行する
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public string ExeCommand(string cmd)
        {

            string rs = ExeCommand(cmd, PWAIT);
            return rs;
        }

        public string ExeCommand(string cmd, int mode)
        {
            ProcessStartInfo proc = new ProcessStartInfo();
            proc.FileName = System.Environment.GetEnvironmentVariable("ComSpec");
            proc.RedirectStandardInput = false;
            proc.RedirectStandardOutput = true;
            proc.UseShellExecute = false;
            proc.CreateNoWindow = true;
            proc.Arguments = "/c " + cmd;
            Process rp = Process.Start(proc);

            string strData = "";
            if ((mode & PWAIT) == PWAIT)
            {
                strData = rp.StandardOutput.ReadToEnd();
                rp.WaitForExit();
            }
            return strData;
        }
        /// <summary>
        /// プロセスを名前で終了させる
        /// </summary>
        /// <param name="pname"></param>
        public void StopProcess(string pname)
        {
            System.Diagnostics.Process[] plist = System.Diagnostics.Process.GetProcessesByName(pname);
            if (plist != null)
            {
                for (int ix = 0; ix < plist.Length; ix++)
                {
                    plist[ix].CloseMainWindow();
                }
            }
        }

        /// <summary>
        /// サービスを開始する。
        /// </summary>
        /// <param name="sname">サービス名</param>
        public bool StartService(string sname)
        {
            bool rs = true;
            try
            {
                ServiceController serv = new ServiceController(sname);
                if (serv.Status == ServiceControllerStatus.Stopped)
                {
                    serv.Start();
                }
                serv.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 30));
            }
            catch
            {
                rs = false;
            }
            return rs;

        }

        /// <summary>
        /// サービスを停止する
        /// </summary>
        /// <param name="sname">サービス名</param>
        public bool StopService(string sname)
        {
            bool rs = true;
            try
            {
                ServiceController serv = new ServiceController(sname);
                if (serv.Status == ServiceControllerStatus.Running)
                {
                    serv.Stop();
                }
                serv.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 30));
            }
            catch
            {
                rs = false;
            }
            return rs;
        }
        /// <summary>
        /// サービスが存在しているかチェックを行うメソッド
        /// </summary>
        /// <param name="sname">サービス名:名称</param>
        /// <returns>false:存在しない true:存在する</returns>
        public bool IsService(string sname)
        {
            System.ServiceProcess.ServiceController[] serv = ServiceController.GetServices();
            if (serv != null)
            {
                for (int ix = 0; ix < serv.Length; ix++)
                {
                    if (serv[ix].ServiceName == sname)
                    {
                        return true;
                    }
                }
            }
            return false;

        }
        /// <summary>
        /// 指定したサービスを返す
        /// </summary>
        /// <param name="sname"></param>
        /// <returns></returns>
        public ServiceController GetService(string sname)
        {
            ServiceController[] serv = ServiceController.GetServices();
            if (serv != null)
            {
                for (int ix = 0; ix < serv.Length; ix++)
                {
                    if (serv[ix].ServiceName == sname)
                    {
                        return serv[ix];
                    }
                }
            }
            return null;

        }

        /// <summary>
        /// 起動しているプロセスの実行パスを取得する
        /// </summary>
        /// <param name="pname"></param>
        /// <returns></returns>
        public string GetExeFullPath(string pname)
        {
            System.Diagnostics.Process[] plist = System.Diagnostics.Process.GetProcessesByName(pname);
           
            if (plist != null)
            {
                if (plist.Length > 0)
                {
                    System.IO.FileInfo aa = new System.IO.FileInfo(plist[0].MainModule.FileName);
                    return aa.DirectoryName;
                }
            }
            return "";
        }

    }
    }
