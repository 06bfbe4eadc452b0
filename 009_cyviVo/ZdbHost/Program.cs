using System;
using System.IO;
using quaneTro;
using cyviVo;

namespace ZdbHost
{
	/// <summary>
	/// 公報全文検索サーバー: cyviVo.ZRtObject を tcp://host:port/ZRtObject で公開する
	/// (valroVex.ZdbClass から ZdbServer.Open が zconnectzserver.xml の host, port で接続する)
	/// idx, db はカレントフォルダの zserviceenv.xml の channel[port] から読む
	/// </summary>
	class Program
	{
		private static string m_lname = "";

		private static void WriteLog(string msg)
		{
			StringUtil su = new StringUtil();
			su.AddFileString(m_lname, System.DateTime.Now.ToString() + "\t" + msg + "\r\n");
		}

		private static void Main(string[] args)
		{
			string homeDir = Directory.GetCurrentDirectory();
			int port = -1;

			// Only arguments written exactly as port=N are read. A later one overrides an earlier
			// one, and a non-numeric N throws before any log file exists.
			for (int i = 0; i < args.Length; i++)
			{
				string[] p = args[i].Split('=');
				if (p.Length == 2 && p[0] == "port")
				{
					port = Convert.ToInt32(p[1]);
				}
			}

			if (!Directory.Exists(homeDir + "\\Log"))
			{
				Directory.CreateDirectory(homeDir + "\\Log");
			}
			// The log name uses the port even when none was given, so a missing port only yields a
			// ZdbHost--1.log path and the process then ends without serving.
			m_lname = homeDir + "\\Log\\ZdbHost-" + port.ToString() + ".log";

			if (port != -1)
			{
				ZdbServer zs = new ZdbServer();
				string[] rc = zs.GetLocalIdxDn(homeDir, port);
				if (rc == null)
				{
					WriteLog("zserviceenv.xml にこのポートのチャンネルがありません。");
					return;
				}
				ZRtObject obj = new ZRtObject();
				obj.InitDir(homeDir, "WIS01");
				obj.InitZdb(port, rc[0], rc[1]);
				try
				{
					System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider ser =
						new System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider();
					// Low limits which types the binary formatter will deserialize from client
					// messages.
					ser.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;

					System.Collections.Hashtable prop = new System.Collections.Hashtable();
					prop.Add("port", port);
					prop.Add("name", "");
					prop.Add("secure", true);

					System.Runtime.Remoting.Channels.Tcp.TcpChannel ch = new System.Runtime.Remoting.Channels.Tcp.TcpChannel(
						prop, null, ser);

					System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(ch, false);
					// With SingleCall, each remote call is served by a new ZRtObject instance.
					System.Runtime.Remoting.RemotingConfiguration.RegisterWellKnownServiceType(
						typeof(ZRtObject), "ZRtObject", System.Runtime.Remoting.WellKnownObjectMode.SingleCall);
				}
				catch (System.Net.Sockets.SocketException)
				{
					WriteLog("ソケットエラーです。ポートＮｏが既に使用されている可能性があります。");
					return;
				}

				object obj2 = new object();
				lock (obj2)
				{
					// obj2 is local and never pulsed, so this wait does not return.
					System.Threading.Monitor.Wait(obj2); //処理終了を防ぎ、常駐状態になる
				}
			}
		}
	}
}
