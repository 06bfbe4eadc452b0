// Stand-in for the IPDL web site (特許電子図書館, closed in 2015), served on 127.0.0.1 with HttpListener.
// It has the pages calriRio's IPDL script (Ipdl.xml) walks: the text search form (kinds of document,
// key lines by key type, hit count, hit list), the document page (frames with the gazette text and its
// figures) and the number inquiry page. It answers from a folder of documents (IpdlDocs/<id>/doc.xml and
// its NNNNNN.gif figures) by matching the query against them.
//   IpdlSite.exe [port (29560)] [documents folder (IpdlDocs beside the exe)]
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;

namespace IpdlSite
{
	// 公報一件
	public class IpdlDoc
	{
		public string Id = "";
		public string No = "";
		public string Ks = "";
		public string Title = "";
		public string Applicant = "";
		public string Date = "";
		public string Ipc = "";
		public string Abstract = "";
		public string Claims = "";
		public string Description = "";
		public List<string[]> Figures = new List<string[]>();   // [id, 説明]
		public string Dir = "";

		public static IpdlDoc Load(string dir)
		{
			XmlDocument xd = new XmlDocument();
			xd.Load(Path.Combine(dir, "doc.xml"));
			IpdlDoc d = new IpdlDoc();
			d.Dir = dir;
			d.Id = Path.GetFileName(dir);
			d.No = Get(xd, "No");
			d.Ks = Get(xd, "Ks");
			d.Title = Get(xd, "Title");
			d.Applicant = Get(xd, "Applicant");
			d.Date = Get(xd, "Date");
			d.Ipc = Get(xd, "Ipc");
			d.Abstract = Get(xd, "Abstract");
			d.Claims = Get(xd, "Claims");
			d.Description = Get(xd, "Description");
			foreach (XmlNode f in xd.SelectNodes("/doc/Figures/Figure"))
			{
				d.Figures.Add(new string[] { f.Attributes["id"].Value, f.InnerText.Trim() });
			}
			return d;
		}

		private static string Get(XmlDocument xd, string tag)
		{
			XmlNode n = xd.SelectSingleNode("/doc/" + tag);
			return n == null ? "" : n.InnerText.Trim();
		}

		// 検索項目の対象テキスト
		public string GetField(string key)
		{
			switch (key)
			{
				case "TI": return Title;
				case "AB": return Abstract;
				case "CL": return Claims;
				case "PA": return Applicant;
				case "IC": return Ipc;
				case "NO": return No;
			}
			return Title + "\n" + Abstract + "\n" + Claims + "\n" + Description;
		}

