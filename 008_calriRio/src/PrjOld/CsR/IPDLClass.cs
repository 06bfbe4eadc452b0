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
			try
			{
				m_doc = new XmlDocument();
				m_doc.Load(cdn + "\\Ipdl.xml");

				if (m_ie != null)
				{
					try
					{
						bool b = m_ie.Visible;
					}
					catch
					{
						m_ie = null;
					}
				}
				if (m_ie == null)
				{
					m_ie = new InternetExplorerClass();
					m_ie.OnQuit += new DWebBrowserEvents2_OnQuitEventHandler(m_ie_OnQuit);
				}
				m_ie.Visible = showIE;

				object dyobj = null;
				XmlNode tmpNode = m_doc.SelectSingleNode("/top/TextKensaku/Url");
				m_ie.Navigate(tmpNode.InnerText, ref dyobj, ref dyobj, ref dyobj, ref dyobj);
				while (m_ie.ReadyState != tagREADYSTATE.READYSTATE_COMPLETE)
				{
					Application.DoEvents();
				}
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

		// 表の行・セルのテキスト
		public string[][] GetTableDat(HTMLTableClass table_c)
		{
			ArrayList rows = new ArrayList();
			foreach (HTMLTableRow tr in table_c.rows)
			{
				ArrayList cells = new ArrayList();
				foreach (HTMLTableCell td in tr.cells)
				{
					cells.Add(td.innerText == null ? "" : td.innerText);
				}
				rows.Add((string[])cells.ToArray(typeof(string)));
			}
			return (string[][])rows.ToArray(typeof(string[]));
		}
	}
}
