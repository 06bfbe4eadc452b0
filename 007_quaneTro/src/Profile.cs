/*
 * Keeps an XML settings document in memory and reads or writes string, list, number, flag and font
 * values under /top/Profile/<section>/<param>. A named Mutex built from the file path guards
 * loading and saving across processes, and lock(m_doc) guards edits within a process. The window,
 * column, splitter, tree and tool strip helpers turn control state into comma- or slash-separated
 * strings, store them through WriteProfileString, and parse them back in the matching Open
 * methods. A second, read-only XML file can supply per-form titles and box flags through m_pNode.
 * The constructor loads the file, and Write calls change only memory until SaveProfile writes it
 * back.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Xml;

namespace quaneTro
{
    /// <summary>
    /// プロファイル情報
    /// </summary>
    public class Profile
    {
        /// <summary>
        /// Every Get and Write method works on this document, and it is also the lock object for
        /// in-process writers.
        /// </summary>
        public XmlDocument m_doc = null;
        public string m_fname = "";
        public Mutex mu = null;
        /// <summary>
        /// The /top/Windows node from the window-info file; it stays null when that file or node is
        /// absent, and the Open methods then skip the title and box overrides.
        /// </summary>
        public XmlNode m_pNode = null;
        // コンストラクタ
        public Profile(string name)
        {
            // Uses the current directory and the window-info name "WindowInfo"; with name "cfg"
            // the profile path is <cwd>\cfg.xml.
            ProfileFunc(Directory.GetCurrentDirectory(), name, "WindowInfo");
        }
        public Profile(string dn, string name)
        {
            ProfileFunc(dn, name, "WindowInfo");
        }
        public Profile(string dn, string name, string wname)
        {
            ProfileFunc(dn, name, wname);
        }
        /// <summary>
        /// ファンクション
        /// </summary>
        /// <param name="dn"></param>
        /// <param name="name"></param>
        /// <param name="wname"></param>
        public void ProfileFunc(string dn, string name, string wname)
        {
            // Only null falls back to the current directory; an empty string is kept and produces
            // a path beginning with a backslash.
            if (dn == null)
            {
                dn = Directory.GetCurrentDirectory();
            }
            m_fname = dn + "\\" + name + ".xml";
            // Backslashes are replaced because Windows treats a backslash in a named kernel object
            // as a namespace separator, so every process that opens the same file path gets the
            // same mutex.
            mu = new Mutex(false, m_fname.Replace("\\", "-"));
            // 排他状態にする
            mu.WaitOne();
            // プロファイルロード
            try
            {
                // A new file gets the skeleton <top><Profile/></top>, which the Write methods rely
                // on, because they select /top/Profile without a null check.
                if (!File.Exists(m_fname))
                {
                    m_doc = new XmlDocument();
                    // Clearing the resolver stops DTDs or external entities referenced by the file
                    // from being fetched while loading.
                    m_doc.XmlResolver = null;
                    m_doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Profile></Profile></top>");
                    m_doc.Save(m_fname);
                }
                else
                {
                    m_doc = new XmlDocument();
                    m_doc.XmlResolver = null;
                    m_doc.Load(m_fname);
                }
            }
            catch
            {
                // If loading or saving throws, the in-memory document becomes the empty skeleton
                // and later reads return their defaults; the file on disk stays as it is until
                // SaveProfile writes this document over it.
                m_doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Profile></Profile></top>");
            }
            // Mutexの排他を解除する
            mu.ReleaseMutex();
            // The window-info file is read without the mutex and outside the try, so an unreadable
            // file here throws out of the constructor.
            string wfname = dn + "\\" + wname + ".xml";
            if (File.Exists(wfname))
            {
                XmlDocument wdoc = new XmlDocument();
                wdoc.XmlResolver = null;
                wdoc.Load(wfname);
                m_pNode = wdoc.SelectSingleNode("/top/Windows");
            }
        }
        /// <summary>
        /// プロファイルに保存
        /// </summary>
        public void SaveProfile()
        {
            // 排他状態にする
            mu.WaitOne();
            // The mutex orders this save against other processes and the lock orders it against
            // in-process writers. Any exception is swallowed, so callers get no sign that the save
            // failed. The mutex is released after the try because nothing escapes it.
            try
            {
                lock (m_doc)
                {
                    m_doc.Save(m_fname);
                }
            }
            catch { }
            // Mutexの排他を解除する
            mu.ReleaseMutex();
        }
        /// <summary>
        /// プロファイル取得
        /// </summary>
        public string[] GetProfileNode(string sec)
        {
            // Returns the element names of the section's children, for example {"a","b"} for
            // <a/><b/>, or null when the section is missing. Text children appear as "#text".
            string[] ret = null;
            XmlNode node = m_doc.SelectSingleNode("/top/Profile/" + sec);
            if (node != null)
            {
                ret = new string[node.ChildNodes.Count];
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    ret[i] = node.ChildNodes[i].Name;
                }
            }
            return ret;
        }
        /// <summary>
        /// プロファイル取得
        /// </summary>
        public string GetProfileString(string sec, string param, string def)
        {
            // sec and param are joined straight into an XPath expression, so they must be valid
            // element names or paths. The default is returned only when the section or the param
            // is missing; an empty element yields "".
            string ret = def;
            XmlNode node = m_doc.SelectSingleNode("/top/Profile/" + sec);
            if (node != null)
            {
                XmlNode wk = node.SelectSingleNode(param);
                if (wk != null)
                {
                    ret = wk.InnerText;
                }
            }
            return ret;
        }
        /// <summary>
        /// プロファイル取得
        /// </summary>
        public string[] GetProfileStrings(string sec, string param)
        {
            // Reads a list stored by WriteProfileStrings, taking the InnerText of each child. It
            // returns null when the section or param is missing or has no children.
            string[] ret = null;
            XmlNode node = m_doc.SelectSingleNode("/top/Profile/" + sec);
            if (node != null)
            {
                XmlNode wk = node.SelectSingleNode(param);
                if (wk != null)
                {
                    if (wk.ChildNodes.Count > 0)
                    {
                        ret = new string[wk.ChildNodes.Count];
                        for (int i = 0; i < wk.ChildNodes.Count; i++)
                        {
                            ret[i] = wk.ChildNodes[i].InnerText;
                        }
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// プロファイル取得
        /// </summary>
        public string[] GetProfileStrings(string sec, string param, string def, char ss)
        {
            // The fallback comes from splitting def, for example "a;b" with ';' gives {"a","b"};
            // def must not be null. A stored list replaces the fallback entirely.
            string[] ret = def.Split(ss);
            XmlNode node = m_doc.SelectSingleNode("/top/Profile/" + sec);
            if (node != null)
            {
                XmlNode wk = node.SelectSingleNode(param);
                if (wk != null)
                {
                    if (wk.ChildNodes.Count > 0)
                    {
                        ret = new string[wk.ChildNodes.Count];
                        for (int i = 0; i < wk.ChildNodes.Count; i++)
                        {
                            ret[i] = wk.ChildNodes[i].InnerText;
                        }
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// プロファイル取得
        /// </summary>
        public System.Drawing.Font GetProfileFont(string sec, string param, System.Drawing.Font def)
        {
            // A font is stored as "Name,Size". The default string is built from def, so a missing
            // entry rebuilds def's name and size. For example "Arial,10.5" gives Font("Arial",
            // 10.5f). Any parse failure, such as no comma or a bad number, returns def itself.
            System.Drawing.Font ret = def;
            try
            {
                string szDef = def.Name + "," + def.Size.ToString();
                XmlNode node = m_doc.SelectSingleNode("/top/Profile/" + sec);
                if (node != null)
                {
                    XmlNode wk = node.SelectSingleNode(param);
                    if (wk != null)
                    {
                        szDef = wk.InnerText;
                    }
                }
                string[] strs = szDef.Split(',');
                ret = new Font(strs[0], (float)Convert.ToDouble(strs[1]));
            }
            catch { }
            return ret;
        }
        /// <summary>
        /// プロファイルに書き込み
        /// </summary>
        public void WriteProfileString(string sec, string param, string dat)
        {
            // Creates the section and param elements on demand. A null dat removes the param
            // element but leaves the section in place. The change stays in memory until
            // SaveProfile.
            lock (m_doc)
            {
                XmlNode node = m_doc.SelectSingleNode("/top/Profile");
                XmlNode wk = node.SelectSingleNode(sec);
                if (wk == null)
                {
                    wk = m_doc.CreateNode(XmlNodeType.Element, sec, "");
                    node.AppendChild(wk);
                }
                if (dat != null)
                {
                    XmlNode wk2 = wk.SelectSingleNode(param);
                    if (wk2 == null)
                    {
                        wk2 = m_doc.CreateNode(XmlNodeType.Element, param, "");
                        wk.AppendChild(wk2);
                    }
                    wk2.InnerText = dat;
                }
                else
                {
                    XmlNode wk2 = wk.SelectSingleNode(param);
                    if (wk2 != null)
                    {
                        wk.RemoveChild(wk2);
                    }
                }
            }
        }
        /// <summary>
        /// プロファイルに書き込み
        /// </summary>
        public void WriteProfileStrings(string sec, string param, string[] dats)
        {
            // 排他状態にする
            mu.WaitOne();
            try
            {
                lock (m_doc)
                {
                    XmlNode node = m_doc.SelectSingleNode("/top/Profile");
                    XmlNode wk = node.SelectSingleNode(sec);
                    if (wk == null)
                    {
                        wk = m_doc.CreateNode(XmlNodeType.Element, sec, "");
                        node.AppendChild(wk);
                    }
                    if (dats != null)
                    {
                        XmlNode wk2 = wk.SelectSingleNode(param);
                        if (wk2 == null)
                        {
                            wk2 = m_doc.CreateNode(XmlNodeType.Element, param, "");
                            wk.AppendChild(wk2);
                        }
                        // Clearing old children first stops items from a longer earlier list from
                        // remaining. {"x","y"} becomes <dat>x</dat><dat>y</dat>.
                        if (wk2.InnerXml != "")
                        {
                            wk2.InnerXml = "";
                        }
                        for (int i = 0; i < dats.Length; i++)
                        {
                            XmlNode dat = m_doc.CreateNode(XmlNodeType.Element, "dat", "");
                            dat.InnerText = dats[i];
                            wk2.AppendChild(dat);
                        }
                    }
                    else
                    {
                        XmlNode wk2 = wk.SelectSingleNode(param);
                        if (wk2 != null)
                        {
                            wk.RemoveChild(wk2);
                        }
                    }
                }
            }
            catch { }
            // Mutexの排他を解除する
            mu.ReleaseMutex();
        }
        /// <summary>
        /// プロファイル取得
        /// </summary>
        public int GetProfileInt(string sec, string param, int def)
        {
            int ret = def;
            // The default is passed as text, so a missing entry parses back to def. Stored text
            // that is not an integer, including an empty element, makes Convert.ToInt32 throw.
            string dat = GetProfileString(sec, param, def.ToString());
            ret = Convert.ToInt32(dat);
            return ret;
        }
        /// <summary>
        /// プロファイルに書き込み
        /// </summary>
        public void WriteProfileInt(string sec, string param, int dat)
        {
            WriteProfileString(sec, param, dat.ToString());
        }
        /// <summary>
        /// プロファイル取得
        /// </summary>
        public bool GetProfileBool(string sec, string param, bool def)
        {
            bool ret = def;
            // bool.ToString writes "True" or "False", and Convert.ToBoolean reads these back
            // without regard to case. Other stored text throws.
            string dat = GetProfileString(sec, param, def.ToString());
            ret = Convert.ToBoolean(dat);
            return ret;
        }
        /// <summary>
        /// プロファイルに書き込み
        /// </summary>
        public void WriteProfileBool(string sec, string param, bool dat)
        {
            WriteProfileString(sec, param, dat.ToString());
        }
        /// <summary>
        /// ウインドウの位置を再生
        /// </summary>
        public void OpenWindowRec(Form form, string wname)
        {
            // Reads "X,Y,W,H,state" as written by SaveWindowRec, where state 0 is normal, 1 is
            // maximized and 2 is minimized. An empty X field, stored when the first save happened
            // while maximized or minimized, skips SetBounds but still applies the state.
            string item = GetProfileString("WindowRec", wname, "");
            if (item != "")
            {
                string[] strs = item.Split(',');
                if (strs[0] != "")
                {
                    Rectangle rec = new Rectangle();
                    rec.X = Convert.ToInt32(strs[0]);
                    rec.Y = Convert.ToInt32(strs[1]);
                    rec.Width = Convert.ToInt32(strs[2]);
                    rec.Height = Convert.ToInt32(strs[3]);
                    Rectangle rec2 = Screen.PrimaryScreen.Bounds;
                    // Pulls the window back on screen using only the primary screen. For example,
                    // with a width of 1920, X 1900 and W 800, X becomes 1120 so the right edge
                    // meets the screen edge. The later clamps then stop negative coordinates,
                    // including those from windows wider than the screen.
                    if (rec.X > rec2.Width - 50)
                    {
                        rec.X = rec2.Width - rec.Width;
                    }
                    if (rec.Y > rec2.Height - 50)
                    {
                        rec.Y = rec2.Height - rec.Height;
                    }
                    if (rec.X < 0)
                    {
                        rec.X = 0;
                    }
                    if (rec.Y < 0)
                    {
                        rec.Y = 0;
                    }
                    form.SetBounds(rec.X, rec.Y, rec.Width, rec.Height);
                }
                if (strs[4] == "1")
                {
                    form.WindowState = FormWindowState.Maximized;
                }
                else if (strs[4] == "2")
                {
                    form.WindowState = FormWindowState.Minimized;
                }
            }
            if (m_pNode != null)
            {
                // Matches a Window element whose Name child equals form.Name. Title keeps
                // form.Text as its fallback, while both box flags fall back to false.
                XmlNode node = m_pNode.SelectSingleNode("Window[Name='" + form.Name + "']");
                if (node != null)
                {
                    form.Text = XmlUtil.GetInnerText(node, "Title", form.Text);
                    form.MaximizeBox = XmlUtil.GetInnerBool(node, "MaximizeBox", false);
                    form.MinimizeBox = XmlUtil.GetInnerBool(node, "MinimizeBox", false);
                }
            }
        }
        /// <summary>
        /// ウインドウの位置を再生
        /// </summary>
        public void OpenWindowPos(Form form, string wname)
        {
            // Reads "X,Y" from SaveWindowPos. A position within 50 pixels of the right or bottom
            // edge, or past it, is moved 200 pixels inside. For example, X 1250 on a 1280-wide
            // screen becomes 1080.
            string item = GetProfileString("WindowPos", wname, "");
            if (item != "")
            {
                string[] pos = item.Split(',');
                Point pt = new Point();
                pt.X = Convert.ToInt32(pos[0]);
                pt.Y = Convert.ToInt32(pos[1]);
                Rectangle rec = Screen.PrimaryScreen.Bounds;
                if (pt.X > rec.Width - 50)
                {
                    pt.X = rec.Width - 200;
                }
                if (pt.Y > rec.Height - 50)
                {
                    pt.Y = rec.Height - 200;
                }
                if (pt.X < 0)
                {
                    pt.X = 0;
                }
                if (pt.Y < 0)
                {
                    pt.Y = 0;
                }
                form.Location = pt;
            }
            if (m_pNode != null)
            {
                XmlNode node = m_pNode.SelectSingleNode("Window[Name='" + form.Name + "']");
                if (node != null)
                {
                    form.Text = XmlUtil.GetInnerText(node, "Title", form.Text);
                    form.MaximizeBox = XmlUtil.GetInnerBool(node, "MaximizeBox", false);
                    form.MinimizeBox = XmlUtil.GetInnerBool(node, "MinimizeBox", false);
                }
            }
        }
        /// <summary>
        /// ウインドウのタイトルを再生
        /// </summary>
        public void SetWindowTitle(Form form)
        {
            if (m_pNode != null)
            {
                // Applies only the title, not the box flags that the Open methods also set.
                XmlNode node = m_pNode.SelectSingleNode("Window[Name='" + form.Name + "']/Title");
                if (node != null)
                {
                    form.Text = node.InnerText;
                }
            }
        }
        /// <summary>
        /// ウインドウの位置を保存
        /// </summary>
        public void SaveWindowRec(Form form, string wname)
        {
            // A maximized or minimized form's Bounds are not its normal bounds, so the previously
            // stored X,Y,W,H are reused and only the state code changes. With no earlier entry the
            // result is ",,,,1" or ",,,,2".
            Rectangle rec = form.Bounds;
            string wx = "";
            string wy = "";
            string ww = "";
            string wh = "";
            string item = GetProfileString("WindowRec", wname, "");
            if (item != "")
            {
                string[] strs = item.Split(',');
                wx = strs[0];
                wy = strs[1];
                ww = strs[2];
                wh = strs[3];
            }
            string dat = "";
            if (form.WindowState == FormWindowState.Maximized)
            {
                dat = wx + "," + wy + "," + ww + "," + wh + ",1";
            }
            else if (form.WindowState == FormWindowState.Minimized)
            {
                dat = wx + "," + wy + "," + ww + "," + wh + ",2";
            }
            else
            {
                dat = rec.X + "," + rec.Y + "," + rec.Width + "," + rec.Height + ",0";
            }
            WriteProfileString("WindowRec", wname, dat);
        }
        /// <summary>
        /// ウインドウの位置を保存
        /// </summary>
        public void SaveWindowPos(Form form, string wname)
        {
            Rectangle rec = form.Bounds;
            // Stores only the location, which OpenWindowPos reads back; the size is not saved.
            string dat = rec.X + "," + rec.Y;
            WriteProfileString("WindowPos", wname, dat);
        }
        /// <summary>
        /// カラムの位置を再生
        /// </summary>
        public void OpenListViewColumn(ListView lv, string lname)
        {
            // Parses "header/width" pairs such as "Name/120,Size/60" and matches columns by header
            // text, not by position. Columns with no stored width keep their current width. A
            // stored pair without a slash makes vala[1] throw.
            string item = GetProfileString("ListViewRec", lname, "");
            if (item != "")
            {
                Hashtable ht = new Hashtable();
                string[] headers = item.Split(',');
                for (int i = 0; i < headers.Length; i++)
                {
                    string[] vala = headers[i].Split('/');
                    ht[vala[0]] = vala[1];
                }
                for (int i = 0; i < lv.Columns.Count; i++)
                {
                    ColumnHeader ch = lv.Columns[i];
                    // Stripping '/' and ',' here must match SaveListViewColumn, or lookups miss.
                    // Headers that differ only by these characters, or duplicate headers, share
                    // one width.
                    string wk = (string)ht[ch.Text.Replace("/", "").Replace(",", "")];
                    if (wk != null)
                    {
                        ch.Width = Convert.ToInt32(wk);
                    }
                }
             }
         }
        /// <summary>
        /// カラムの位置を保存
        /// </summary>
        public void SaveListViewColumn(ListView lv, string lname)
        {
            string dat = "";
            for (int i = 0; i < lv.Columns.Count; i++)
            {
                ColumnHeader ch = lv.Columns[i];
                if (dat != "") dat += ",";
                // Removing the two separator characters from header text keeps the stored string
                // unambiguous to split.
                dat = dat + ch.Text.Replace("/", "").Replace(",", "") + "/" + ch.Width.ToString();
            }
            WriteProfileString("ListViewRec", lname, dat);
        }
        /// <summary>
        /// カラムの位置を再生
        /// </summary>
        public void OpenGridViewColumn(DataGridView dgv, string lname)
        {
            // Works like OpenListViewColumn but matches grid columns by HeaderText.
            string item = GetProfileString("GridViewRec", lname, "");
            if (item != "")
            {
                Hashtable ht = new Hashtable();
                string[] headers = item.Split(',');
                for (int i = 0; i < headers.Length; i++)
                {
                    string[] vala = headers[i].Split('/');
                    ht[vala[0]] = vala[1];
                }
                for (int i = 0; i < dgv.Columns.Count; i++)
                {
                    DataGridViewColumn ch = dgv.Columns[i];
                    string wk = (string)ht[ch.HeaderText.Replace("/", "").Replace(",", "")];
                    if (wk != null)
                    {
                        ch.Width = Convert.ToInt32(wk);
                    }
                }
            }
        }
        /// <summary>
        /// カラムの位置を保存
        /// </summary>
        public void SaveGridViewColumn(DataGridView dgv, string lname)
        {
            // Works like SaveListViewColumn but uses grid HeaderText.
            string dat = "";
            for (int i = 0; i < dgv.Columns.Count; i++)
            {
                DataGridViewColumn ch = dgv.Columns[i];
                if (dat != "") dat += ",";
                dat = dat + ch.HeaderText.Replace("/", "").Replace(",", "") + "/" + ch.Width.ToString();
            }
            WriteProfileString("GridViewRec", lname, dat);
        }
        /// <summary>
        /// SplitContainerサイズを再生
        /// </summary>
        public void OpenSplitContainer(SplitContainer spc, string lname)
        {
            string item = GetProfileString("SplitContainerRect", lname, "");
            if (item != "")
            {
                string[] props = item.Split(',');
                // Location and size are restored before SplitterDistance, so the distance is
                // applied against the restored size. The format is "X,Y,W,H,distance" from
                // SaveSplitContainer.
                spc.Location = new Point(Convert.ToInt32(props[0])
                                           , Convert.ToInt32(props[1]));
                spc.Size = new Size(Convert.ToInt32(props[2])
                                           , Convert.ToInt32(props[3]));
                spc.SplitterDistance = Convert.ToInt32(props[4]);

            }
        }
        /// <summary>
        /// SplitContainerサイズを保存
        /// </summary>
        public void SaveSplitContainer(SplitContainer spc, string lname)
        {
            string dat = spc.Location.X.ToString()
                       + "," + spc.Location.Y.ToString()
                       + "," + spc.Size.Width.ToString()
                       + "," + spc.Size.Height.ToString()
                       + "," + spc.SplitterDistance.ToString();
            WriteProfileString("SplitContainerRect", lname, dat);
        }
        /// <summary>
        /// TreeViewを再生
        /// </summary>
        public void SetSelectTreeNode(TreeView tv, TreeNodeCollection Nodes, string[] tmp, int dep)
        {
            // Walks the path one level at a time, comparing node Text with tmp[dep], and selects
            // the node when the last segment matches. After a recursive call returns, outer levels
            // keep scanning their siblings, so with duplicate texts a later full match can replace
            // the selection.
            for (int i = 0; i < Nodes.Count; i++)
            {
                if (Nodes[i].Text == tmp[dep])
                {
                    if (dep == tmp.Length - 1)
                    {
                        tv.SelectedNode = Nodes[i];
                        return;
                    }
                    else 
                    {
                        SetSelectTreeNode(tv, Nodes[i].Nodes, tmp, dep+1);
                    }
                }
            }
        }
        public void OpenTreeView(TreeView tv, string lname)
        {
            string item = GetProfileString("TreeView", lname, "");
            if (item != "")
            {
                // The path is split on '/', so a node whose text contains '/' cannot be matched.
                string[] spp = item.Split('/');
                int i = 0;
                SetSelectTreeNode(tv, tv.Nodes, spp, i);
            }
        }
        /// <summary>
        /// TreeView保存
        /// </summary>
        public string SaveTreePath(TreeNode tNode, string path)
        {
            // Prepends each ancestor's text while recursing to the root; for example, "c" under
            // "b" under root "a" gives "a/b/c". A null node returns path unchanged, so no
            // selection yields "".
            if (tNode != null)
            {
                if (path != "")
                {
                    path = tNode.Text + "/" + path;
                }
                else {
                    path = tNode.Text;
                }
                path = SaveTreePath(tNode.Parent, path);
            }
            return path;
        }
        public void SaveTreeView(TreeView tv, string lname)
        {
            TreeNode tNode = tv.SelectedNode;
            string path = "";
            path = SaveTreePath(tNode, path);
            // When no node is selected an empty string is stored, and OpenTreeView then skips the
            // restore.
            WriteProfileString("TreeView", lname, path);
        }
        /// <summary>
        /// ツールストリップ配置
        /// </summary>
        public class ToolStripLayout
        {
            /// <summary>
            /// Holds one saved tool strip placement: its panel name, its row index and its X/Y
            /// inside that row, plus the strip to be joined.
            /// </summary>
            public string PanelName = "";
            public int Row = -1;
            public int X = -1;
            public int Y = -1;
            public ToolStrip ToolS = null;
        }
        public class PanelComparer : IComparer
        {
            /// <summary>
            /// Panel index; within a row, 0 orders strips by X and any other value orders them by
            /// Y.
            /// </summary>
            public int pno = -1;
            public int Compare(object x, object y)
            {
                ToolStripLayout tsx = (ToolStripLayout)x;
                ToolStripLayout tsy = (ToolStripLayout)y;
                int ret = 0;
                if (tsx.Row < tsy.Row)
                {
                    ret = -1;
                }
                else if (tsx.Row > tsy.Row)
                {
                    ret = 1;
                }
                else
                {
                    if (pno == 0)
                    {
                        if (tsx.X < tsy.X)
                        {
                            ret = -1;
                        }
                        else if (tsx.X > tsy.X)
                        {
                            ret = 1;
                        }
                        else
                        {
                            ret = 0;
                        }
                    }
                    else
                    {
                        if (tsx.Y < tsy.Y)
                        {
                            ret = -1;
                        }
                        else if (tsx.Y > tsy.Y)
                        {
                            ret = 1;
                        }
                        else
                        {
                            ret = 0;
                        }
                    }
                }
                return ret;
            }
        }
        /// <summary>
        /// Keeps layouts whose panel name equals spname exactly and whose row equals row, then
        /// sorts them with the comparer so Join receives them in order along the row.
        /// </summary>
        public ArrayList GetPanelRow(ArrayList ar, string spname, int row, int panelno)
        {
            ArrayList newar = new ArrayList();
            for (int i = 0; i < ar.Count; i++)
            {
                ToolStripLayout wktsl = (ToolStripLayout)ar[i];
                if (wktsl.PanelName == spname
                    && wktsl.Row == row)
                {
                    newar.Add(wktsl);
                }
            }
            PanelComparer pc = new PanelComparer();
            pc.pno = panelno;
            newar.Sort(pc);
            return newar;
        }
        /// <summary>
        /// Each strip's entry is "panel,row,x,y" from SaveToolStripPanel. Only entries whose panel
        /// starts with panelname are collected. With mflg 1, strips saved under other panels are
        /// hidden, and strips with no entry are left alone.
        /// </summary>
        public void OpenToolStripPanel(ToolStripPanel[] tsp, ToolStrip[] ts, string panelname, int mflg)
        {
            ArrayList ar = new ArrayList();
            for (int i = 0; i < ts.Length; i++)
            {
                string item = GetProfileString("ToolStrip", ts[i].Name, "");
                if (item != "")
                {
                    string[] prf = item.Split(',');
                    if (prf[0].StartsWith(panelname))
                    {
                        ToolStripLayout wktsl = new ToolStripLayout();
                        wktsl.ToolS = ts[i];
                        wktsl.PanelName = prf[0];
                        wktsl.Row = Convert.ToInt32(prf[1]);
                        wktsl.X = Convert.ToInt32(prf[2]);
                        wktsl.Y = Convert.ToInt32(prf[3]);
                        ar.Add(wktsl);
                    }
                    else
                    {
                        if (mflg == 1)
                        {
                            ts[i].Visible = false;
                        }
                    }
                }
            }
            if (ar.Count > 0)
            {
                for (int ix = 0; ix < tsp.Length; ix++)
                {
                    // Rows 0 to 19 are joined in that order, so rows at index 20 or higher are
                    // never restored. An entry whose panel only shares the prefix without
                    // equalling a tsp name is not joined either.
                    for (int jx = 0; jx < 20; jx++)
                    {
                        ArrayList dar = GetPanelRow(ar, tsp[ix].Name, jx, ix);
                        if (dar.Count > 0)
                        {
                            for (int kx = 0; kx < dar.Count; kx++)
                            {
                                ToolStripLayout wktsl = (ToolStripLayout)dar[kx];
                                tsp[ix].Join(wktsl.ToolS, wktsl.X, wktsl.Y);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// tst holds pairs {stripName, panelName}. An unlisted strip is given "toolStripPanel1".
        /// </summary>
        public string GetPanelName(string[][] tst, string name)
        {
            for (int i = 0; i < tst.Length; i++)
            {
                if (tst[i][0] == name)
                {
                    return tst[i][1];
                }
            }
            return "toolStripPanel1";
        }
        /// <summary>
        /// ツールストリップの位置を保存
        /// </summary>
        public void SaveToolStripPanel(ToolStripPanel[] tsp, string savestrip, string savewmsg, string[][] tst)
        {
            // With savestrip null, every strip in every panel row is saved under its current
            // panel. Otherwise only savestrip keeps its current panel, and the rest are recorded
            // under the panel that tst assigns them. y records whether savestrip was found.
            int y = 0;
            for (int i = 0; i < tsp.Length; i++)
            {
                for (int j = 0; j < tsp[i].Rows.Length; j++)
                {
                    for (int jx = 0; jx < tsp[i].Rows[j].Controls.Length; jx++)
                    {
                        string key = tsp[i].Rows[j].Controls[jx].Name;
                        if (savestrip == null)
                        {
                            string val = tsp[i].Name + "," + j + "," + tsp[i].Rows[j].Controls[jx].Bounds.X
                                       + "," + tsp[i].Rows[j].Controls[jx].Bounds.Y;
                            WriteProfileString("ToolStrip", key, val);
                        }
                        else 
                        {
                            if (savestrip == key)
                            {
                                string val = tsp[i].Name + "," + j + "," + tsp[i].Rows[j].Controls[jx].Bounds.X
                                           + "," + tsp[i].Rows[j].Controls[jx].Bounds.Y;
                                WriteProfileString("ToolStrip", key, val);
                                y = 1;
                            }
                            else 
                            {
                                string tname = GetPanelName(tst, key);
                                string val = tname + "," + j + "," + tsp[i].Rows[j].Controls[jx].Bounds.X
                                           + "," + tsp[i].Rows[j].Controls[jx].Bounds.Y;
                                WriteProfileString("ToolStrip", key, val);
                            }
                        }
                    }
                }
            }
            // If the named strip sits in no panel row, savewmsg is stored as its raw entry.
            // OpenToolStripPanel parses it as "panel,row,x,y" when it matches the panel prefix,
            // and can hide the strip otherwise.
            if (savestrip != null && y == 0)
            {
                WriteProfileString("ToolStrip", savestrip, savewmsg);
            }
        }
    }
}