		// 番号の数字（先頭の0を除く）
		public static string Digits(string no)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in no)
			{
				if (c >= '0' && c <= '9')
				{
					sb.Append(c);
				}
				else if (c >= '０' && c <= '９')
				{
					sb.Append((char)('0' + (c - '０')));
				}
			}
			return sb.ToString().TrimStart('0');
		}

		public bool Match(string key, string value)
		{
			if (key == "NO")
			{
				string dv = Digits(value);
				return dv != "" && Digits(No) == dv;
			}
			string text = GetField(key).ToLower();
			foreach (string w in value.Replace('　', ' ').Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (text.IndexOf(w.ToLower(), StringComparison.Ordinal) < 0)
				{
					return false;
				}
			}
			return true;
		}
	}

	public class Site
	{
		public static string[] Kinds = { "A", "B", "W", "C", "D", "X", "Y", "Z" };
		public static string[] KindNames = { "公開特許公報", "特許公報", "米国特許", "公開実用新案公報", "実用新案公報", "欧州特許", "中国特許", "中国実用新案" };
		public static string[][] Keys = {
			new string[] { "FW", "フリーワード" },
			new string[] { "AB", "要約" },
			new string[] { "CL", "請求の範囲" },
			new string[] { "TI", "発明の名称" },
			new string[] { "PA", "出願人" },
			new string[] { "IC", "ＩＰＣ" },
			new string[] { "NO", "文献番号" } };
		public const int PageLines = 3;
		public const int InqLines = 12;

		private HttpListener m_listener = new HttpListener();
		private List<IpdlDoc> m_docs = new List<IpdlDoc>();

		public Site(int port, string docdir)
		{
			foreach (string dir in Directory.GetDirectories(docdir))
			{
				if (File.Exists(Path.Combine(dir, "doc.xml")))
				{
					m_docs.Add(IpdlDoc.Load(dir));
				}
			}
			m_docs.Sort(delegate (IpdlDoc a, IpdlDoc b) { return string.CompareOrdinal(a.Id, b.Id); });
			m_listener.Prefixes.Add("http://127.0.0.1:" + port.ToString() + "/");
		}

		public int DocCount
		{
			get { return m_docs.Count; }
		}

		public void Start()
		{
			m_listener.Start();
		}

		public void Stop()
		{
			m_listener.Stop();
		}

		public void Run()
		{
			while (m_listener.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = m_listener.GetContext();
				}
				catch
				{
					break;
				}
				try
				{
					Answer(ctx);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine(ex.ToString());
					try
					{
						ctx.Response.StatusCode = 500;
						ctx.Response.Close();
					}
					catch
					{
					}
				}
			}
		}

		private void Answer(HttpListenerContext ctx)
		{
			HttpListenerRequest req = ctx.Request;
			NameValueCollection q = HttpUtility.ParseQueryString(req.Url.Query, Encoding.UTF8);
			if (req.HttpMethod == "POST")
			{
				string body = new StreamReader(req.InputStream, Encoding.ASCII).ReadToEnd();
				q.Add(HttpUtility.ParseQueryString(body, Encoding.UTF8));
			}
			string path = req.Url.AbsolutePath;
			string html = null;
			if (path == "/" || path == "/tjk")
			{
				html = TextSearchPage(q);
			}
			else if (path == "/inq")
			{
				html = InquiryPage(q);
			}
			else if (path == "/doc")
			{
				IpdlDoc d = Find(q["id"]);
				if (d != null)
				{
					html = "<html><head><title>" + H(d.No) + "</title></head>"
						+ "<frameset rows=\"40,*\"><frame name=\"tjitemhd\" src=\"/dochd?id=" + d.Id + "\">"
						+ "<frame name=\"tjitemcntkt\" src=\"/doctext?id=" + d.Id + "\"></frameset></html>";
				}
			}
			else if (path == "/dochd")
			{
				IpdlDoc d = Find(q["id"]);
				if (d != null)
				{
					html = "<html><body><b>" + H(d.No) + "</b>　" + H(d.Title) + "</body></html>";
				}
			}
			else if (path == "/doctext")
			{
				IpdlDoc d = Find(q["id"]);
				if (d != null)
				{
					html = DocText(d);
				}
			}
			else if (path == "/blank")
			{
				html = "<html><body></body></html>";
			}
			else if (path.StartsWith("/img/"))
			{
				// /img/<id>/<NNNNNN>.gif
				string[] p = path.Split('/');
				IpdlDoc d = p.Length == 4 ? Find(p[2]) : null;
				string fn = d == null ? null : Path.Combine(d.Dir, Path.GetFileName(p[3]));
				if (fn != null && File.Exists(fn))
				{
					Send(ctx, File.ReadAllBytes(fn), "image/gif");
					return;
				}
			}
			if (html == null)
			{
				ctx.Response.StatusCode = 404;
				html = "<html><body>ページが見つかりません</body></html>";
			}
			Send(ctx, Encoding.UTF8.GetBytes(html), "text/html; charset=utf-8");
		}

		private void Send(HttpListenerContext ctx, byte[] dat, string ctype)
		{
			ctx.Response.ContentType = ctype;
			ctx.Response.ContentLength64 = dat.Length;
			ctx.Response.OutputStream.Write(dat, 0, dat.Length);
			ctx.Response.Close();
		}

		private IpdlDoc Find(string id)
		{
			foreach (IpdlDoc d in m_docs)
			{
				if (d.Id == id)
				{
					return d;
				}
			}
			return null;
		}

		public static string H(string s)
		{
			return HttpUtility.HtmlEncode(s);
		}

		// 検索：文献種別と、各行（項目・キーワード・AND/OR）を左から順に
		public List<IpdlDoc> Search(NameValueCollection q, int lines)
		{
			List<string> ks = new List<string>();
			for (int i = 0; i < Kinds.Length; i++)
			{
				if (q["ks" + (i + 1).ToString()] != null)
				{
					ks.Add(Kinds[i]);
				}
			}
			List<IpdlDoc> hits = new List<IpdlDoc>();
			foreach (IpdlDoc d in m_docs)
			{
				if (ks.Count > 0 && ks.IndexOf(d.Ks) < 0)
				{
					continue;
				}
				bool m = false;
				bool first = true;
				for (int n = 1; n <= lines; n++)
				{
					string val = q["val" + n.ToString()];
					if (val == null || val.Trim() == "")
					{
						continue;
					}
					bool lm = d.Match(q["key" + n.ToString()], val.Trim());
					if (first)
					{
						m = lm;
					}
					else if (q["op" + n.ToString()] == "OR")
					{
						m = m || lm;
					}
					else
					{
						m = m && lm;
					}
					first = false;
				}
				if (m)
				{
					hits.Add(d);
				}
			}
			return hits;
		}

		private string Page(string title, string body)
		{
			return "<html><head><title>" + H(title) + "</title></head><body>"
				+ "<h3>特許電子図書館　" + H(title) + "</h3>" + body + "</body></html>";
		}

		private string Select(string name, string[][] items, string val)
		{
			StringBuilder sb = new StringBuilder("<select name=\"" + name + "\">");
			foreach (string[] it in items)
			{
				sb.Append("<option value=\"" + H(it[0]) + "\"" + (it[0] == val ? " selected" : "") + ">" + H(it[1]) + "</option>");
			}
			return sb.Append("</select>").ToString();
		}

		// 公報テキスト検索
		private string TextSearchPage(NameValueCollection q)
		{
			bool clear = q["clear"] != null || q["lines"] == null;
			int lines = PageLines;
			if (!clear)
			{
				try
				{
					lines = Math.Max(PageLines, Convert.ToInt32(q["lines"]));
				}
				catch
				{
				}
				if (q["addline"] != null)
				{
					lines++;
				}
			}
			StringBuilder sb = new StringBuilder();
			sb.Append("<form name=\"kensaku\" method=\"post\" action=\"/tjk\">");
			sb.Append("<input type=\"hidden\" name=\"lines\" value=\"" + lines.ToString() + "\">");
			sb.Append("<p>文献種別：");
			for (int i = 0; i < Kinds.Length; i++)
			{
				string n = "ks" + (i + 1).ToString();
				bool ck = clear ? (i == 0 || i == 1) : q[n] != null;
				sb.Append("<input type=\"checkbox\" name=\"" + n + "\" value=\"on\"" + (ck ? " checked" : "") + ">" + H(KindNames[i]) + " ");
			}
			sb.Append("</p><table border=\"0\">");
			string[][] ops = { new string[] { "AND", "AND" }, new string[] { "OR", "OR" } };
			for (int n = 1; n <= lines; n++)
			{
				string sn = n.ToString();
				sb.Append("<tr><td>" + sn + "</td><td>" + Select("key" + sn, Keys, clear ? "FW" : q["key" + sn]) + "</td>");
				sb.Append("<td><input type=\"text\" name=\"val" + sn + "\" size=\"40\" value=\"" + (clear ? "" : H(q["val" + sn])) + "\"></td>");
				sb.Append("<td>" + Select("op" + sn, ops, clear ? "AND" : q["op" + sn]) + "</td></tr>");
			}
			sb.Append("</table>");
			sb.Append("<input type=\"submit\" name=\"search\" value=\"検索\"> ");
			sb.Append("<input type=\"submit\" name=\"addline\" value=\"行追加\"> ");
			sb.Append("<input type=\"submit\" name=\"clear\" value=\"クリア\"> ");
			if (!clear && (q["search"] != null || q["list"] != null))
			{
				List<IpdlDoc> hits = Search(q, lines);
				sb.Append("<p><font color=\"#ff0000\">ヒット件数　" + hits.Count.ToString() + "件</font> ");
				sb.Append("<input type=\"submit\" name=\"list\" value=\"一覧表示\"></p>");
				if (q["list"] != null)
				{
					sb.Append(ListTable(hits, true));
				}
			}
			sb.Append("</form>");
			sb.Append("<iframe name=\"tjswh\" src=\"/blank\" width=\"100%\" height=\"400\"></iframe>");
			return Page("公報テキスト検索", sb.ToString());
		}

		private string ListTable(List<IpdlDoc> docs, bool no)
		{
			StringBuilder sb = new StringBuilder("<table border=\"1\">");
			sb.Append("<tr>" + (no ? "<th>No.</th>" : "") + "<th>文献番号</th><th>発明の名称</th><th>出願人</th><th>発行日</th></tr>");
			for (int i = 0; i < docs.Count; i++)
			{
				IpdlDoc d = docs[i];
				sb.Append("<tr>" + (no ? "<td>" + (i + 1).ToString() + "</td>" : ""));
				sb.Append("<td><a href=\"/doc?id=" + d.Id + "\" target=\"tjswh\">" + H(d.No) + "</a></td>");
				sb.Append("<td>" + H(d.Title) + "</td><td>" + H(d.Applicant) + "</td><td>" + H(d.Date) + "</td></tr>");
			}
			return sb.Append("</table>").ToString();
		}

		// 番号照会
		private string InquiryPage(NameValueCollection q)
		{
			bool clear = q["clear"] != null;
			string[][] kinds = new string[Kinds.Length + 1][];
			kinds[0] = new string[] { "", "" };
			for (int i = 0; i < Kinds.Length; i++)
			{
				kinds[i + 1] = new string[] { Kinds[i], KindNames[i] };
			}
			StringBuilder sb = new StringBuilder();
			sb.Append("<form name=\"inq\" method=\"post\" action=\"/inq\"><table border=\"0\">");
			List<IpdlDoc> found = new List<IpdlDoc>();
			for (int i = 0; i < InqLines; i++)
			{
				string si = i.ToString();
				string ks = clear ? "" : q["ks" + si];
				string no = clear ? "" : q["doc" + si];
				sb.Append("<tr><td>" + Select("ks" + si, kinds, ks) + "</td>");
				sb.Append("<td><input type=\"text\" name=\"doc" + si + "\" value=\"" + H(no) + "\"></td></tr>");
				if (!clear && q["inquiry"] != null && no != null)
				{
					foreach (IpdlDoc d in m_docs)
					{
						if ((ks == null || ks == "" || d.Ks == ks) && d.Match("NO", no) && found.IndexOf(d) < 0)
						{
							found.Add(d);
						}
					}
				}
			}
			sb.Append("</table><input type=\"submit\" name=\"inquiry\" value=\"照会\"> ");
			sb.Append("<input type=\"submit\" name=\"clear\" value=\"クリア\"></form>");
			if (!clear && q["inquiry"] != null)
			{
				sb.Append("<p><font color=\"#ff0000\">照会件数　" + found.Count.ToString() + "件</font></p>");
				sb.Append(ListTable(found, false));
			}
			return Page("番号照会", sb.ToString());
		}

		// 公報のテキスト（IEに表示された形で、SDOごとに）
		private string DocText(IpdlDoc d)
		{
			StringBuilder sb = new StringBuilder("<html><head><title>" + H(d.No) + "</title></head><body>");
			string ksname = "";
			int ki = Array.IndexOf(Kinds, d.Ks);
			if (ki > -1)
			{
				ksname = KindNames[ki];
			}
			string nolabel = (d.Ks == "A" || d.Ks == "C") ? "公開番号" : (d.Ks == "B" ? "特許番号" : "登録番号");
			sb.Append("<SDO BIJ>(19)【発行国】日本国特許庁(JP)<BR>(12)【公報種別】" + H(ksname) + "<BR>(11)【" + nolabel + "】" + H(d.No)
				+ "<BR>(43)【発行日】" + H(d.Date) + "<BR>(54)【発明の名称】" + H(d.Title) + "<BR>(51)【国際特許分類】" + H(d.Ipc)
				+ "<BR>(71)【出願人】<BR>【氏名又は名称】" + H(d.Applicant) + "<BR></SDO>");
			sb.Append("<SDO ABJ>(57)【要約】<BR>" + Text(d.Abstract));
			if (d.Figures.Count > 0)
			{
				// 選択図は図面へのリンク
				int no = Convert.ToInt32(d.Figures[0][0]);
				sb.Append("【選択図】<A href=\"/drw?id=" + d.Id + "&amp;N0553=" + d.Figures[0][0] + "\" target=\"_blank\">図" + no.ToString() + "</A><BR>");
			}
			sb.Append("</SDO>");
			sb.Append("<SDO CLJ>【特許請求の範囲】<BR>" + Text(d.Claims) + "</SDO>");
			sb.Append("<SDO DEJ>【発明の詳細な説明】<BR>" + Text(d.Description) + "</SDO>");
			if (d.Figures.Count > 0)
			{
				sb.Append("<SDO DRJ>");
				foreach (string[] f in d.Figures)
				{
					sb.Append(H(f[1]) + "<BR>" + Img(d, f));
				}
				sb.Append("</SDO>");
			}
			return sb.Append("</body></html>").ToString();
		}

		private string Img(IpdlDoc d, string[] f)
		{
			int no = Convert.ToInt32(f[0]);
			return "<IMG src=\"/img/" + d.Id + "/" + f[0] + ".gif\" alt=\"【図" + no.ToString() + "】 ID=" + f[0] + "\" width=\"200\" height=\"150\"><BR>";
		}

		private string Text(string s)
		{
			return H(s).Replace("\r\n", "\n").Replace("\n", "<BR>") + "<BR>";
		}
	}

	public class Program
	{
		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? Convert.ToInt32(args[0]) : 29560;
			string docdir = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IpdlDocs");
			Site site = new Site(port, docdir);
			site.Start();
			Console.WriteLine("IPDL site: http://127.0.0.1:" + port.ToString() + "/tjk  (" + site.DocCount.ToString() + " documents from " + docdir + ")");
			site.Run();
			return 0;
		}
	}
}
