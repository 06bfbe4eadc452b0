// Stand-in for mshtml, Internet Explorer's document model: the documents, frames and elements that
// IPDLClass (IPDLWH.cs) reads and drives. The page is parsed with HtmlAgilityPack; values typed into
// inputs, selects and textareas are kept on the document and sent when a form is submitted.
// innerHTML is written as IE writes it (upper-case tag names), innerText as IE gives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using HtmlAgilityPack;
using SHDocVw;

namespace mshtml
{
	public interface IHTMLElement
	{
		string innerText { get; }
		string innerHTML { get; }
		string outerHTML { get; }
		object getAttribute(string strAttributeName, int lFlags = 0);
		void click();
	}

	public interface IHTMLElementCollection : IEnumerable
	{
		int length { get; }
	}

	public interface HTMLInputElement : IHTMLElement
	{
		string type { get; }
		string name { get; }
		string value { get; set; }
		bool @checked { get; set; }
	}

	public interface HTMLSelectElement : IHTMLElement
	{
		string name { get; }
		string value { get; set; }
		object options { get; }
		int selectedIndex { get; set; }
	}

	public interface HTMLOptionElement : IHTMLElement
	{
		string value { get; }
		string text { get; }
		bool selected { get; set; }
	}

	public interface HTMLTextAreaElement : IHTMLElement
	{
		string name { get; }
		string value { get; set; }
	}

	public interface HTMLTableRow : IHTMLElement
	{
		IHTMLElementCollection cells { get; }
	}

	public interface HTMLTableCell : IHTMLElement
	{
	}

	public class HTMLElementCollection : IHTMLElementCollection
	{
		private List<object> m_items = new List<object>();

		internal HTMLElementCollection(IEnumerable<HtmlNode> nodes, HTMLDocument doc)
		{
			foreach (HtmlNode n in nodes)
			{
				m_items.Add(doc.Wrap(n));
			}
		}

		public int length
		{
			get { return m_items.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return m_items.GetEnumerator();
		}
	}

	public class FramesCollection
	{
		private List<HTMLWindow2Class> m_frames;

		internal FramesCollection(List<HTMLWindow2Class> frames)
		{
			m_frames = frames;
		}

		public int length
		{
			get { return m_frames.Count; }
		}

		public object item(ref object pvarIndex)
		{
			if (pvarIndex is int)
			{
				return m_frames[(int)pvarIndex];
			}
			foreach (HTMLWindow2Class w in m_frames)
			{
				if (w.name == (string)pvarIndex)
				{
					return w;
				}
			}
			return null;
		}
	}

	// ウインドウ・フレーム
	public class HTMLWindow2Class
	{
		internal InternetExplorer m_ie;
		public HTMLWindow2Class parent;
		public string name;
		public HTMLDocument document;

		internal HTMLWindow2Class(InternetExplorer ie, HTMLWindow2Class p, string n)
		{
			m_ie = ie;
			parent = p;
			name = n;
		}

		public void scrollTo(int x, int y)
		{
		}
	}

	public class HTMLDocument
	{
		private HtmlDocument m_hd;
		internal List<HTMLWindow2Class> m_frames;
		internal Dictionary<HtmlNode, string> m_value;
		internal Dictionary<HtmlNode, bool> m_checked;
		public string url;
		public HTMLWindow2Class parentWindow;

		static HTMLDocument()
		{
			// form と option の中身を子として読む
			HtmlNode.ElementsFlags.Remove("form");
			HtmlNode.ElementsFlags.Remove("option");
		}

		internal HTMLDocument(HTMLWindow2Class win, string u, string html)
		{
			parentWindow = win;
			Open(u, html);
		}

		internal void Open(string u, string html)
		{
			url = u;
			m_hd = new HtmlDocument();
			m_hd.LoadHtml(html);
			m_frames = new List<HTMLWindow2Class>();
			m_value = new Dictionary<HtmlNode, string>();
			m_checked = new Dictionary<HtmlNode, bool>();
		}

		public string readyState
		{
			get { return "complete"; }
		}

