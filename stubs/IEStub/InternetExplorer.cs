// Stand-in for Internet Explorer driven through COM (SHDocVw.InternetExplorer / InternetExplorerClass).
// It has no window: it loads pages over HTTP (127.0.0.1), parses them with HtmlAgilityPack into the
// mshtml stand-in (mshtml.cs), loads frames and the images a page shows (kept as IE keeps them in its
// cache), submits forms and follows links when an element is clicked, and goes back through its history.
// A window (or frame) keeps one document object whose content is replaced when a page is loaded into it,
// so a document held by the caller (IPDLClass.ExePages) shows the page loaded after a click.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using mshtml;

namespace SHDocVw
{
	public enum tagREADYSTATE
	{
		READYSTATE_UNINITIALIZED = 0,
		READYSTATE_LOADING = 1,
		READYSTATE_LOADED = 2,
		READYSTATE_INTERACTIVE = 3,
		READYSTATE_COMPLETE = 4
	}

	public delegate void DWebBrowserEvents2_OnQuitEventHandler();

	public class InternetExplorer
	{
		// IEのキャッシュ（URL→読み込んだデータ）
		private static Dictionary<string, byte[]> s_cache = new Dictionary<string, byte[]>();

		private HTMLWindow2Class m_top;
		private ArrayList m_history = new ArrayList();
		private CookieContainer m_cookies = new CookieContainer();
		private tagREADYSTATE m_state = tagREADYSTATE.READYSTATE_UNINITIALIZED;
		private bool m_busy = false;

		public bool Visible = false;
		public event DWebBrowserEvents2_OnQuitEventHandler OnQuit;

		public InternetExplorer()
		{
			m_top = new HTMLWindow2Class(this, null, "");
		}

		public tagREADYSTATE ReadyState
		{
			get { return m_state; }
		}

		public bool Busy
		{
			get { return m_busy; }
		}

		public object Document
		{
			get { return m_top.document; }
		}

		// ウインドウを持たない
		public int HWND
		{
			get { return 0; }
		}

		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			HTMLWindow2Class win = m_top;
			if (TargetFrameName is string)
			{
				win = FindTarget(m_top, (string)TargetFrameName);
			}
			Load(win, URL, null);
		}

		public void GoBack()
		{
			if (m_history.Count == 0)
			{
				return;
			}
			object[] h = (object[])m_history[m_history.Count - 1];
			m_history.RemoveAt(m_history.Count - 1);
			LoadWindow((HTMLWindow2Class)h[0], (string)h[1], null);
		}

		// IEのキャッシュにある、URLのデータ
		public static byte[] GetCacheData(string url)
		{
			lock (s_cache)
			{
				byte[] dat;
				if (s_cache.TryGetValue(url, out dat))
				{
					return dat;
				}
			}
			return null;
		}

		// 名前のフレーム（_top, _parent, _self, なし）
		internal HTMLWindow2Class FindTarget(HTMLWindow2Class from, string target)
		{
			if (target == null || target == "" || target == "_self")
			{
				return from;
			}
			if (target == "_top")
			{
				return m_top;
			}
			if (target == "_blank")
			{
				// 新しいウインドウ（表示するウインドウはない）
				return new HTMLWindow2Class(this, null, "");
			}
			if (target == "_parent")
			{
				return from.parent != null ? from.parent : m_top;
			}
			HTMLWindow2Class win = FindFrame(m_top, target);
			return win != null ? win : from;
		}

		private HTMLWindow2Class FindFrame(HTMLWindow2Class win, string name)
		{
			if (win.name == name)
			{
				return win;
			}
			if (win.document != null)
			{
				foreach (HTMLWindow2Class f in win.document.m_frames)
				{
					HTMLWindow2Class r = FindFrame(f, name);
					if (r != null)
					{
						return r;
					}
				}
			}
			return null;
		}

