/*
 * Runs as a Windows service that reads channel definitions from serviceenv.xml next to the
 * executable and starts one hidden belriTro.exe for each channel that has a port. If that file
 * does not exist, it first writes a default with one channel. Each started process is kept with
 * its port in the ar list. On stop or system shutdown, StopFunc gets a host from myuJCInit.xml,
 * locks the server on each recorded port through a valroVex connection, and then kills the
 * process. StartService must run first because it sets m_cdir, which the log path and the host
 * lookup depend on.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.Text;

using System.IO;
using System.Xml;

namespace solviVex
{
    public class Service1 : ServiceBase
    {
        private IContainer components;
        public string m_cdir = "";
        private ArrayList ar = new ArrayList();

        public Service1()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// ファイルに対して文字列を追加する。
        /// </summary>
        /// <param name="fname">ファイル名。</param>
        /// <param name="data">追加する文字列。</param>
        /// <returns>成功したらtrue。</returns>
        public bool AddFileString(String fname, String data)
        {
            bool retf = false;
            // The text is written as Shift-JIS bytes. FileMode.Append creates the file if it is
            // missing and positions writes at its end.
            Encoding enc = Encoding.GetEncoding("SHIFT-JIS");
            FileStream fs = new FileStream(fname, FileMode.Append, FileAccess.Write);
            if (fs != null)
            {
                byte[] buf = enc.GetBytes(data);
                fs.Write(buf, 0, buf.Length);
                fs.Close();
                retf = true;
            }
            return retf;
        }

        /// <summary>
        /// Log出力
        /// </summary>
        /// <param name="msg">出力する文字列</param>
        public void WriteLog(String msg)
        {
            // Each entry is the local time in current-culture format, a tab, the message and CRLF.
            // This relies on m_cdir having been set by StartService.
            string tm = DateTime.Now.ToString();
            AddFileString(m_cdir + @"\Log\solviVex.log", tm + "\t" + msg + "\r\n");
        }

        protected override void OnStart(string[] args)
        {
            StartService();
        }

        /// <summary>
        /// ノードの値の取得
        /// </summary>
        /// <param name="pNode">取得するNode</param>
        /// <param name="tag">取得する値のタグ名</param>
        /// <returns>タグの値</returns>
        public string GetInnerText(XmlNode pNode, string tag, string def)
        {
            // Returns def when pNode is null or when tag, used as an XPath relative to pNode,
            // selects nothing. For example, "port" yields the text of the first child <port>.
            string sval = def;
            if (pNode != null)
            {
                XmlNode hostNode = pNode.SelectSingleNode(tag);
                if (hostNode != null)
                {
                    sval = hostNode.InnerText;
                }
            }
            return sval;
        }

        /// <summary>
        /// サーバー起動のための関数
        /// </summary>
        public void StartService()
        {
            System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            // The folder of the first module's file is used so that config and log paths sit
            // beside the executable whatever the current directory is.
            System.Reflection.Module myModule = myAssembly.GetModules()[0];
            m_cdir = Path.GetDirectoryName(myModule.FullyQualifiedName);
            String logdir = m_cdir + @"\Log";
            if (!Directory.Exists(logdir)) Directory.CreateDirectory(logdir);

            String filename = m_cdir + @"\serviceenv.xml";
            // The default file holds one SYS channel with port 29345 and empty db and name.
            if (!File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?>" +
                    "<serviceenv>" +
                        "<channels>" +
                            "<channel>" +
                                "<port>29345</port>" +
                                "<db/>" +
                                "<name/>" +
                                "<title/>" +
                                "<type>SYS</type>" +
                            "</channel>" +
                        "</channels>" +
                    "</serviceenv>");
                doc.Save(filename);
            }
            if (File.Exists(filename))
            {
                XmlDocument doc=new XmlDocument ();
                doc.Load(filename);
                XmlNode envNode = doc.SelectSingleNode("serviceenv/channels");
                // The loaded file must contain serviceenv/channels. Child nodes without a <port>
                // element, such as comments, give "" and are skipped.
                for (int ii = 0; ii < envNode.ChildNodes.Count;ii++ )
                {
                    string sport = GetInnerText(envNode.ChildNodes[ii], "port", "");
                    string sdb = GetInnerText(envNode.ChildNodes[ii], "db" , "");
                    string sname = GetInnerText(envNode.ChildNodes[ii], "name", "");
                    // For the default file the arguments are "port=29345 db= name=".
                    if (sport != "")
                    {
                        try
                        {
                            PortInfo pi = new PortInfo();
                            pi.port = sport;
                            pi.myProcess = new Process();
                            pi.myProcess.StartInfo.FileName = "belriTro.exe";
                            pi.myProcess.StartInfo.Arguments =
                                "port=" + sport +
                                " db=" + sdb +
                                " name=" + sname;
                            // The working directory is set to m_cdir so that the child process
                            // runs in the executable's folder.
                            pi.myProcess.StartInfo.WorkingDirectory = m_cdir;
                            pi.myProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                            pi.myProcess.Start();
                            // Only processes that started are recorded, so StopFunc visits only
                            // these.
                            ar.Add(pi);
                        }
                        catch
                        {
                            // A failure on one channel is logged and the loop goes on with the
                            // next channel.
                            WriteLog("belriTroの起動に失敗しました。");
                        }
                    }
                }
            }
            else
            {
                WriteLog("serviceenv.xmlの読み込みに失敗しました。");
            }
        }

        /// <summary>
        /// ローカルホストのIPアドレスを取得する
        /// </summary>
        public string GetLocalHost()
        {
            // Falls back to "localhost" when the file or its /top/Profile/Connect/Host node is
            // missing.
            string retsthost = "localhost";
            string filename = m_cdir + @"\myuJCInit.xml";
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XmlNode pNode = doc.SelectSingleNode("/top/Profile/Connect/Host");
                if (pNode != null)
                {
                    retsthost = pNode.InnerText;
                }
            }
            return retsthost;
        }

        /// <summary>
        /// サーバーをロックする
        /// </summary>
        public void LockServer(string host, string port)
        {
            valroVex.XdbServer mySv = new valroVex.XdbServer();
            // Only when SOpen returns true is AllLock called, on the object at index 0. Otherwise
            // the method does nothing.
            if (mySv.SOpen(host, port, "JCodeDB", "自社コード", "MPS01") == true)
            {
                valroVex.JCodeRtObject jroj = mySv.GetMyObject(0);
                if (jroj != null)
                {
                    jroj.AllLock();
                }
            }
        }

        /// <summary>
        /// サーバー終了のための関数
        /// </summary>
        public void StopFunc()
        {
            string hostadr = GetLocalHost();
            // For each recorded process, the server is locked before the process is killed. Each
            // step has its own empty catch, so a failed lock does not prevent the kill, and one
            // failed entry does not stop the later ones.
            for (int ii = 0; ii < ar.Count; ii++)
            {
                PortInfo pi=(PortInfo)ar[ii];
                try
                {
                    LockServer(hostadr, pi.port);
                }
                catch
                {
                }
                try
                {
                    pi.myProcess.Kill();
                }
                catch
                {
                }
            }
        }

        protected override void OnStop()
        {
            StopFunc();
        }

        /// <summary>
        /// This is called because InitializeComponent sets CanShutdown. It runs the same shutdown
        /// sequence as OnStop.
        /// </summary>
        protected override void OnShutdown()
        {
            StopFunc();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.CanShutdown = true;
            this.ServiceName = "Service1";
        }

        /// <summary>
        /// Pairs the port string passed to belriTro.exe with its Process, so StopFunc can reach
        /// both.
        /// </summary>
        public class PortInfo
        {
            public String port = "";
            public Process myProcess;
        }
    }
}