		public IHTMLElement body
		{
			get
			{
				foreach (string n in new string[] { "body", "frameset", "html" })
				{
					foreach (HtmlNode b in FindNodes(n))
					{
						return (IHTMLElement)Wrap(b);
					}
				}
				return (IHTMLElement)Wrap(m_hd.DocumentNode);
			}
		}

		public FramesCollection frames
		{
			get { return new FramesCollection(m_frames); }
		}

		public IHTMLElementCollection getElementsByTagName(string v)
		{
			return new HTMLElementCollection(FindNodes(v.ToLower()), this);
		}

		public IHTMLElementCollection getElementsByName(string v)
		{
			List<HtmlNode> ns = new List<HtmlNode>();
			foreach (HtmlNode n in m_hd.DocumentNode.Descendants())
			{
				if (n.NodeType == HtmlNodeType.Element && n.GetAttributeValue("name", null) == v)
				{
					ns.Add(n);
				}
			}
			return new HTMLElementCollection(ns, this);
		}

		internal List<HtmlNode> FindNodes(params string[] names)
		{
			List<HtmlNode> ns = new List<HtmlNode>();
			foreach (HtmlNode n in m_hd.DocumentNode.Descendants())
			{
				if (n.NodeType == HtmlNodeType.Element && Array.IndexOf(names, n.Name) > -1)
				{
					ns.Add(n);
				}
			}
			return ns;
		}

		internal string Resolve(string src)
		{
			src = HtmlEntity.DeEntitize(src);
			try
			{
				return new Uri(new Uri(url), src).ToString();
			}
			catch
			{
				return src;
			}
		}

		internal object Wrap(HtmlNode n)
		{
			switch (n.Name)
			{
				case "input": return new HTMLInputElementClass(n, this);
				case "select": return new HTMLSelectElementClass(n, this);
				case "option": return new HTMLOptionElementClass(n, this);
				case "textarea": return new HTMLTextAreaElementClass(n, this);
				case "a": return new HTMLAnchorElementClass(n, this);
				case "table": return new HTMLTableClass(n, this);
				case "tr": return new HTMLTableRowClass(n, this);
				case "td":
				case "th": return new HTMLTableCellClass(n, this);
				case "font": return new HTMLFontElementClass(n, this);
				case "img": return new HTMLImgClass(n, this);
			}
			return new HTMLGenericElementClass(n, this);
		}

		// フォームを送信する（submitter: 押されたボタン）
		internal void Submit(HtmlNode form, HtmlNode submitter)
		{
			string action = Resolve(form.GetAttributeValue("action", url));
			bool post = form.GetAttributeValue("method", "get").ToLower() == "post";
			StringBuilder q = new StringBuilder();
			foreach (HtmlNode d in form.Descendants())
			{
				string name = d.GetAttributeValue("name", "");
				if (d.NodeType != HtmlNodeType.Element || name == "" || d.Attributes["disabled"] != null)
				{
					continue;
				}
				string val = null;
				if (d.Name == "input")
				{
					HTMLInputElementClass ic = new HTMLInputElementClass(d, this);
					string t = ic.type;
					if (t == "checkbox" || t == "radio")
					{
						if (ic.@checked)
						{
							val = d.GetAttributeValue("value", "on");
						}
					}
					else if (t == "submit" || t == "image")
					{
						if (d == submitter)
						{
							val = ic.value;
						}
					}
					else if (t != "button" && t != "reset" && t != "file")
					{
						val = ic.value;
					}
				}
				else if (d.Name == "select")
				{
					val = new HTMLSelectElementClass(d, this).value;
				}
				else if (d.Name == "textarea")
				{
					val = new HTMLTextAreaElementClass(d, this).value;
				}
				if (val != null)
				{
					if (q.Length > 0)
					{
						q.Append('&');
					}
					q.Append(HttpUtility.UrlEncode(name, Encoding.UTF8) + "=" + HttpUtility.UrlEncode(val, Encoding.UTF8));
				}
			}
			HTMLWindow2Class win = parentWindow.m_ie.FindTarget(parentWindow, form.GetAttributeValue("target", ""));
			if (post)
			{
				parentWindow.m_ie.Load(win, action, q.ToString());
			}
			else
			{
				int qi = action.IndexOf('?');
				if (qi > -1)
				{
					action = action.Substring(0, qi);
				}
				parentWindow.m_ie.Load(win, action + "?" + q.ToString(), null);
			}
		}