		// ウインドウ（フレーム）にURLを読み込む。postがあればPOSTする
		internal void Load(HTMLWindow2Class win, string url, string post)
		{
			if (win.document != null && post == null)
			{
				m_history.Add(new object[] { win, win.document.url });
			}
			LoadWindow(win, url, post);
		}

		private void LoadWindow(HTMLWindow2Class win, string url, string post)
		{
			m_busy = true;
			m_state = tagREADYSTATE.READYSTATE_LOADING;
			try
			{
				string ctype;
				byte[] dat = Fetch(url, post, out ctype, out url);
				Encoding enc = Encoding.UTF8;
				int ci = ctype.ToLower().IndexOf("charset=");
				if (ci > -1)
				{
					try
					{
						enc = Encoding.GetEncoding(ctype.Substring(ci + 8).Trim());
					}
					catch
					{
					}
				}
				string html = dat == null ? "" : enc.GetString(dat);
				// ドキュメントのオブジェクトはウインドウごとに一つ（読み込むと中身が替わる）
				if (win.document == null)
				{
					win.document = new HTMLDocument(win, url, html);
				}
				else
				{
					win.document.Open(url, html);
				}
				HTMLDocument doc = win.document;
				// フレームとイメージを読み込む
				foreach (HtmlAgilityPack.HtmlNode fn in doc.FindNodes("frame", "iframe"))
				{
					HTMLWindow2Class f = new HTMLWindow2Class(this, win, fn.GetAttributeValue("name", ""));
					doc.m_frames.Add(f);
					string src = fn.GetAttributeValue("src", "");
					if (src != "")
					{
						LoadWindow(f, doc.Resolve(src), null);
					}
				}
				foreach (HtmlAgilityPack.HtmlNode im in doc.FindNodes("img"))
				{
					string src = im.GetAttributeValue("src", "");
					if (src != "")
					{
						LoadImage(doc.Resolve(src));
					}
				}
			}
			finally
			{
				m_busy = false;
				m_state = tagREADYSTATE.READYSTATE_COMPLETE;
			}
		}

		private void LoadImage(string url)
		{
			string ctype;
			string rurl;
			byte[] dat = Fetch(url, null, out ctype, out rurl);
			if (dat != null)
			{
				lock (s_cache)
				{
					s_cache[url] = dat;
				}
			}
		}

		private byte[] Fetch(string url, string post, out string ctype, out string rurl)
		{
			ctype = "";
			rurl = url;
			try
			{
				HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
				req.CookieContainer = m_cookies;
				req.Proxy = null;
				if (post != null)
				{
					req.Method = "POST";
					req.ContentType = "application/x-www-form-urlencoded";
					byte[] pb = Encoding.ASCII.GetBytes(post);
					req.ContentLength = pb.Length;
					using (Stream rs = req.GetRequestStream())
					{
						rs.Write(pb, 0, pb.Length);
					}
				}
				using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
				{
					return ReadAll(res, out ctype, out rurl);
				}
			}
			catch (WebException we)
			{
				// エラーページもそのまま表示する
				if (we.Response != null)
				{
					using (HttpWebResponse res = (HttpWebResponse)we.Response)
					{
						return ReadAll(res, out ctype, out rurl);
					}
				}
				byte[] msg = Encoding.UTF8.GetBytes("<html><body>ページを表示できません</body></html>");
				ctype = "text/html; charset=utf-8";
				return msg;
			}
		}

		private byte[] ReadAll(HttpWebResponse res, out string ctype, out string rurl)
		{
			ctype = res.ContentType == null ? "" : res.ContentType;
			rurl = res.ResponseUri.ToString();
			MemoryStream ms = new MemoryStream();
			using (Stream s = res.GetResponseStream())
			{
				s.CopyTo(ms);
			}
			return ms.ToArray();
		}
	}

	public class InternetExplorerClass : InternetExplorer
	{
		public InternetExplorerClass()
		{
		}
	}
}
