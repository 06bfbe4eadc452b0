/*
 * Starts a resident service process driven by port= and db= arguments, logging to a per-port file
 * under Log in the current directory. A mode read from serviceenv.xml selects the setup. Mode 0
 * publishes valroVex.JCodeRtObject on a .NET Remoting TCP channel at that port and initializes it
 * through a proxy. Mode 1 creates and initializes a local instance. Any other mode exits, and
 * otherwise the main thread then blocks so the process stays resident.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace belriTro
{
    class Program
    {
        /// <summary>
        /// Holds the log directory path at first, then the log file path once arguments are parsed;
        /// WriteLog writes to whatever it holds at the time.
        /// </summary>
        private static string m_lname = "";
        private static quaneTro.Profile m_util = new quaneTro.Profile("belriTro");

        /// <summary>
        /// Prefixes the message with the local time and a tab, ends it with CRLF, and appends it
        /// through AddFileString.
        /// </summary>
        private static void WriteLog(string fname, string msg)
        {
            string date = System.DateTime.Now.ToString();
            AddFileString(fname, date + "\t" + msg  + "\r\n");
        }

        /// <summary>
        /// 後方にダイレクトに文字列を書き込む
        /// </summary>
        private static bool AddFileString(string fname, string data)
        {
            FileStream fs;
            bool ret = false;
            System.Text.Encoding sjisEnc = System.Text.Encoding.GetEncoding("SHIFT-JIS");

            // Append mode creates the file if it is missing and places every write at its end.
            fs = new FileStream(fname, FileMode.Append, FileAccess.Write);
            if (fs != null)
            {
                byte[] b = sjisEnc.GetBytes(data);
                fs.Write(b, 0, b.Length);
                fs.Close();
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Returns the integer in /serviceenv/local of hdir\serviceenv.xml, 0 when that node is
        /// absent, and -1 (after logging) when loading fails or the text is not a number.
        /// </summary>
        private static int GetLocal(string hdir)
        {
            int local = 0;

            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.Load(hdir + "\\serviceenv.xml");

                System.Xml.XmlNode node = doc.SelectSingleNode("/serviceenv/local");
                if (node != null)
                {
                    local = Convert.ToInt32(node.InnerText);
                }
            }
            catch
            {
                WriteLog(m_lname, "serviceenv.xml のオープンに失敗しました。");
                return -1;
            }

            return local;
        }

        private static void Main(string[] args)
        {
            string homeDir = Directory.GetCurrentDirectory();
            int port = -1;
            string xdb = "";

            m_lname = homeDir + "\\Log";
            if (!Directory.Exists(m_lname))
            {
                Directory.CreateDirectory(m_lname);
            }

            // Only arguments that split into exactly two parts count, so "db=a=b" is ignored. A
            // later duplicate overrides an earlier one, and a non-numeric port throws uncaught.
            for (int i=0; i<args.Length; i++)
            {
                string[] p = args[i].Split('=');
                if (p.Length == 2)
                {
                    if (p[0] == "port")
                    {
                        port = Convert.ToInt32(p[1]);
                    }
                    else if (p[0] == "db")
                    {
                        xdb = p[1];
                    }
                    else if (p[0] == "name")
                    {
                    }
                }
            }

            // For example, port=5000 gives Log\belriTro-5000.log.
            m_lname = homeDir + "\\Log\\belriTro-" + port.ToString() + ".log";

            // Without a port argument nothing is started and Main returns.
            if (port != -1)
            {
                int type = GetLocal(homeDir);
                if (type == 0)
                {
                    try
                    {
                        System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider ser = 
                            new System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider();
                        // Low restricts remoting deserialization to the basic type set.
                        ser.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;

                        System.Collections.Hashtable prop = new System.Collections.Hashtable();
                        prop.Add("port", port);
                        prop.Add("name", "");
                        prop.Add("secure", true);

                        System.Runtime.Remoting.Channels.Tcp.TcpChannel ch = new System.Runtime.Remoting.Channels.Tcp.TcpChannel(
                            prop, null, ser);

                        System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(ch, false);
                        // SingleCall makes the server create a new object for each incoming call.
                        System.Runtime.Remoting.RemotingConfiguration.RegisterWellKnownServiceType(
                            typeof(valroVex.JCodeRtObject), "JCodeRtObject", System.Runtime.Remoting.WellKnownObjectMode.SingleCall);

                        // GetObject builds a proxy for the URL; a missing server surfaces only
                        // when a method is called.
                        valroVex.JCodeRtObject obj = (valroVex.JCodeRtObject)Activator.GetObject(
                            typeof(valroVex.JCodeRtObject), "tcp://localhost:" + port.ToString() + "/JCodeRtObject");
                        if (obj == null)
                        {
                            WriteLog(m_lname, "リモートオブジェクトが見つかりません");
                            return;
                        }
                        obj.InitDir(homeDir, port, "WIS01");
                        obj.InitXdb(xdb);
                    }
                    catch (System.Net.Sockets.SocketException)
                    {
                        WriteLog(m_lname, "ソケットエラーです。ポートＮｏが既に使用されている可能性があります。");
                        return;
                    }
                }
                else if (type == 1)
                {
                    // Local mode uses an in-process instance with no channel.
                    valroVex.JCodeRtObject obj = new valroVex.JCodeRtObject();
                    obj.InitDir(homeDir, port, "WIS01");
                    obj.InitXdb(xdb);
                }
                else
                {
                    return;
                }

                // The lock object is local and never pulsed, so Wait keeps Main from returning.
                object obj2 = new object();
                lock (obj2)
                {
                    System.Threading.Monitor.Wait(obj2); //処理終了を防ぎ、常駐状態になる
                }
            }
        }
    }
}
