using System;
using System.Windows.Forms;
using System.Xml;
using System.Collections;
using SHDocVw;
using mshtml;

namespace calriRio
{
	public partial class IPDLClass
	{
		// スクリプト（Ipdl.xml）を読み、IEを開いて検索ページを表示する
		public bool OpenIpdl(string cdn, bool showIE)
		{
			// Any failure while loading the script or driving the browser is reported as false
			// rather than thrown.
			try
			{
				m_doc = new XmlDocument();
				m_doc.Load(cdn + "\\Ipdl.xml");

				// A browser the user has closed comes back as null, so a new one is created and
				// hooked to OnQuit only in that case.
				m_ie = Alive(m_ie);
				if (m_ie == null)
				{
					m_ie = new InternetExplorerClass();
					m_ie.OnQuit += new DWebBrowserEvents2_OnQuitEventHandler(m_ie_OnQuit);
				}
				m_ie.Visible = showIE;

				Navigate(m_ie, "/top/TextKensaku/Url");
				CurrentPage = "Kensaku";
				CurrentBPage = "";

				// 検索ページが開けたか（検索項目が取れるか）
				if (GetKeyList() == null)
				{
					return false;
				}
			}
			catch
			{
				return false;
			}
			return true;
		}

		// 番号照会：ar の文献（SetBangoKensakuParam に渡す形）を照会ページで照会し、一覧の表を返す
		public string[][] GoInq(ArrayList ar)
		{
			string[][] tdata = null;
			XmlNode oNode = m_doc.SelectSingleNode("/top/BangoKensaku/Orders/Order[@Type='GoInq']");
			if (oNode != null)
			{
				bool result = true;
				tdata = ExePages(m_ke, oNode.SelectSingleNode("Pages"), SetBangoKensakuParam(ar), ref result);
				CurrentBPage = "List";
			}
			return tdata;
		}

		// 開いているIE（ユーザが閉じていれば null）
		private static InternetExplorer Alive(InternetExplorer ie)
		{
			if (ie != null)
			{
				try
				{
					// Reading Visible only probes the COM object, and the exception it throws once
					// the window is gone is what marks it dead.
					bool b = ie.Visible;
				}
				catch
				{
					return null;
				}
			}
			return ie;
		}

		// スクリプトの Url（path）のページを開き、読み込み終わるまで待つ
		private void Navigate(InternetExplorer ie, string path)
		{
			object dyobj = null;
			XmlNode tmpNode = m_doc.SelectSingleNode(path);
			ie.Navigate(tmpNode.InnerText, ref dyobj, ref dyobj, ref dyobj, ref dyobj);
			// This polls while pumping messages until the page completes, and it has no timeout.
			while (ie.ReadyState != tagREADYSTATE.READYSTATE_COMPLETE)
			{
				Application.DoEvents();
			}
		}

		// 表の行・セルのテキスト
		public string[][] GetTableDat(HTMLTableClass table_c)
		{
			ArrayList rows = new ArrayList();
			foreach (HTMLTableRow tr in table_c.rows)
			{
				ArrayList cells = new ArrayList();
				foreach (HTMLTableCell td in tr.cells)
				{
					// A null innerText becomes "" so every cell holds a string.
					cells.Add(td.innerText == null ? "" : td.innerText);
				}
				rows.Add((string[])cells.ToArray(typeof(string)));
			}
			return (string[][])rows.ToArray(typeof(string[]));
		}
	}
}
