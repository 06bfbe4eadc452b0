using System;
using System.Collections;
using System.Xml;
using System.IO;

namespace quaneTro
{
    /// <summary>
    /// Holds one layout: margins, band count and band height, a default item list, item lists keyed
    /// by ks, and the SyourokuDoc entries to write out. It loads from a layout file or from the XML
    /// that ToString writes. Its helpers cut text blocks out of bracket-headed source text and
    /// place that text into items.
    /// </summary>
    public class SyourokuInfo
    {
        /// <summary>
        /// Pairs a key with its own item list. GetKsItems returns the list of the first entry whose
        /// ks matches, so a later entry with the same key is never reached.
        /// </summary>
        public class KsSyourokuInfo
        {
            public string ks = "";
            public ArrayList m_items = new ArrayList();
        }

        /// <summary>
        /// Copies the header values and adds the same SyourokuDoc references to the new m_mis, so a
        /// change made to a doc through either instance shows in both. The new instance's m_items
        /// and m_kss start empty.
        /// </summary>
        public SyourokuInfo Clone()
        {
            SyourokuInfo dest = new SyourokuInfo();
            dest.m_div = m_div;
            dest.m_drawbox = m_drawbox;
            dest.m_mleft = m_mleft;
            dest.m_mright = m_mright;
            dest.m_mtop = m_mtop;
            dest.m_mbottom = m_mbottom;
            dest.m_LayHeight = m_LayHeight;
            for (int i = 0; i < m_mis.Count; i++)
            {
                SyourokuDoc src = (SyourokuDoc)m_mis[i];
                dest.m_mis.Add(src);
            }
            return dest;
        }
        /// <summary>
        /// Number of bands the printable height is split into. The layout-file branch of the
        /// constructor divides by it, so a Div of 0 there makes that division throw.
        /// </summary>
        public int m_div = 0;
        public bool m_drawbox = true;
        /// <summary>
        /// These margin defaults match the fallbacks the layout-file branch passes. The XML-text
        /// branch passes -1 as its fallback instead.
        /// </summary>
        public int m_mleft = 100;
        public int m_mright = 100;
        public int m_mtop = 150;
        public int m_mbottom = 120;
        /// <summary>
        /// Height of one band. The layout-file branch computes it from the margins and m_div; the
        /// XML-text branch reads back the stored value.
        /// </summary>
        public int m_LayHeight = 0;

        /// <summary>
        /// Default item list. GetKsItems returns it when no m_kss key matches, and ToString writes
        /// it for any doc whose own list is empty.
        /// </summary>
        public ArrayList m_items = new ArrayList();
        /// <summary>
        /// SyourokuDoc entries, added by SetMi or by the XML-text constructor, each written as a
        /// Doc element by ToString.
        /// </summary>
        public ArrayList m_mis = new ArrayList();
        /// <summary>
        /// KsSyourokuInfo entries, filled only from the Kss section of a layout file.
        /// </summary>
        public ArrayList m_kss = new ArrayList();

        public SyourokuInfo()
        {
        }

