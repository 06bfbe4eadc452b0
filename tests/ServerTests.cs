using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using valroVex;
using Xunit;

namespace Tests
{
	// The JCode server as its users run it: solviVex (service) starts belriTro, clients reach valroVex.JCodeRtObject
	// through XdbServer (remote on 127.0.0.1, ports 29410-29419, or in-process).
	public class ServerTests
	{
		/// <summary>
		/// Each column is "name\ttitle", split on the tab.
		/// </summary>
		static readonly string[] Cols = { "login\tログイン", "name\t氏名", "grp\tグループ" };

		internal static string NewDir(string name)
		{
			return TestUtil.NewDir("srvtest-" + name + "-");
		}

		static string MakeHome(string name, int port, string extra)
		{
			string home = NewDir(name);
			string db = Path.Combine(home, "db");
			Directory.CreateDirectory(db);
			TestUtil.WriteServiceEnv(home, extra, port, db, "JCodeDB", "SYS", true);
			return home;
		}

		internal static void CopyPrograms(string dir, params string[] files)
		{
			foreach (string f in files)
			{
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, f), Path.Combine(dir, f), true);
			}
		}

		internal static Process Mono(string dir, string args)
		{
			return Start(dir, "mono", args);
		}

		internal static Process Start(string dir, string file, string args)
		{
			ProcessStartInfo psi = new ProcessStartInfo(file, args);
			psi.WorkingDirectory = dir;
			psi.UseShellExecute = false;
			return Process.Start(psi);
		}

		internal static void Term(Process p)
		{
			// SIGTERM goes through the external kill command so the process can run its own stop
			// handling, which Process.Kill would not allow; the wait is capped at 20 s.
			Process.Start("kill", "-TERM " + p.Id).WaitForExit();
			p.WaitForExit(20000);
		}

		internal static void Kill(Process p)
		{
			if (!p.HasExited)
			{
				p.Kill();
				p.WaitForExit(10000);
			}
		}

		internal static bool Listening(int port)
		{
			try
			{
				using (TcpClient c = new TcpClient())
				{
					c.Connect("127.0.0.1", port);
					return true;
				}
			}
			catch (SocketException)
			{
				// A refused connection means nothing is listening on the port yet, or any longer.
				return false;
			}
		}

		/// <summary>
		/// Polls f every 100 ms up to 150 times (about 15 s) and returns false on timeout, so
		/// callers assert on the result rather than hang.
		/// </summary>
		internal static bool WaitFor(Func<bool> f)
		{
			for (int i = 0; i < 150; i++)
			{
				if (f())
				{
					return true;
				}
				Thread.Sleep(100);
			}
			return false;
		}

		// belriTro listens before its own InitDir/InitXdb calls are through: wait for the database path
		static XdbServer Connect(int port, string db)
		{
			Assert.True(WaitFor(() => Listening(port)));
			XdbServer xs = new XdbServer();
			Assert.True(xs.SOpen("127.0.0.1", port.ToString(), "JCode", "自社コード", "MPS01"));
			// A listening port alone is not enough, because the remote object may still report
			// another database path until its set-up finishes.
			Assert.True(WaitFor(() => xs.GetMyObject(0).GetDbPath() == db));
			return xs;
		}

		static string[][] Rows()
		{
			return new string[][] {
				new string[] { "", "", "D001", "山田太郎", "G1\tG3" },
				new string[] { "", "", "D002", "鈴木花子", "G2" },
				new string[] { "", "", "E003", "佐藤次郎", "G1" } };
		}

		static JCodeRtObject MakeTable(XdbServer xs, string co)
		{
			Assert.True(xs.AddCo(co, "会社"));
			Assert.True(xs.AddTable(co, "user", "ユーザ", Cols));
			JCodeRtObject jro = xs.GetMyObject(0);
			// New rows are numbered from 0 in the order given.
			Assert.Equal(new int[] { 0, 1, 2 }, jro.SaveDatas(co, "user", null, Rows(), ""));
			jro.Commit(co, "user", "");
			return jro;
		}

		static string[][] Paths(string col)
		{
			// A partial paths list always starts with the Upd and ID system columns, so row values
			// go {Upd, ID, col}.
			return new string[][] { new string[] { "Upd", "System", "Sys" }, new string[] { "ID", "System", "Sys" }, new string[] { col, "", "" } };
		}

		/// <summary>
		/// -1 marks a null map, so a failed lookup is never mistaken for an empty match.
		/// </summary>
		static int Count(byte[] map)
		{
			return map == null ? -1 : new quaneTro.ByteFunc().bm_count(map, 0);
		}

		[Fact]
		public void ServiceWritesSettingsStartsBelriTroKeepsRowsAndStopEndsIt()
		{
			// first start: no serviceenv.xml yet (and no belriTro.exe here, so nothing opens port 29345)
			string dir = NewDir("svc");
			CopyPrograms(dir, "solviVex.exe", "valroVex.dll", "quaneTro.dll", "cyviVo.dll");
			// --no-daemon keeps mono-service in the foreground, so this Process is the service
			// itself and Term reaches it.
			Process svc = Start(dir, "mono-service", "--no-daemon -l:" + dir + "/svc.lock solviVex.exe");
			Assert.True(WaitFor(() => File.Exists(Path.Combine(dir, "Log", "solviVex.log"))));
			Term(svc);
			XmlDocument env = new XmlDocument();
			env.Load(Path.Combine(dir, "serviceenv.xml"));
			// With no settings file, the first start writes one with port 29345.
			Assert.Equal("29345", env.SelectSingleNode("/serviceenv/channels/channel/port").InnerText);

			// the channel pointed at a database folder: the service starts belriTro, a client saves rows
			string db = Path.Combine(dir, "db");
			Directory.CreateDirectory(db);
			TestUtil.WriteServiceEnv(dir, "", 29410, db, "JCodeDB", "SYS", true);
			CopyPrograms(dir, "belriTro.exe");
			// a lock file of its own: mono-service refuses to start on a lock file that a TERM during the first start's set-up left behind
			svc = Start(dir, "mono-service", "--no-daemon -l:" + dir + "/svc2.lock solviVex.exe");
			Process bel = null;
			try
			{
				XdbServer xs = Connect(29410, db);
				Assert.Equal("JCodeDB", xs.GetMyObject(0).GetPatDbName());
				MakeTable(xs, "SV");
				// stop: AllLock, then belriTro ends
				Term(svc);
				// Term waits at most 20 s, so this shows the stop finished within that time.
				Assert.True(svc.HasExited);
				Assert.True(WaitFor(() => !Listening(29410)));

				// belriTro alone reads the rows back
				bel = Mono(dir, "belriTro.exe port=29410 db=" + db);
				XdbServer xs2 = Connect(29410, db);
				Assert.True(WaitFor(() => xs2.GetMyObject(0).GetCount("SV", "user", "") == 3));
				Assert.Equal("鈴木花子", xs2.GetMyObject(0).GetData("SV", "user", "login", "D002", "")[3]);
			}
			finally
			{
				if (!svc.HasExited)
				{
					Term(svc);
				}
				if (bel != null)
				{
					Kill(bel);
				}
			}
		}

		[Fact]
		public void LocalOpenKeepsSchemaAndReadsItBack()
		{
			string home = MakeHome("schema", 29411, "<local>1</local>");
			XdbServer xs = new XdbServer();
			Assert.True(xs.LocalOpen(home, "JCode", "自社コード", "MPT01"));
			Assert.Equal("JCode", xs.GetRemoteInfo(0).name);
			Assert.Equal("自社コード", xs.GetRemoteInfo(0).title);
			// -4 before any table exists, 0 once one has been added.
			Assert.Equal(-4, xs.IsInitDb());
			Assert.True(xs.AddCo("SC", "会社"));
			Assert.True(xs.AddTable("SC", "user", "ユーザ", Cols));
			// Duplicate tables and tables under an unknown company are refused.
			Assert.False(xs.AddTable("SC", "user", "ユーザ", Cols));
			Assert.False(xs.AddTable("NO", "user", "ユーザ", Cols));
			Assert.Equal(0, xs.IsInitDb());
			Assert.Equal(new string[] { "Upd", "ID", "login", "name", "grp" }, xs.GetPathInfo("SC", "user", null).Select(p => p[0]).ToArray());
			// Naming one column returns the system columns plus that column only.
			Assert.Equal(new string[] { "Upd", "ID", "grp" }, xs.GetPathInfo("SC", "user", "grp").Select(p => p[0]).ToArray());
			xs.Close();

			XdbServer xs2 = new XdbServer();
			Assert.True(xs2.LocalOpen(home, "JCode", "自社コード", "MPT01"));
			Assert.Equal(new string[] { "SC\tuser" }, xs2.GetMyObject(0).GetCoTables());
			xs2.Close();
		}

		[Fact]
		public void SaveCommitAndCancelOverSingleCallRemoting()
		{
			string home = MakeHome("save", 29412, "");
			CopyPrograms(home, "belriTro.exe", "valroVex.dll", "quaneTro.dll", "cyviVo.dll");
			Process bel = Mono(home, "belriTro.exe port=29412 db=" + Path.Combine(home, "db"));
			try
			{
				XdbServer xs = Connect(29412, Path.Combine(home, "db"));
				JCodeRtObject jro = MakeTable(xs, "SA");

				// a row saved with a partial paths list keeps its other columns
				Assert.Equal(new int[] { 1 }, jro.SaveDatas("SA", "user", Paths("name"), new string[][] { new string[] { "", "1", "鈴木一郎" } }, ""));
				jro.Commit("SA", "user", "");
				Assert.Equal(new string[] { "", "1", "D002", "鈴木一郎", "G2" }, jro.GetData("SA", "user", "login", "D002", ""));
				Assert.Equal("D002", jro.GetData("SA", "user", "name", "鈴木一郎", "")[2]);
				Assert.Null(jro.GetData("SA", "user", "name", "鈴木花子", ""));

				// cancelled adds and updates are not written by the next commit
				Assert.Equal(3, jro.SaveData("SA", "user", new string[] { "", "", "F004", "高橋", "G4" }, ""));
				// ID "0" updates the existing D001 row instead of adding one.
				jro.SaveData("SA", "user", new string[] { "", "0", "D001", "取消", "G1" }, "");
				jro.CancelCommit("SA", "user", "");
				jro.Commit("SA", "user", "");
				Assert.Equal(3, jro.GetCount("SA", "user", ""));
				Assert.Null(jro.GetData("SA", "user", "login", "F004", ""));
				Assert.Equal("山田太郎", jro.GetData("SA", "user", "login", "D001", "")[3]);

				// two rows added before one commit get the ids that commit gives them
				Assert.Equal(3, jro.SaveData("SA", "user", new string[] { "", "", "F004", "高橋", "G4" }, ""));
				Assert.Equal(4, jro.SaveData("SA", "user", new string[] { "", "", "G005", "田中", "G4" }, ""));
				jro.Commit("SA", "user", "");
				// Field 1 is the ID; the second row added before the commit gets 4.
				Assert.Equal("4", jro.GetData("SA", "user", "login", "G005", "")[1]);
			}
			finally
			{
				Kill(bel);
			}
		}

		[Fact]
		public void KiteisAreKeptPerGtype()
		{
			string home = MakeHome("kitei", 29430, "<local>1</local>");
			XdbServer xs = new XdbServer();
			Assert.True(xs.LocalOpen(home, "JCode", "自社コード", "MPT01"));
			try
			{
				Assert.True(xs.AddCo("KT", "会社"));
				Assert.True(xs.AddTable("KT", "user", "ユーザ", Cols));
				JCodeRtObject jro = xs.GetMyObject(0);
				jro.SaveJCodeKiteis("KT", "user", "G", new string[][] { new string[] { "grp", "G1\tG2" }, new string[] { "name", "" } }, "");
				string[][] k = jro.GetJCodeKiteis("KT", "user", "G", "");
				Assert.Equal(new string[] { "grp", "G1\tG2" }, k[0]);
				// An empty value is read back as null.
				Assert.Equal(new string[] { "name", null }, k[1]);
				// Another gtype sees none of the values saved under "G".
				Assert.Null(jro.GetJCodeKiteis("KT", "user", "", "")[0][1]);
			}
			finally
			{
				xs.Close();
			}
		}

		[Fact]
		public void SearchFindsRowsByKeysMapsRangesAndWildcards()
		{
			string home = MakeHome("search", 29413, "");
			XdbServer xs = new XdbServer();
			Assert.True(xs.Create(home, Path.Combine(home, "db"), 29413, "localhost", "JCode", "自社コード", "MPT01"));
			JCodeRtObject jro = MakeTable(xs, "SE");
			try
			{
				Assert.Equal("E003", jro.GetData("SE", "user", "name", "佐藤次郎", "")[2]);
				Assert.Null(jro.GetData("SE", "user", "login", "X999", ""));
				// Mode 0 matches rows with any of the tab-separated keys: G1 or G2 gives all 3
				// rows.
				Assert.Equal(3, jro.GetDatas("SE", "user", null, "grp", "G1\tG2", 0, 100, "").Length);
				// Mode 1 needs every key: only D001 has both G1 and G3.
				string[][] and = jro.GetDatas("SE", "user", null, "grp", "G1\tG3", 1, 100, "");
				Assert.Equal("D001", and.Single()[2]);
				string[][] byname = jro.GetDatas("SE", "user", Paths("name"), "grp", "G1", 0, 100, "");
				Assert.Equal(new string[] { "山田太郎", "佐藤次郎" }, byname.Select(r => r[2]).ToArray());

				Assert.Equal(2, Count(jro.GetMap("SE", "user", "login", "D001\tE003", 0, "")));
				Assert.Equal(1, Count(jro.GetMap("SE", "user", "grp", "G1\tG3", 1, "")));
				// Mode 2 takes the two keys as a range: D000..D999 and D001..D002 both give 2
				// rows.
				Assert.Equal(2, Count(jro.GetMap("SE", "user", "login", "D000\tD999", 2, "")));
				Assert.Equal(2, Count(jro.GetMap("SE", "user", "login", "D001\tD002", 2, "")));
				// With these rows, mode 3 on E000 finds only E003 and mode 4 on D999 finds D001
				// and D002.
				Assert.Equal(1, Count(jro.GetMap("SE", "user", "login", "E000", 3, "")));
				Assert.Equal(2, Count(jro.GetMap("SE", "user", "login", "D999", 4, "")));
				// A trailing * matches by prefix.
				byte[] map = jro.GetMap("SE", "user", "login", "D00*", 0, "");
				Assert.Equal(new string[] { "D001", "D002" }, jro.GetDatasByMap("SE", "user", map, 100, "").Select(r => r[2]).ToArray());
				Assert.Equal(new string[] { "鈴木花子" }, jro.GetDatasByMap("SE", "user", jro.GetMap("SE", "user", "name", "鈴木*", 0, ""), 100, "").Select(r => r[3]).ToArray());

				string[][] all = jro.GetAllDatas("SE", "user", Paths("grp"), 100, "");
				// Rows come back in ID order, and several values stay tab-joined in one field.
				Assert.Equal(new string[] { "G1\tG3", "G2", "G1" }, all.Select(r => r[2]).ToArray());
			}
			finally
			{
				xs.Close();
			}
		}

		[Fact]
		public void ContractCheckRefusesCallsWithoutAValidToken()
		{
			string home = MakeHome("contract", 29414, "");
			string db = Path.Combine(home, "db");
			XdbServer xs = new XdbServer();
			Assert.True(xs.LocalOpen(home, "JCode", "自社コード", "MPT01"));
			Assert.True(xs.AddCo("Contract", "契約"));
			Assert.True(xs.AddTable("Contract", "main", "契約", new string[] { "number\t番号", "passwd\tパスワード" }));
			JCodeRtObject jro = xs.GetMyObject(0);
			// Without an administrator in serviceenv.xml, no token is needed.
			Assert.True(jro.IsContactInfo() == false);
			Assert.Equal(0, jro.SaveData("Contract", "main", new string[] { "", "", "C001", "pw1" }, ""));
			jro.Commit("Contract", "main", "");
			xs.Close();

			// with an administrator set in serviceenv.xml, calls need the token SetContactInfo hands out
			TestUtil.WriteServiceEnv(home, "<adm>C001</adm>", 29414, db, "JCodeDB", "SYS", true);
			XdbServer xs2 = new XdbServer();
			Assert.True(xs2.LocalOpen(home, "JCode", "自社コード", "MPT01"));
			JCodeRtObject jro2 = xs2.GetMyObject(0);
			try
			{
				Assert.True(jro2.IsContactInfo());
				// A wrong password or an unknown number gives the empty token; with it, reads
				// return null and counts and saves return -1.
				Assert.Equal("", jro2.SetContactInfo("C001", "wrong"));
				Assert.Equal("", jro2.SetContactInfo("C999", "pw1"));
				Assert.Null(jro2.GetData("Contract", "main", "number", "C001", ""));
				Assert.Equal(-1, jro2.SaveData("Contract", "main", new string[] { "", "", "C002", "pw2" }, ""));
				Assert.Equal(-1, jro2.GetCount("Contract", "main", ""));
			}
			finally
			{
				xs2.Close();
			}
		}

		[Fact]
		public void MailLogAndUserProfileAreKeptPerUser()
		{
			string home = NewDir("mail");
			JCodeRtObject jro = new JCodeRtObject();
			jro.InitDir(home, 29415, "MPT01");
			// MaxSave 2 caps how many entries u1's received-mail log keeps.
			jro.WriteUserProfileInt("u1", "RecMail", "MaxSave", 2);
			Assert.Equal(2, jro.GetUserProfileInt("u1", "RecMail", "MaxSave", 50));
			// A user with nothing written gets the default passed in.
			Assert.Equal(50, jro.GetUserProfileInt("u2", "RecMail", "MaxSave", 50));

			for (int i = 1; i <= 3; i++)
			{
				Assert.True(jro.SaveRecMailLog("件名" + i, "本文" + i, "u1", "from@example.jp", "u2", "k" + i + ".eml", "特開2004-000001\t特開2004-000002"));
			}
			// u1 keeps its last two, u2 all three
			string[] u1 = jro.GetRecMailLog("u1");
			Assert.Equal(2, u1.Length);
			Assert.Equal(new string[] { "k2.eml", "from@example.jp" }, u1[0].Split('\t').Take(2).ToArray());
			string[] f = u1[1].Split('\t');
			// The tab-separated numbers come back comma-joined in field 5.
			Assert.Equal(new string[] { "u1", "u2", "特開2004-000001,特開2004-000002", "件名3" }, new string[] { f[3], f[4], f[5], f[6] });
			Assert.Equal(3, jro.GetRecMailLog("u2").Length);
			Assert.Equal("本文3", jro.GetRecMailLogBody("u1", "k3.eml"));
			// An entry dropped by the cap loses its body too, which reads back as "".
			Assert.Equal("", jro.GetRecMailLogBody("u1", "k1.eml"));
			Assert.Equal("本文1", jro.GetRecMailLogBody("u2", "k1.eml"));

			jro.DeleteRecMailLog("u1", "k2.eml");
			Assert.Equal("k3.eml", jro.GetRecMailLog("u1").Single().Split('\t')[0]);
			Assert.Equal("", jro.GetRecMailLogBody("u1", "k2.eml"));
			// A user with no log gets null, not an empty array.
			Assert.Null(jro.GetRecMailLog("u3"));
		}

		[Fact]
		public void TohInfoIsSavedAndLeftUnregistered()
		{
			string home = NewDir("toh");
			JCodeRtObject jro = new JCodeRtObject();
			jro.InitDir(home, 29416, "MPS01");
			string[] info = jro.GetTohInfo("");
			// Nothing saved yet reads as three empty tab-separated fields.
			Assert.Equal("\t\t", info[0]);
			Assert.Contains("belriTro.exe", info[3]);

			Assert.True(jro.SaveTohInfo(new string[] { "MPS01\tSN0001\tABCDEFGHIJ", "", "\t" }, ""));
			// Saving the info does not register the application.
			Assert.False(new zenvatroAppInfo("MPS01", home, 1).IsAppInfo());
			// Running InitDir again reads the saved info back from the directory.
			jro.InitDir(home, 29416, "MPS01");
			Assert.Equal("MPS01\tSN0001\tABCDEFGHIJ", jro.GetTohInfo("")[0]);
			// An entry with too few fields is refused.
			Assert.False(jro.SaveTohInfo(new string[] { "MPS01\tSN0001" }, ""));
		}
	}
}