		private static readonly string[] s_block = { "p", "div", "tr", "table", "h1", "h2", "h3", "h4", "h5", "h6", "li", "ul", "ol", "pre", "form", "dl", "dt", "dd", "center", "blockquote", "hr", "sdo" };

		// IEのinnerTextのように、ブロックを改行、セルをタブで区切る
		internal static void Text(HtmlNode n, StringBuilder sb, bool pre)
		{
			if (n.NodeType == HtmlNodeType.Text)
			{
				string t = HtmlEntity.DeEntitize(((HtmlTextNode)n).Text);
				if (!pre)
				{
					t = Regex.Replace(t, "\\s+", " ");
					if (t == " " && (sb.Length == 0 || sb[sb.Length - 1] == '\n' || sb[sb.Length - 1] == ' '))
					{
						return;
					}
				}
				sb.Append(t);
				return;
			}
			if (n.NodeType == HtmlNodeType.Comment)
			{
				return;
			}
			switch (n.Name)
			{
				case "script":
				case "style":
				case "head":
				case "select":
					return;
				case "br":
					sb.Append("\r\n");
					return;
				case "td":
				case "th":
					if (n.PreviousSibling != null && sb.Length > 0 && sb[sb.Length - 1] != '\n')
					{
						sb.Append('\t');
					}
					break;
			}
			bool block = Array.IndexOf(s_block, n.Name) > -1;
			if (block)
			{
				NewLine(sb);
			}
			foreach (HtmlNode c in n.ChildNodes)
			{
				Text(c, sb, pre || n.Name == "pre");
			}
			if (block)
			{
				NewLine(sb);
			}
		}

		private static void NewLine(StringBuilder sb)
		{
			while (sb.Length > 0 && sb[sb.Length - 1] == ' ')
			{
				sb.Length--;
			}
			if (sb.Length > 0 && sb[sb.Length - 1] != '\n')
			{
				sb.Append("\r\n");
			}
		}

		// IEのinnerHTMLのように、タグ名を大文字で書く
		internal static void Html(HtmlNode n, StringBuilder sb)
		{
			if (n.NodeType == HtmlNodeType.Text)
			{
				sb.Append(((HtmlTextNode)n).Text);
				return;
			}
			if (n.NodeType == HtmlNodeType.Comment)
			{
				sb.Append(n.OuterHtml);
				return;
			}
			if (n.NodeType == HtmlNodeType.Document)
			{
				foreach (HtmlNode c in n.ChildNodes)
				{
					Html(c, sb);
				}
				return;
			}
			sb.Append('<').Append(n.Name.ToUpper());
			foreach (HtmlAttribute a in n.Attributes)
			{
				sb.Append(' ').Append(a.OriginalName);
				if (a.Value != "")
				{
					if (Regex.IsMatch(a.Value, "^[A-Za-z0-9_.:#/-]+$"))
					{
						sb.Append('=').Append(a.Value);
					}
					else
					{
						sb.Append("=\"").Append(a.Value.Replace("\"", "&quot;")).Append('"');
					}
				}
			}
			sb.Append('>');
			if (HtmlNode.IsEmptyElement(n.Name))
			{
				return;
			}
			foreach (HtmlNode c in n.ChildNodes)
			{
				Html(c, sb);
			}
			sb.Append("</").Append(n.Name.ToUpper()).Append('>');
		}
	}

	public class HTMLGenericElementClass : IHTMLElement
	{
		internal HtmlNode m_node;
		internal HTMLDocument m_doc;

		internal HTMLGenericElementClass(HtmlNode n, HTMLDocument d)
		{
			m_node = n;
			m_doc = d;
		}

		public string name
		{
			get { return HtmlEntity.DeEntitize(m_node.GetAttributeValue("name", "")); }
		}

		public string innerText
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (HtmlNode c in m_node.ChildNodes)
				{
					HTMLDocument.Text(c, sb, m_node.Name == "pre");
				}
				return sb.ToString().Trim();
			}
		}