        /// <summary>
        /// Keeps items ordered by y, then by x. The new item goes before the first item with a
        /// greater y, or with the same y and a greater x. With items (y10,x5) and (y20,x0),
        /// inserting (y10,x7) skips index 0 because 7 is not below 5, then goes in at index 1
        /// because 10 &lt; 20. An exact tie on both y and x lands after the existing item.
        /// </summary>
        public void InsertItem(ArrayList items, SyourokuItem ld)
        {
            for (int i = 0; i < items.Count; i++)
            {
                SyourokuItem dest = (SyourokuItem)items[i];
                if (ld.y < dest.y)
                {
                    items.Insert(i, ld);
                    return;
                }
                else if (ld.y == dest.y)
                {
                    if (ld.x < dest.x)
                    {
                        items.Insert(i, ld);
                        return;
                    }
                }
            }
            items.Add(ld);
        }
        /// <summary>
        /// Reads each child of pNode as an item and inserts it in y/x order. The element names here
        /// (Width, Height, FontSize) differ from the W, H and FS names that SyourokuItem(XmlNode)
        /// and SetXmlData use, so layout files and serialized items are not interchangeable. orgh
        /// is left at -1.
        /// </summary>
        public void SetLayItem(ArrayList items, XmlNode pNode)
        {
            for (int i = 0; i < pNode.ChildNodes.Count; i++)
            {
                SyourokuItem ld = new SyourokuItem();
                ld.type = XmlUtil.GetInnerText(pNode.ChildNodes[i], "Type", "");
                ld.title = XmlUtil.GetInnerText(pNode.ChildNodes[i], "Title", "");
                ld.deltitle = XmlUtil.GetInnerBool(pNode.ChildNodes[i], "DelTitle", false);
                ld.deltail = XmlUtil.GetInnerBool(pNode.ChildNodes[i], "DelTail", false);
                ld.x = XmlUtil.GetInnerInt(pNode.ChildNodes[i], "X", -1);
                ld.y = XmlUtil.GetInnerInt(pNode.ChildNodes[i], "Y", -1);
                ld.w = XmlUtil.GetInnerInt(pNode.ChildNodes[i], "Width", -1);
                ld.h = XmlUtil.GetInnerInt(pNode.ChildNodes[i], "Height", -1);
                ld.multline = XmlUtil.GetInnerBool(pNode.ChildNodes[i], "MultLine", false);
                ld.fs = XmlUtil.GetInnerInt(pNode.ChildNodes[i], "FontSize", 32);
                ld.gkan = XmlUtil.GetInnerInt(pNode.ChildNodes[i], "GKan", 18);
                ld.cols = XmlUtil.GetInnerInt(pNode.ChildNodes[i], "Cols", 1);
                ld.rows = XmlUtil.GetInnerInt(pNode.ChildNodes[i], "Rows", 1);
                ld.expand = XmlUtil.GetInnerBool(pNode.ChildNodes[i], "Expand", false);
                ld.wexpand = XmlUtil.GetInnerBool(pNode.ChildNodes[i], "WExpand", false);
                InsertItem(items, ld);
            }
        }
        /// <summary>ファイルから照録の設定を行う</summary>
        public SyourokuInfo(string fname)
        {
            XmlDocument doc;
            XmlNode pNode;
            int i;

            // A leading '<' treats the argument as the XML text that ToString produces; anything
            // else is taken as a file path. An empty string throws here, because Substring needs
            // at least one character.
            if (fname.Substring(0, 1) == "<")
            {
                doc = new XmlDocument();
                // With no resolver set, external references in the loaded XML are not fetched.
                doc.XmlResolver = null;
                doc.LoadXml(fname);
                pNode = doc.SelectSingleNode("/top/Header");
                // Every header value falls back to -1 here, unlike the margin defaults used in the
                // file branch.
                m_div = XmlUtil.GetInnerInt(pNode, "Div", -1);
                m_drawbox = XmlUtil.GetInnerBool(pNode, "DrawBox", false);
                m_mleft = XmlUtil.GetInnerInt(pNode, "mLeft", -1);
                m_mright = XmlUtil.GetInnerInt(pNode, "mRight", -1);
                m_mtop = XmlUtil.GetInnerInt(pNode, "mTop", -1);
                m_mbottom = XmlUtil.GetInnerInt(pNode, "mBottom", -1);
                m_LayHeight = XmlUtil.GetInnerInt(pNode, "LayHeight", -1);

                // The Docs and Items nodes must both exist, because their ChildNodes are read
                // without a null check.
                pNode = doc.SelectSingleNode("/top/Docs");
                for (i = 0; i < pNode.ChildNodes.Count; i++)
                {
                    SyourokuDoc ld = new SyourokuDoc(pNode.ChildNodes[i]);
                    m_mis.Add(ld);
                }

                pNode = doc.SelectSingleNode("/top/Items");
                for (i = 0; i < pNode.ChildNodes.Count; i++)
                {
                    SyourokuItem ld = new SyourokuItem(pNode.ChildNodes[i]);
                    m_items.Add(ld);
                }
            }
            else if (File.Exists(fname))
            {
                doc = new XmlDocument();
                doc.XmlResolver = null;
                // If the path does not exist, this branch is skipped and every field keeps its
                // initializer value, with all lists empty.
                doc.Load(fname);

                pNode = doc.SelectSingleNode("/top/Layout");
                // Without a Layout node nothing further is read, Kss included, since the Kss
                // lookup sits inside this block.
                if (pNode != null)
                {
                    m_drawbox = XmlUtil.GetInnerBool(pNode, "DrawBox", true);
                    m_mleft = XmlUtil.GetInnerInt(pNode, "Margin/Left", 100);
                    m_mright = XmlUtil.GetInnerInt(pNode, "Margin/Right", 100);
                    m_mtop = XmlUtil.GetInnerInt(pNode, "Margin/Top", 150);
                    m_mbottom = XmlUtil.GetInnerInt(pNode, "Margin/Bottom", 120);
                    m_div = XmlUtil.GetInnerInt(pNode, "Div", 3);
                    // Band height is the A4-style page span minus the top and bottom margins,
                    // split into m_div bands. With the defaults, (2970 - 150 - 120) / 3 = 900,
                    // using integer division.
                    m_LayHeight = (2970 - m_mtop - m_mbottom) / m_div;

                    pNode = doc.SelectSingleNode("/top/Layout/Items");
                    if (pNode != null)
                    {
                        SetLayItem(m_items, pNode);
                    }
                    pNode = doc.SelectSingleNode("/top/Kss");
                    if (pNode != null)
                    {
                        for (i = 0; i < pNode.ChildNodes.Count; i++)
                        {
                            string ks = XmlUtil.GetInnerText(pNode.ChildNodes[i], "Key", "");
                            // Entries with an empty Key are skipped. An entry that has a key must
                            // also have an Items child, because SetLayItem reads the ChildNodes of
                            // pNode2 directly.
                            if (ks != "")
                            {
                                KsSyourokuInfo kss = new KsSyourokuInfo();
                                kss.ks = ks;
                                XmlNode pNode2 = pNode.ChildNodes[i].SelectSingleNode("Items");
                                SetLayItem(kss.m_items, pNode2);
                                m_kss.Add(kss);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so the caller's changes land in this object. An
        /// unknown or empty key falls back to m_items.
        /// </summary>
        public ArrayList GetKsItems(string ks)
        {
            for (int i = 0; i < m_kss.Count; i++)
            {
                KsSyourokuInfo kss = (KsSyourokuInfo)m_kss[i];
                if (kss.ks == ks)
                {
                    return kss.m_items;
                }
            }
            return m_items;
        }

        /// <summary>
        /// Writes each item as an Item element under /top/Items, in the same layout that
        /// GetItemsString reads back. The Shift_JIS declaration stays part of the returned
        /// OuterXml.
        /// </summary>
        public string MakeItemsString(ArrayList ar)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?>"
                + "<top><Items/></top>");
            XmlNode pNode = doc.SelectSingleNode("/top/Items");
            for (int i = 0; i < ar.Count; i++)
            {
                SyourokuItem ld = (SyourokuItem)ar[i];
                ld.SetXmlData(pNode);
            }
            return doc.OuterXml;
        }
        /// <summary>
        /// The input must contain /top/Items, or the ChildNodes read fails. Every child becomes an
        /// item in document order, with no y/x sorting.
        /// </summary>
        public ArrayList GetItemsString(string nai)
        {
            ArrayList ar = new ArrayList();
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(nai);
            XmlNode pNode = doc.SelectSingleNode("/top/Items");
            for (int i = 0; i < pNode.ChildNodes.Count; i++)
            {
                SyourokuItem ld = new SyourokuItem(pNode.ChildNodes[i]);
                ar.Add(ld);
            }
            return ar;
        }


        /// <summary>MIを追加する</summary>
        public void SetMi(int Id, int dbno, int dvdno, string ks, string file)
        {
            // The new doc has an empty m_items, so ToString writes the shared m_items for it. dbno
            // is kept in memory only; SyourokuDoc.SetXmlData does not write it.
            SyourokuDoc mi = new SyourokuDoc();
            mi.Id = Id;
            mi.dbno = dbno;
            mi.dvdno = dvdno;
            mi.ks = ks;
            mi.file = file;
            m_mis.Add(mi);
        }

        /// <summary>
        /// Collects the block headed by the line that contains ttmp[0]. ktype 1 selects the ( )
        /// markers and ktype 2 selects the 【 】 markers; 0 or less returns an empty string. The
        /// heading line gives the text after its first closing mark. Each later non-empty line is
        /// appended after CRLF until a line starts with the opening mark.
        /// </summary>
        public string GetBijString(string[] ttmp, int ktype, string bij)
        {
            string nn = "";
            if (ktype > 0)
            {
                StringReader sr = new StringReader(bij);
                string str = "";
                string[] seg = "),】".Split(',');
                string[] starts = "(,【".Split(',');
                int mode = 0;
                str = sr.ReadLine();
                while (str != null)
                {
                    if (str.IndexOf(ttmp[0]) > -1)
                    {
                        int n = str.IndexOf(seg[ktype - 1]);
                        // The mark must sit past position 0; a heading that starts with its
                        // closing mark keeps nn unchanged.
                        if (n > 0)
                        {
                            nn = str.Substring(n + 1);
                        }
                        mode = 1;
                    }
                    else
                    {
                        // Blank lines inside the block are skipped rather than appended, and they
                        // do not end it.
                        if (mode == 1)
                        {
                            if (str != "")
                            {
                                if (str.Substring(0, 1) != starts[ktype - 1])
                                {
                                    nn = nn + "\r\n" + str;
                                }
                                else
                                {
                                    return nn;
                                }
                            }
                        }
                    }
                    str = sr.ReadLine();
                }
            }
            return nn;
        }
        /// <summary>
        /// Checks whether line, which starts with head, carries a bracketed prefix such as "(12)".
        /// The text between head and the first ehead goes to StringUtil. When the check reports 0,
        /// the line continues the block, and numtitlelen gets the offset just past ehead: "(12)abc"
        /// gives n1 = 3 and numtitlelen = 4. Any other result ends the block.
        /// </summary>
        public bool IsEndLayData(string line, string head, string ehead, ref int numtitlelen)
        {
            numtitlelen = -1;
            // A line that does not start with head is never an end line, and numtitlelen stays -1.
            if (line.Substring(0, 1) != head)
            {
                return false;
            }
            int n1 = line.IndexOf(ehead);
            string nums = line.Substring(1, n1 - 1);
            StringUtil su = new StringUtil();
            string nume = su.ToHankaku(nums, 0);
            if (su.IsNumber(nume) == 0)
            {
                numtitlelen = n1 + 1;
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Extracts one titled block from bij. titles has the form "heading" or "heading-prefix".
        /// The first character of the heading picks the bracket style: type 1 for "(", type 2 for
        /// "【", otherwise 0. The heading line sets where collection starts; following lines are
        /// appended until a line opens a new bracket of the same style. Leading CR/LF characters
        /// are trimmed off the result.
        /// </summary>
        public string GetTitleData(string bij, string titles, SyourokuItem lo, int flg)
        {
            char[] delch = "\r\n".ToCharArray();
            string nn = "";
            int type = 0;
            // strs[1], when present, limits later lines to those that start with that prefix;
            // lines without it are skipped.
            string[] strs = titles.Split('-');
            if (strs[0].Substring(0, 1) == "(")
            {
                type = 1;
            }
            else if (strs[0].Substring(0, 1) == "【")
            {
                type = 2;
            }

            StringReader sr = new StringReader(bij);
            string str = "";
            string[] seg = "),】".Split(',');
            string[] starts = "(,【".Split(',');
            int mode = 0;
            str = sr.ReadLine();
            while (str != null)
            {
                if (str.IndexOf(strs[0]) > -1)
                {
                    // The split is made at the full-width closing bracket whatever the type, so a
                    // heading with no 】 past position 0 is matched but contributes nothing.
                    int n = str.IndexOf("】");
                    if (n > 0)
                    {
                        string tmp = str.Substring(n + 1);
                        // A heading with nothing after its bracket starts multi-line collection.
                        // Its own line is kept only when multline is set and deltitle is off.
                        if(tmp == "")
                        {
                            mode = 1;
                            if (lo.multline)
                            {
                                if (!lo.deltitle)
                                {
                                    nn = str;
                                }
                            }
                        }
                        else
                        {
                            // When text follows the heading on the same line, that text is the
                            // value. Later lines are collected only when flg is 1, which
                            // GetBijData receives from callers other than the BIJ case.
                            if (flg == 1)
                            {
                                mode = 1;
                            }
                            if (!lo.deltitle)
                            {
                                nn = str;
                            }
                            else
                            {
                                nn = tmp;
                            }
                            str = null;
                        }
                        // deltail cuts a trailing parenthesized note in full-width or ASCII form:
                        // "abc（def）" becomes "abc". The cut is made only when the opening bracket
                        // is past position 0.
                        if (lo.deltail)
                        {
                            if (nn.EndsWith("）"))
                            { 
                                int n2 = nn.LastIndexOf("（");
                                if (n2 > 0)
                                {
                                    nn = nn.Substring(0, n2);
                                }
                            }
                            else if (nn.EndsWith(")"))
                            {
                                int n2 = nn.LastIndexOf("(");
                                if (n2 > 0)
                                {
                                    nn = nn.Substring(0, n2);
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (mode == 1)
                    {
                        if (str != "")
                        {
                            // Reaching a non-empty line that starts with the heading's bracket
                            // style ends the block.
                            if (type == 1)
                            {
                                if (str.StartsWith("("))
                                {
                                    return nn.TrimStart(delch);
                                }
                            }
                            else if (type == 2)
                            {
                                if (str.StartsWith("【"))
                                {
                                    return nn.TrimStart(delch);
                                }
                            }

                            int slen = -1;
                            // The type == 0 test comes first, so IsEndLayData is never called with
                            // starts[-1].
                            if (type == 0 || !IsEndLayData(str, starts[type - 1], seg[type - 1], ref slen))
                            {
                                if (strs.Length > 1)
                                {
                                    int n = str.IndexOf(strs[1]);
                                    if (n == 0)
                                    {
                                        if (nn != "")
                                        {
                                            nn += "\r\n";
                                        }
                                        if (!lo.deltitle)
                                        {
                                            nn += str;
                                        }
                                        else
                                        {
                                            // With deltitle, the matched prefix is removed: prefix
                                            // "・" on "・abc" appends "abc".
                                            nn += str.Substring(strs[1].Length);
                                        }
                                    }
                                }
                                else
                                {
                                    // slen is -1 unless IsEndLayData found a bracketed prefix to
                                    // skip. Example: bij "【A】", "x", "y", "【B】" on separate lines,
                                    // with titles "【A】", gives "x\r\ny".
                                    if (slen == -1)
                                    {
                                        nn = nn + "\r\n" + str;
                                    }
                                    else
                                    {
                                        nn = nn + "\r\n" + str.Substring(slen);
                                    }
                                }
                            }
                            else
                            {
                                return nn.TrimStart(delch);
                            }
                        }
                    }
                }
                str = sr.ReadLine();
            }
            return nn.TrimStart(delch);
        }

        /// <summary>
        /// lo.title may list alternatives split by '/'. Each is tried in order and the first
        /// non-empty result wins. An empty title returns bij unchanged. If no alternative matches,
        /// the result is an empty string.
        /// </summary>
        public string GetBijData(string bij, SyourokuItem lo, int flg)
        {
            string nn = "";
            int type = 0;
            if (lo.title != "")
            {
                string[] tstr = lo.title.Split('/');
                for (int j = 0; j < tstr.Length; j++)
                {
                    string res = GetTitleData(bij, tstr[j], lo, flg);
                    if (res != "" && res != null)
                    {
                        return res;
                    }
                }
            }
            else
            {
                return bij;
            }
            return "";
        }
        /// <summary>
        /// One embedded image found in marked-up text: its caption, id, and the size and
        /// compression values from its TiffItem.
        /// </summary>
        public class SyourokuImageInfo
        {
            public string Title = "";
            public int ID = -1;
            public int Pw = -1;
            public int Ph = -1;
            public int ImageType = -1;
            public byte[] Image = null;
            public int x = -1;
            public int y = -1;
            public int w = -1;
            public int h = -1;
            public int fs = -1;            
        }
        /// <summary>
        /// Walks sdrj one character at a time. Characters inside &lt; &gt; build the tag, and
        /// characters outside build the caption. CR and LF are dropped. Both buffers are cleared at
        /// every '&gt;', so the caption is only the text between the previous tag and this one. An
        /// EMI tag adds an entry only when its ID is at least 0 and pd has a TiffItem for that id.
        /// </summary>
        public ArrayList SetDrjImageInfo(ixriTecDoc pd, string sdrj)
        {
            ArrayList ar = new ArrayList();
            StringUtil su = new StringUtil();
            char[] cDoc = sdrj.ToCharArray();
            string gaiji = "";
            string strTit = "";
            int gaijiMode = 0;
            for (int i = 0; i < cDoc.Length; i++)
            {
                if (cDoc[i] == '<')
                {
                    gaijiMode = 1;
                }
                else if (cDoc[i] == '>')
                {
                    gaijiMode = 0;
                    if (gaiji.StartsWith("EMI "))
                    {
                        int id = su.GetTagValInt(gaiji, "ID", -1);
                        if (id > -1)
                        {
                            TiffItem ti = pd.GetTiffItem(id);
                            if (ti != null)
                            {
                                SyourokuImageInfo ld = new SyourokuImageInfo();
                                ld.Title = strTit;
                                ld.ID = id;
                                ld.Pw = ti.GetValue(TiffItem.Pw);
                                ld.Ph = ti.GetValue(TiffItem.Ph);
                                ld.ImageType = ti.GetValue(TiffItem.Pcompress);
                                ar.Add(ld);
                            }
                        }
                    }
                    gaiji = "";
                    strTit = "";
                }
                else if (cDoc[i] == '\r')
                {
                }
                else if (cDoc[i] == '\n')
                {
                }
                else
                {
                    if (gaijiMode == 0)
                    {
                        strTit = strTit + "" + cDoc[i];
                    }
                    else
                    {
                        gaiji = gaiji + "" + cDoc[i];
                    }
                }
            }
            return ar;
        }

        public ArrayList SetDrjImageInfo(ixriTecDoc.DocSdoInfo dsi, string sdrj)
        {
            ArrayList ar = new ArrayList();
            StringUtil su = new StringUtil();
            char[] cDoc = sdrj.ToCharArray();
            string gaiji = "";
            string strTit = "";
            int gaijiMode = 0;
            for (int i = 0; i < cDoc.Length; i++)
            {
                if (cDoc[i] == '<')
                {
                    gaijiMode = 1;
                }
                else if (cDoc[i] == '>')
                {
                    gaijiMode = 0;
                    if (gaiji.StartsWith("IMG "))
                    {
                    }
                    gaiji = "";
                    strTit = "";
                }
                else if (cDoc[i] == '\r')
                {
                }
                else if (cDoc[i] == '\n')
                {
                }
                else
                {
                    if (gaijiMode == 0)
                    {
                        strTit = strTit + "" + cDoc[i];
                    }
                    else
                    {
                        gaiji = gaiji + "" + cDoc[i];
                    }
                }
            }
            return ar;
        }


        /// <summary>
        /// Fills the items in place. Text items get their title, text-source types get the block
        /// that GetBijData cuts from the matching source, and SetLayoutText lays each out into
        /// Objs. Objs is appended to and never cleared here, so calling this twice on the same
        /// items adds a second set of objects.
        /// </summary>
        public void SetLayoutData(ixriTecDoc pd, ArrayList Items, string bij, string abj, string clj, string dej, string drj, int imgtype, int imgno)
        {
            string nn = "";

            for (int i = 0; i < Items.Count; i++)
            {
                SyourokuItem ld = (SyourokuItem)Items[i];
                if (ld.type == "Text")
                {
                    // A Text item lays out its title literally, with no lookup in any source.
                    ld.SetLayoutText(ld.title);
                }
                else if (ld.type == "BIJ")
                {
                    // BIJ passes flg 0, so a heading with inline text yields only that line. The
                    // other sources pass 1 and keep collecting the following lines.
                    ld.SetLayoutText(GetBijData(bij, ld, 0));
                }
                else if (ld.type == "ABJ")
                {
                    ld.SetLayoutText(GetBijData(abj, ld, 1));
                }
                else if (ld.type == "CLJ")
                {
                    ld.SetLayoutText(GetBijData(clj, ld, 1));
                }
                else if (ld.type == "ABCLJ")
                {
                    // ABCLJ reads abj unless abj is an empty string, in which case it reads clj.
                    if (abj != "")
                    {
                        ld.SetLayoutText(GetBijData(abj, ld, 1));
                    }
                    else
                    {
                        ld.SetLayoutText(GetBijData(clj, ld, 1));
                    }
                }
                else if (ld.type == "DEJ")
                {
                    ld.SetLayoutText(GetBijData(dej, ld, 1));
                }
                else if(ld.type == "Image")
                {
                    // The image id is used as given, and fields are set only when pd holds a
                    // TiffItem for it.
                    if(imgno > -1)
                    {
                        TiffItem ti = pd.GetTiffItem(imgno);
                        if(ti != null)
                        {
                            ld.ID = imgno;
                            ld.Pw = ti.GetValue(TiffItem.Pw);
                            ld.Ph = ti.GetValue(TiffItem.Ph);
                            ld.ImageType = ti.GetValue(TiffItem.Pcompress);
                        }
                    }
                }
                else if (ld.type == "Images")
                {
                    ld.Images = SetDrjImageInfo(pd, drj);
                }
            }
        }
        /// <summary>
        /// Returns laid-out copies and leaves Items unchanged. Each result is a Clone with Text or
        /// image fields filled, but SetLayoutText is not run, so Objs stays empty. A null pd leaves
        /// Image and Images items without image data.
        /// </summary>
        public ArrayList GetLayoutData(ixriTecDoc pd, ArrayList Items, string bij, string abj, string clj, string dej, string drj,
            int imgtype, int imgno)
        {
            ArrayList ar = new ArrayList();

            for (int i = 0; i < Items.Count; i++)
            {
                SyourokuItem ld = (SyourokuItem)Items[i];
                SyourokuItem item = ld.Clone();
                if (ld.type == "Text")
                {
                    item.Text = ld.title;
                }
                else if (ld.type == "BIJ")
                {
                    item.Text = GetBijData(bij, ld, 0);
                }
                else if (ld.type == "ABJ")
                {
                    item.Text = GetBijData(abj, ld, 1);
                }
                else if (ld.type == "CLJ")
                {
                    item.Text = GetBijData(clj, ld, 1);
                }
                else if (ld.type == "ABCLJ")
                {
                    if (abj != "")
                    {
                        item.Text = GetBijData(abj, ld, 1);
                    }
                    else
                    {
                        item.Text = GetBijData(clj, ld, 1);
                    }
                }
                else if (ld.type == "DEJ")
                {
                    item.Text = GetBijData(dej, ld, 1);
                }
                else if(ld.type == "Image")
                {
                    if(pd != null)
                    {
                        if (imgno > -1)
                        {
                            // This overload looks up imgno + 1 and stores that as the ID, unlike
                            // SetLayoutData, which uses imgno as given.
                            TiffItem ti = pd.GetTiffItem(imgno + 1);
                            if (ti != null)
                            {
                                item.ID = imgno + 1;
                                item.ImageType = ti.GetValue(TiffItem.Pcompress);
                                item.Pw = ti.GetValue(TiffItem.Pw);
                                item.Ph = ti.GetValue(TiffItem.Ph);
                            }
                        }
                    }
                }
                else if (ld.type == "Images")
                {
                    if (pd != null)
                    {
                        item.Images = SetDrjImageInfo(pd, drj);
                    }
                }
                ar.Add(item);
            }
            return ar;
        }

        /// <summary>
        /// Same per-type text filling as the ixriTecDoc overload. The image id for Image items
        /// comes from dsi.FirstImageId instead of from a TIFF lookup.
        /// </summary>
        public ArrayList GetLayoutData(ixriTecDoc.DocSdoInfo dsi, ArrayList Items, string bij, string abj, string clj, string dej, string drj,
            int imgtype, int imgno)
        {
            ArrayList ar = new ArrayList();

            for (int i = 0; i < Items.Count; i++)
            {
                SyourokuItem ld = (SyourokuItem)Items[i];
                SyourokuItem item = ld.Clone();
                if (ld.type == "Text")
                {
                    item.Text = ld.title;
                }
                else if (ld.type == "BIJ")
                {
                    item.Text = GetBijData(bij, ld, 0);
                }
                else if (ld.type == "ABJ")
                {
                    item.Text = GetBijData(abj, ld, 1);
                }
                else if (ld.type == "CLJ")
                {
                    item.Text = GetBijData(clj, ld, 1);
                }
                else if (ld.type == "ABCLJ")
                {
                    if (abj != "")
                    {
                        item.Text = GetBijData(abj, ld, 1);
                    }
                    else
                    {
                        item.Text = GetBijData(clj, ld, 1);
                    }
                }
                else if (ld.type == "DEJ")
                {
                    item.Text = GetBijData(dej, ld, 1);
                }
                else if (ld.type == "Image")
                {
                    if (dsi != null)
                    {
                        if (dsi.FirstImageId != "")
                        {
                            // Convert.ToInt32 throws on text that is not a number or is out of
                            // range. The empty catch then leaves item.ID at the value copied by
                            // Clone.
                            try
                            {
                                item.ID = Convert.ToInt32(dsi.FirstImageId);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                else if (ld.type == "Images")
                {
                    if (dsi != null)
                    {
                        item.Images = SetDrjImageInfo(dsi, drj);
                    }
                }
                ar.Add(item);
            }
            return ar;
        }

        /// <summary>
        /// Lists each text source that the items for ks draw on, without duplicates and in order of
        /// first use. ABCLJ counts as both ABJ and CLJ. Items BIJ, ABCLJ, ABJ give ["BIJ", "ABJ",
        /// "CLJ"].
        /// </summary>
        public string[] GetUseSdo(string ks)
        {
            //"BIJ", "ABJ", "CLJ", "DEJ"のいずれかの表示エリアの有無
            ArrayList ar = new ArrayList();

            ArrayList Items = GetKsItems(ks);
            for (int i = 0; i < Items.Count; i++)
            {
                SyourokuItem ld = (SyourokuItem)Items[i];
                if (ld.type == "BIJ" || ld.type == "ABJ" || ld.type == "CLJ" || ld.type == "DEJ")
                {
                    if (ar.IndexOf(ld.type) == -1)
                    {
                        ar.Add(ld.type);
                    }
                }
                else if (ld.type == "ABCLJ")
                {
                    if (ar.IndexOf("ABJ") == -1)
                    {
                        ar.Add("ABJ");
                    }
                    if (ar.IndexOf("CLJ") == -1)
                    {
                        ar.Add("CLJ");
                    }
                }
            }
            // Returns null rather than an empty array when no item uses a text source.
            string[] nn = null;
            if (ar.Count > 0)
            {
                nn = new string[ar.Count];
                for (int i = 0; i < ar.Count; i++)
                {
                    nn[i] = (string)ar[i];
                }
            }
            return nn;
        }

        /// <summary>設定情報のXML出力</summary>
        /// <returns>XML</returns>
        public override string ToString()
        {
            // Writes the same Header element names and Docs layout that the XML-text branch of the
            // constructor reads. The top-level Items element is written empty; each doc carries
            // its own items.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?>"
                + "<top><Header/><Docs/><Items/></top>");
            XmlNode pNode = doc.SelectSingleNode("/top/Header");
            XmlUtil.SetInnerInt(pNode, "Div", m_div);
            XmlUtil.SetInnerBool(pNode, "DrawBox", m_drawbox);
            XmlUtil.SetInnerInt(pNode, "mLeft", m_mleft);
            XmlUtil.SetInnerInt(pNode, "mRight", m_mright);
            XmlUtil.SetInnerInt(pNode, "mTop", m_mtop);
            XmlUtil.SetInnerInt(pNode, "mBottom", m_mbottom);
            XmlUtil.SetInnerInt(pNode, "LayHeight", m_LayHeight);

            pNode = doc.SelectSingleNode("/top/Docs");
            for (int i = 0; i < m_mis.Count; i++)
            {
                SyourokuDoc mi = (SyourokuDoc)m_mis[i];
                // A doc with no items of its own is written with the shared m_items, so a reload
                // gives every doc an explicit list.
                if (mi.m_items.Count == 0)
                {
                    mi.SetXmlData(pNode, m_items);
                }
                else
                {
                    mi.SetXmlData(pNode, mi.m_items);
                }
            }
            return doc.OuterXml;
        }

        /// <summary>
        /// One laid-out line: the concatenated text, the position of its first character, and a
        /// width and height measured in font-size steps.
        /// </summary>
        public class SyourokuLineInfo
        {
            public string Text = "";
            public int x = -1;
            public int y = -1;
            public int w = -1;
            public int h = -1;
        }
        /// <summary>
        /// 照録の項目
        /// </summary>
        public class SyourokuItem
        {
            #region SyourokuItemクラスの定義
            /// <summary>
            /// One positioned layout element. SetLayoutText creates Type 0 for a character, with
            /// Dat holding its string, and Type 3 for a line break, with Dat null; GetLines reads
            /// only these two types.
            /// </summary>
            public class SyourokuObject
            {
                public int X = -1;
                public int Y = -1;
                public int Type = 0;
                public object Dat = null;
                public SyourokuObject(int type, int x, int y, object dat)
                {
                    Type = type;
                    X = x;
                    Y = y;
                    Dat = dat;
                }
            }
            #endregion
            #region SyourokuItemメンバ変数の定義
            public string type = "";
            public string title = "";
            public bool deltitle = false;
            public bool deltail = false;
            public int x = -1;
            public int y = -1;
            public int w = -1;
            public int h = -1;
            /// <summary>
            /// Height as loaded from XML. It keeps the original value after SetLayoutText grows h.
            /// </summary>
            public int orgh = -1;
            public bool multline = false;
            public int fs = -1;
            public int gkan = -1;
            public int cols = -1;
            public int rows = -1;
            public bool expand = false;
            public bool wexpand = false;
            public ArrayList exby = new ArrayList();
            public int m_id = -1;
            public bool Select = false;
            public int hit = -1;
            /// <summary>
            /// Text to lay out. SyourokuItem(XmlNode) and SetXmlData carry it only for types other
            /// than Image and Images.
            /// </summary>
            public string Text = "";
            public int ID = -1;
            public int Pw = -1;
            public int Ph = -1;
            public int ImageType = -1;
            public byte[] Image = null;
            /// <summary>
            /// SyourokuImageInfo entries, used for Images items.
            /// </summary>
            public ArrayList Images = new ArrayList();
            /// <summary>
            /// SyourokuObject entries appended by SetLayoutText and grouped into lines by GetLines.
            /// </summary>
            public ArrayList Objs = new ArrayList();
            #endregion
            #region SyourokuItem初期化
            public SyourokuItem()
            {
            }
            /// <summary>
            /// Copies layout and text fields only. ImageType, Image, Images, Objs and exby are not
            /// copied, so the copy starts with empty Images and Objs lists.
            /// </summary>
            public SyourokuItem Clone()
            {
                SyourokuItem dest = new SyourokuItem();
                dest.type = type;
                dest.title = title;
                dest.deltitle = deltitle;
                dest.deltail = deltail;
                dest.x = x;
                dest.y = y;
                dest.w = w;
                dest.h = h;
                dest.orgh = orgh;
                dest.multline = multline;
                dest.fs = fs;
                dest.gkan = gkan;
                dest.Select = Select;
                dest.hit = hit;
                dest.Text = Text;
                dest.ID = ID;
                dest.Pw = Pw;
                dest.Ph = Ph;
                dest.cols = cols;
                dest.rows = rows;
                dest.expand = expand;
                dest.wexpand = wexpand;
                return dest;
            }


            #endregion
            #region SyourokuItemファイル読み込み
            /// <summary>
            /// Reads the element layout that SetXmlData writes. Type decides whether image fields,
            /// an Images list or Text is read. Missing numeric values fall back to -1 rather than
            /// the defaults SetLayItem uses.
            /// </summary>
            public SyourokuItem(XmlNode pNode)
            {
                type = XmlUtil.GetInnerText(pNode, "Type", "");
                title = XmlUtil.GetInnerText(pNode, "Title", "");
                deltitle = XmlUtil.GetInnerBool(pNode, "DelTitle", false);
                deltail = XmlUtil.GetInnerBool(pNode, "DelTail", false);
                x = XmlUtil.GetInnerInt(pNode, "X", -1);
                y = XmlUtil.GetInnerInt(pNode, "Y", -1);
                w = XmlUtil.GetInnerInt(pNode, "W", -1);
                h = XmlUtil.GetInnerInt(pNode, "H", -1);
                orgh = h;
                multline = XmlUtil.GetInnerBool(pNode, "MultLine", false);
                fs = XmlUtil.GetInnerInt(pNode, "FS", -1);
                gkan = XmlUtil.GetInnerInt(pNode, "GKan", -1);
                if (type == "Image")
                {
                    ID = XmlUtil.GetInnerInt(pNode, "ID", -1);
                    Pw = XmlUtil.GetInnerInt(pNode, "Pw", -1);
                    Ph = XmlUtil.GetInnerInt(pNode, "Ph", -1);
                    ImageType = XmlUtil.GetInnerInt(pNode, "ImageType", -1);
                }
                else if(type == "Images")
                {
                    // An Images item with no Images child ends up with an empty list.
                    XmlNode pNode1 = pNode.SelectSingleNode("Images");
                    if(pNode1 != null)
                    {
                        for(int i = 0; i < pNode1.ChildNodes.Count; i++)
                        {
                            SyourokuImageInfo si = new SyourokuImageInfo();
                            si.Title = XmlUtil.GetInnerText(pNode1.ChildNodes[i], "Title", "");
                            si.ID = XmlUtil.GetInnerInt(pNode1.ChildNodes[i], "ID", -1);
                            si.Pw = XmlUtil.GetInnerInt(pNode1.ChildNodes[i], "Pw", -1);
                            si.Ph = XmlUtil.GetInnerInt(pNode1.ChildNodes[i], "Ph", -1);
                            si.ImageType = XmlUtil.GetInnerInt(pNode1.ChildNodes[i], "ImageType", -1);
                            Images.Add(si);
                        }
                    }
                }
                else
                {
                    Text = XmlUtil.GetInnerText(pNode, "Text", "");
                }
                cols = XmlUtil.GetInnerInt(pNode, "Cols", -1);
                rows = XmlUtil.GetInnerInt(pNode, "Rows", -1);
                expand = XmlUtil.GetInnerBool(pNode, "Expand", false);
                wexpand = XmlUtil.GetInnerBool(pNode, "WExpand", false);
                Select = XmlUtil.GetInnerBool(pNode, "Select", false);
                hit = XmlUtil.GetInnerInt(pNode, "Hit", -1);
            }
            #endregion
            #region SyourokuItemファイル出力
            /// <summary>
            /// Appends one Item element to pNode, built in pNode's owner document, with
            /// type-dependent content mirroring the reading constructor. orgh, exby and Objs are
            /// not written.
            /// </summary>
            public void SetXmlData(XmlNode pNode)
            {
                XmlNode pWk = pNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Item", "");
                XmlUtil.SetInnerText(pWk, "Type", type);
                XmlUtil.SetInnerText(pWk, "Title", title);
                XmlUtil.SetInnerBool(pWk, "DelTitle", deltitle);
                XmlUtil.SetInnerBool(pWk, "DelTail", deltail);
                XmlUtil.SetInnerInt(pWk, "X", x);
                XmlUtil.SetInnerInt(pWk, "Y", y);
                XmlUtil.SetInnerInt(pWk, "W", w);
                XmlUtil.SetInnerInt(pWk, "H", h);
                XmlUtil.SetInnerBool(pWk, "MultLine", multline);
                XmlUtil.SetInnerInt(pWk, "FS", fs);
                XmlUtil.SetInnerInt(pWk, "GKan", gkan);
                XmlUtil.SetInnerBool(pWk, "Select", Select);
                XmlUtil.SetInnerInt(pWk, "Hit", hit);
                if(type == "Image")
                {
                    XmlUtil.SetInnerInt(pWk, "ID", ID);
                    XmlUtil.SetInnerInt(pWk, "Pw", Pw);
                    XmlUtil.SetInnerInt(pWk, "Ph", Ph);
                    XmlUtil.SetInnerInt(pWk, "ImageType", ImageType);
                }
                else if(type == "Images")
                {
                    XmlNode pNode1 = pNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Images", "");
                    for(int i = 0; i <Images.Count; i++)
                    {
                        SyourokuImageInfo si = (SyourokuImageInfo)Images[i];
                        XmlNode pNode2 = pNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Image", "");
                        XmlUtil.SetInnerText(pNode2, "Title", si.Title);
                        XmlUtil.SetInnerInt(pNode2, "ID", si.ID);
                        XmlUtil.SetInnerInt(pNode2, "Pw", si.Pw);
                        XmlUtil.SetInnerInt(pNode2, "Ph", si.Ph);
                        XmlUtil.SetInnerInt(pNode2, "ImageType", si.ImageType);
                        pNode1.AppendChild(pNode2);
                    }
                    pWk.AppendChild(pNode1);
                }
                else
                {
                    XmlUtil.SetInnerText(pWk, "Text", Text);
                }

                XmlUtil.SetInnerInt(pWk, "Cols", cols);
                XmlUtil.SetInnerInt(pWk, "Rows", rows);
                XmlUtil.SetInnerBool(pWk, "Expand", expand);
                XmlUtil.SetInnerBool(pWk, "WExpand", wexpand);
                pNode.AppendChild(pWk);
            }
            #endregion
            #region SyourokuItem行位置判定、改行、拡張
            /// <summary>
            /// Called before placing a character that is cfs wide. If the character would reach or
            /// pass w, it wraps: the used height grows by one line, the column resets to x, and cy
            /// moves down one line, or jumps to the next page when the line would cross the page
            /// bottom. It returns false when the item cannot expand and the used height now exceeds
            /// h.
            /// </summary>
            public bool NewLine(ref int wlen, int cfs, ref int whight, ref int cx, ref int cy, ref int curpage
                ,int AP, int NP
                )
            {
                // The wrap test uses the width already used plus the new character: with w 100,
                // wlen 80 and cfs 32, 112 is not below 100, so a wrap happens first.
                if (!(wlen + cfs < w))
                {
                    whight = whight + (fs + gkan);
                    wlen = 0;
                    cx = x;
                    // The page bottom is (curpage + 1) * AP. With AP 2700, fs 32 and gkan 18, a cy
                    // of 2680 gives 2730, which is not below 2700, so the next line starts at 2700
                    // + NP on page 1.
                    if (cy + fs + gkan < (curpage + 1) * AP)
                    {
                        cy = cy + (fs + gkan);
                    }
                    else
                    {
                        cy = (((curpage + 1) * AP) + NP);
                        curpage = curpage + 1;
                    }
                }
                // The height check runs even when no wrap happened; whight grows only on a wrap or
                // a newline.
                if (!expand)
                {
                    if (whight > h)
                    {
                        return false;
                    }
                }
                return true;
            }
            #endregion
            #region SyourokuItemテキストの行単位への分割
            /// <summary>
            /// Places txt character by character into Objs, in layout units starting at x, y.
            /// Markup between &lt; and &gt; is not drawn. &amp;lt; and &amp;gt; become half-width
            /// "&lt;" and "&gt;", and other entity names are dropped. Characters below 128 take
            /// fs/2 and all others take fs. Layout stops early when a non-expanding item runs out
            /// of height.
            /// </summary>
            public void SetLayoutText(string txt)
            {
            	// sy is the page stride and sx the offset added after a page jump, both passed to
            	// NewLine and used by the newline branch.
            	int sy = 2700;
                int sx = 150;

                string tag = "";
                char[] cDoc = txt.ToCharArray();
                int gaijiMode = 0;
                int gaijiFlg = 0;
                int utrFlg = 0;
                int spaceFlg = 0;
                int hanFlg = 0;

                string gaijiNam = "";
                // The used height starts at one line, so even an empty text counts one line of fs
                // + gkan.
                int whight = fs + gkan;
                int wX = x;
                int wY = y;
                int curpage = 0;
                int wlen = 0;
                for (int i = 0; i < cDoc.Length; i++)
                {
                    // Only characters outside < > are placed. Inside, they are added to tag.
                    if (cDoc[i] == '<')
                    {
                        gaijiMode = 1;
                    }
                    else if (cDoc[i] == '>')
                    {
                        if (tag.ToLower() == "sb") { spaceFlg = 1; }
                        else if (tag.ToLower() == "/sb") { spaceFlg = 0; }
                        else if (tag.ToLower() == "sp") { utrFlg = 1; }
                        else if (tag.ToLower() == "/sp") { utrFlg = 0; }
                        else if (tag.ToLower() == "u") { hanFlg = 1; }
                        else if (tag.ToLower() == "/u") { hanFlg = 0; }
                        else if (tag.ToLower() == "han") { hanFlg = 1; }
                        else if (tag.ToLower() == "/han") { hanFlg = 0; }
                        else if (tag.IndexOf("GAI ") == 0)
                        {
                        }
                        gaijiMode = 0;
                    }
                    else if (cDoc[i] == '\r')
                    {
                    }
                    else if (cDoc[i] == '\n')
                    {
                        // A newline always starts a new line, whatever the current width. It
                        // records a Type 3 marker at the end position of the line it closes, which
                        // GetLines uses to split lines.
                        whight = whight + (fs + gkan);
                        if (!expand)
                        {
                            if (whight > h)
                            {
                                return;
                            }
                        }
                        wlen = 0;
                        SyourokuObject obj1 = new SyourokuObject(3, wX, wY, null);
                        Objs.Add(obj1);
                        wX = x;
                        // Same page-crossing rule as NewLine, with sy as the page stride and sx as
                        // the next-page offset.
                        if (wY + (fs + gkan) < (curpage + 1) * sy)
                        {
                            wY = wY + (fs + gkan);
                        }
                        else
                        {
                            wY = (((curpage + 1) * sy) + sx);
                            curpage = curpage + 1;
                        }
                    }
                    else if (cDoc[i] == '&')
                    {
                    	// An '&' starts an entity name, which collects until ';'. Characters in
                    	// between are not placed.
                    	gaijiFlg = 1;
                        gaijiNam = "";
                    }
                    else if (cDoc[i] == ';' && (gaijiFlg == 1))
                    {
                        if (gaijiNam.ToLower() == "lt")
                        {
                            if (!NewLine(ref wlen, fs / 2, ref whight, ref wX, ref wY, ref curpage, 
                                sy, sx))
                            {
                                return;
                            }
                            SyourokuObject obj1 = new SyourokuObject(0, wX, wY, "<");
                            Objs.Add(obj1);
                            wlen += fs / 2;
                            wX += fs / 2;
                        }
                        else if (gaijiNam.ToLower() == "gt")
                        {
                            if (!NewLine(ref wlen, fs / 2, ref whight, ref wX, ref wY, ref curpage, 
                                sy, sx))
                            {
                                return;
                            }
                            SyourokuObject obj1 = new SyourokuObject(0, wX, wY, ">");
                            Objs.Add(obj1);
                            wlen += fs / 2;
                            wX += fs / 2;
                        }
                        gaijiFlg = 0;
                        gaijiNam = "";
                    }
                    else
                    {
                        // When an entity is open outside a tag, characters go to its name rather
                        // than onto the page.
                        if (gaijiMode == 0 && gaijiFlg == 1)
                        {
                            gaijiNam = gaijiNam + "" + cDoc[i];
                        }
                        else if (gaijiMode == 0)
                        {
                            // With fs 32, an ASCII letter advances 16 units and any other
                            // character advances 32.
                            if (cDoc[i] < 128)
                            {
                                if (!NewLine(ref wlen, fs / 2, ref whight, ref wX, ref wY, ref curpage, 
                                    sy, sx))
                                {
                                    return;
                                }
                                SyourokuObject obj1 = new SyourokuObject(0, wX, wY, "" + cDoc[i]);
                                Objs.Add(obj1);
                                wlen += fs / 2;
                                wX += fs / 2;
                            }
                            else
                            {
                                if (!NewLine(ref wlen, fs, ref whight, ref wX, ref wY, ref curpage, 
                                    sy, sx))
                                {
                                    return;
                                }
                                SyourokuObject obj1 = new SyourokuObject(0, wX, wY, "" + cDoc[i]);
                                Objs.Add(obj1);

                                wlen += fs;
                                wX += fs;
                            }
                        }
                        else
                        {
                            tag = tag + "" + cDoc[i];
                        }
                    }
                }
                // Grows h to the measured height, so an expanding item reports the height its text
                // needed. Three lines at fs 32 and gkan 18 give 150, raising an h of 100 to 150.
                if (whight > h)
                {
                    h = whight;
                }
            }
            #endregion
            #region SyourokuItem行単位のテキストの取得
            /// <summary>
            /// Groups the Type 0 objects into lines. A change in Y, whether from a wrap or a page
            /// jump, starts a new line, and a Type 3 marker closes the current one. "ab", a
            /// newline, then "cd" give two lines, "ab" and "cd".
            /// </summary>
            public ArrayList GetLines()
            {
                ArrayList ar = new ArrayList();

                SyourokuLineInfo line = null;
                int wX = -1;
                int wY = -1;
                for (int i = 0; i < Objs.Count; i++)
                {
                    SyourokuObject obj = (SyourokuObject)Objs[i];
                    if (obj.Type == 0)
                    {
                        if(obj.Y != wY)
                        {
                            if(line != null)
                            {
                                ar.Add(line);
                            }
                            wX = x;
                            line = new SyourokuLineInfo();
                            line.x = obj.X;
                            line.y = obj.Y;
                            // The width counts every character as fs, half-width ones included, so
                            // two ASCII characters at fs 32 give a width of 64.
                            line.w = fs;
                            line.h = fs + gkan;
                            line.Text = (string)obj.Dat;
                            wY = obj.Y;
                        }
                        else
                        {
                            if (line != null)
                            {
                                line.Text += (string)obj.Dat;
                                line.w += fs;
                            }
                        }
                    }
                    else if(obj.Type == 3)
                    {
                        // Consecutive newlines add nothing for the empty lines, since only
                        // characters open a line.
                        if(line != null)
                        {
                            ar.Add(line);
                        }
                        wX = x;
                        line = null;
                    }
                }
                // The last line has no closing marker, so it is added here.
                if (line != null)
                {
                    if (line.Text != null)
                    {
                        ar.Add(line);
                    }
                }
                return ar;
            }
            #endregion
        }
		#region SyourokuDoc設定
        /// <summary>
        /// One output document entry: its id, number, key and file name, plus its own item list,
        /// which ToString may replace with the shared list.
        /// </summary>
        public class SyourokuDoc
        {
            public int Id = -1;
            public int dbno = -1;
            public int dvdno = -1;
            public string ks = "";
            public string file = "";

            public string title = "";
            public ArrayList m_items = new ArrayList();
            public XmlNode drjNode = null;
            public SyourokuDoc()
            { 
            }
            /// <summary>
            /// Reads the Doc element that SetXmlData writes, with No mapping to dvdno. dbno is not
            /// read. The Items child must exist, since its ChildNodes are read directly, and items
            /// keep their document order.
            /// </summary>
            public SyourokuDoc(XmlNode pNode)
            {
                Id = XmlUtil.GetInnerInt(pNode, "Id", -1);
                dvdno = XmlUtil.GetInnerInt(pNode, "No", -1);
                ks = XmlUtil.GetInnerText(pNode, "Ks", "");
                file = XmlUtil.GetInnerText(pNode, "File", "");

                XmlNode pNode1 = pNode.SelectSingleNode("Items");
                for (int i = 0; i < pNode1.ChildNodes.Count; i++)
                {
                    SyourokuItem ld = new SyourokuItem(pNode1.ChildNodes[i]);
                    m_items.Add(ld);
                }
            }
            /// <summary>
            /// The caller chooses the list to write, so ToString can substitute the shared m_items
            /// for an empty doc list. Items are appended in list order, and the Doc element is
            /// appended to pNode last.
            /// </summary>
            public void SetXmlData(XmlNode pNode, ArrayList items)
            {
                XmlNode pWk = pNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Doc", "");
                XmlUtil.SetInnerInt(pWk, "Id", Id);
                XmlUtil.SetInnerInt(pWk, "No", dvdno);
                XmlUtil.SetInnerText(pWk, "Ks", ks);
                XmlUtil.SetInnerText(pWk, "File", file);

                XmlNode pWk2 = pNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Items", "");
                for (int i = 0; i < items.Count; i++)
                {
                    SyourokuItem ld = (SyourokuItem)items[i];
                    ld.SetXmlData(pWk2);
                }
                pWk.AppendChild(pWk2);
                pNode.AppendChild(pWk);
            }
        }
        #endregion
    }
}