		public string innerHTML
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (HtmlNode c in m_node.ChildNodes)
				{
					HTMLDocument.Html(c, sb);
				}
				return sb.ToString();
			}
		}

		public string outerHTML
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				HTMLDocument.Html(m_node, sb);
				return sb.ToString();
			}
		}

		public object getAttribute(string strAttributeName, int lFlags = 0)
		{
			HtmlAttribute a = m_node.Attributes[strAttributeName.ToLower()];
			return a == null ? null : HtmlEntity.DeEntitize(a.Value);
		}

		public virtual void click()
		{
		}

		internal static HtmlNode Ancestor(HtmlNode n, string name)
		{
			HtmlNode p = n.ParentNode;
			while (p != null && p.Name != name)
			{
				p = p.ParentNode;
			}
			return p;
		}
	}

	public class HTMLInputElementClass : HTMLGenericElementClass, HTMLInputElement
	{
		internal HTMLInputElementClass(HtmlNode n, HTMLDocument d) : base(n, d)
		{
		}

		public string type
		{
			get { return m_node.GetAttributeValue("type", "text").ToLower(); }
		}

		public string value
		{
			get
			{
				string v;
				if (m_doc.m_value.TryGetValue(m_node, out v))
				{
					return v;
				}
				return HtmlEntity.DeEntitize(m_node.GetAttributeValue("value", ""));
			}
			set { m_doc.m_value[m_node] = value == null ? "" : value; }
		}

		public bool @checked
		{
			get
			{
				bool c;
				if (m_doc.m_checked.TryGetValue(m_node, out c))
				{
					return c;
				}
				return m_node.Attributes["checked"] != null;
			}
			set
			{
				if (value && type == "radio")
				{
					HtmlNode form = Ancestor(m_node, "form");
					foreach (HtmlNode r in (form != null ? form : m_node.OwnerDocument.DocumentNode).Descendants("input"))
					{
						if (r.GetAttributeValue("name", "") == name)
						{
							m_doc.m_checked[r] = false;
						}
					}
				}
				m_doc.m_checked[m_node] = value;
			}
		}

		public override void click()
		{
			string t = type;
			if (t == "checkbox")
			{
				@checked = !@checked;
			}
			else if (t == "radio")
			{
				@checked = true;
			}
			else if (t == "submit" || t == "image")
			{
				HtmlNode form = Ancestor(m_node, "form");
				if (form != null)
				{
					m_doc.Submit(form, m_node);
				}
			}
		}
	}

	public class HTMLSelectElementClass : HTMLGenericElementClass, HTMLSelectElement
	{
		internal HTMLSelectElementClass(HtmlNode n, HTMLDocument d) : base(n, d)
		{
		}

		private List<HTMLOptionElementClass> Options()
		{
			List<HTMLOptionElementClass> ops = new List<HTMLOptionElementClass>();
			foreach (HtmlNode o in m_node.Descendants("option"))
			{
				ops.Add(new HTMLOptionElementClass(o, m_doc));
			}
			return ops;
		}

		public object options
		{
			get { return this; }
		}

		public int length
		{
			get { return Options().Count; }
		}

		public int selectedIndex
		{
			get
			{
				List<HTMLOptionElementClass> ops = Options();
				for (int i = 0; i < ops.Count; i++)
				{
					if (ops[i].selected)
					{
						return i;
					}
				}
				return ops.Count > 0 ? 0 : -1;
			}
			set
			{
				List<HTMLOptionElementClass> ops = Options();
				for (int i = 0; i < ops.Count; i++)
				{
					m_doc.m_checked[ops[i].m_node] = (i == value);
				}
			}
		}

		public string value
		{
			get
			{
				int i = selectedIndex;
				return i < 0 ? "" : Options()[i].value;
			}
			set
			{
				List<HTMLOptionElementClass> ops = Options();
				int si = -1;
				for (int i = 0; i < ops.Count; i++)
				{
					if (si == -1 && ops[i].value == value)
					{
						si = i;
					}
				}
				selectedIndex = si;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return Options().GetEnumerator();
		}
	}

	public class HTMLOptionElementClass : HTMLGenericElementClass, HTMLOptionElement
	{
		internal HTMLOptionElementClass(HtmlNode n, HTMLDocument d) : base(n, d)
		{
		}

		public string value
		{
			get
			{
				HtmlAttribute a = m_node.Attributes["value"];
				return a == null ? text : HtmlEntity.DeEntitize(a.Value);
			}
		}

		public string text
		{
			get { return HtmlEntity.DeEntitize(m_node.InnerText).Trim(); }
		}

		public bool selected
		{
			get
			{
				bool c;
				if (m_doc.m_checked.TryGetValue(m_node, out c))
				{
					return c;
				}
				return m_node.Attributes["selected"] != null;
			}
			set { m_doc.m_checked[m_node] = value; }
		}
	}

	public class HTMLTextAreaElementClass : HTMLGenericElementClass, HTMLTextAreaElement
	{
		internal HTMLTextAreaElementClass(HtmlNode n, HTMLDocument d) : base(n, d)
		{
		}

		public string value
		{
			get
			{
				string v;
				if (m_doc.m_value.TryGetValue(m_node, out v))
				{
					return v;
				}
				return HtmlEntity.DeEntitize(m_node.InnerText);
			}
			set { m_doc.m_value[m_node] = value == null ? "" : value; }
		}
	}

	public class HTMLAnchorElementClass : HTMLGenericElementClass
	{
		internal HTMLAnchorElementClass(HtmlNode n, HTMLDocument d) : base(n, d)
		{
		}

		public string href
		{
			get
			{
				string h = m_node.GetAttributeValue("href", "");
				return h == "" ? "" : m_doc.Resolve(h);
			}
		}

		public string target
		{
			get { return m_node.GetAttributeValue("target", ""); }
		}

		// リンク先を target のフレームに読み込む
		public override void click()
		{
			string h = m_node.GetAttributeValue("href", "");
			if (h == "" || h.StartsWith("#") || h.ToLower().StartsWith("javascript:"))
			{
				return;
			}
			HTMLWindow2Class win = m_doc.parentWindow.m_ie.FindTarget(m_doc.parentWindow, target);
			m_doc.parentWindow.m_ie.Load(win, href, null);
		}
	}

	public class HTMLTableClass : HTMLGenericElementClass
	{
		internal HTMLTableClass(HtmlNode n, HTMLDocument d) : base(n, d)
		{
		}

		// この表の行（入れ子の表の行は含まない）
		public IHTMLElementCollection rows
		{
			get
			{
				List<HtmlNode> ns = new List<HtmlNode>();
				foreach (HtmlNode tr in m_node.Descendants("tr"))
				{
					if (Ancestor(tr, "table") == m_node)
					{
						ns.Add(tr);
					}
				}
				return new HTMLElementCollection(ns, m_doc);
			}
		}
	}

	public class HTMLTableRowClass : HTMLGenericElementClass, HTMLTableRow
	{
		internal HTMLTableRowClass(HtmlNode n, HTMLDocument d) : base(n, d)
		{
		}

		public IHTMLElementCollection cells
		{
			get
			{
				List<HtmlNode> ns = new List<HtmlNode>();
				foreach (HtmlNode c in m_node.ChildNodes)
				{
					if (c.Name == "td" || c.Name == "th")
					{
						ns.Add(c);
					}
				}
				return new HTMLElementCollection(ns, m_doc);
			}
		}
	}

	public class HTMLTableCellClass : HTMLGenericElementClass, HTMLTableCell
	{
		internal HTMLTableCellClass(HtmlNode n, HTMLDocument d) : base(n, d)
		{
		}
	}

	public class HTMLFontElementClass : HTMLGenericElementClass
	{
		internal HTMLFontElementClass(HtmlNode n, HTMLDocument d) : base(n, d)
		{
		}

		public object color
		{
			get { return getAttribute("color"); }
		}
	}

	public class HTMLImgClass : HTMLGenericElementClass
	{
		internal HTMLImgClass(HtmlNode n, HTMLDocument d) : base(n, d)
		{
		}

		// IEと同じく、絶対URLを返す
		public string src
		{
			get { return m_doc.Resolve(m_node.GetAttributeValue("src", "")); }
		}

		public string alt
		{
			get { return HtmlEntity.DeEntitize(m_node.GetAttributeValue("alt", "")); }
		}
	}
}
