/*
 * Holds a saved search definition: descriptive fields, a logical expression in Ronri, and an
 * ordered list of numbered condition groups (SikiNoInfo), each with key/value conditions
 * (SikiRonriInfo). The definition can be built from an .rrx XML file, from ListView rows, or from
 * a name and creator. Save writes the same XML layout into a folder per creator. CalcRonri
 * evaluates an expression over byte[][] bitmaps with the same bracket, '*' AND and '+' OR scheme
 * as KenCtrl, but with 1-based numbers. Other members look up key definitions in m_keyNode, gather
 * names from TohDvds XML files under m_cdn, and format the definition as text.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Collections;

namespace quaneTro
{
    public class SikiInfo
    {
        /// <summary>
        /// Describes one searchable key as filled in by GetKeyInfoByKey; ToString returns Title so
        /// a list control shows it.
        /// </summary>
        public class KeyInfo
        {
            public override string ToString()
            {
                return Title;
            }
            public string Title="";
            public string Table="";
            public string Key="";
            public int Type = -1;
            public int mode = -1;
            public int Update = -1;
            public XmlDocument GaidDoc=new XmlDocument();
            public int GaidCodeType = 0;
            public int Hide = 0;
            public int Sys = 0;
        }

        public class SikiRonriInfo
        {
           
            /// <summary>
            /// A one-line label: a fixed-width operator label for Nao 0, 1 or 2 (none for other
            /// values), then Key=Value, then Count only once it is above -1.
            /// </summary>
            public override string ToString()
            {
                string ret = "";
                if (Nao == 0)
                {
                    ret += "新規 ";
                }
                else if (Nao == 1)
                {
                    ret += "AND  ";
                }
                else if (Nao == 2)
                {
                    ret += "OR   ";
                }
                ret += Key + "=" + Value;

                if (Count >-1)
                {
                    ret += " " + Count.ToString();
                }

                return ret;
            }
            public int Nao = -1;
            public string Key = "";
            public string Value = "";
            public int Type = -1;
            public int Mode = 0;
            public int Count = -1;
        }
        /// <summary>
        /// One numbered group; its conditions in Ronris keep the order they were added.
        /// </summary>
        public class SikiNoInfo
        {
            public int No = -1;
            public ArrayList Ronris = new ArrayList();
            public int Count = -1;
            public Object result=null;
        }

        public string Name = "";
        public string Creator = "";
        public string EditDate = "";
        public string Comment1 = "";
        public string Comment2 = "";
        public string Ronri = "";

        /// <summary>
        /// Groups in order; CalcRonri uses their count as the first free slot for temporaries.
        /// </summary>
        public ArrayList Sikis = new ArrayList();
        public ByteFunc m_bf = new ByteFunc();
        public myCalcRonri mycr = new myCalcRonri();
        public string m_cdn = "";
        public string m_login = "";
        public string[] m_idx = null;
        public XmlNode m_keyNode = null;

        /// <summary>
        /// Only this constructor attaches the mycr handlers; the other constructors do not chain to
        /// it.
        /// </summary>
        public SikiInfo()
        {
            mycr.CalcAnd += new myCalcRonri.myCalcRonriCalcAnd(mycr_CalcAnd);
            mycr.CalcOr += new myCalcRonri.myCalcRonriCalcAnd(mycr_CalcOr);
        }

        /// <summary>
        /// Both handlers cast their arguments to byte[][] and combine them through m_bf. The events
        /// must therefore be raised with that type, or the cast throws InvalidCastException.
        /// </summary>
        private void mycr_CalcAnd(object obj1, object obj2)
        {
            m_bf.Cdrom_bm_and((byte[][])obj1, (byte[][])obj2, 0);
        }

        private void mycr_CalcOr(object obj1, object obj2)
        {
            m_bf.Cdrom_bm_or((byte[][])obj1, (byte[][])obj2, 0);
        }

        /// <summary>
        /// XPath 1.0 string literals have no escape character. The value is wrapped in apostrophes
        /// when it has none, in double quotes when it has none of those, and otherwise split around
        /// each apostrophe into concat(). Example: a'b"c becomes concat('a',"'",'b"c'). null gives
        /// the empty literal.
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (value == null)
            {
                return "''";
            }
            if (value.IndexOf('\'') < 0)
            {
                return "'" + value + "'";
            }
            if (value.IndexOf('"') < 0)
            {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// The pseudo-key "Rrx" gives a fixed KeyInfo with Type 1000 without reading any XML. Any
        /// other key is looked up under m_keyNode, which must be set first, and the result is null
        /// when no KeyList has that Key.
        /// </summary>
        public SikiInfo.KeyInfo GetKeyInfoByKey(string key)
        {
            KeyInfo ki = null;
            if (key != "Rrx")
            {
                XmlNode n = m_keyNode.SelectSingleNode("Group/KeyLists/KeyList[Key=" + XPathLiteral(key) + "]");
                if (n!=null)
                {
                    ki = new KeyInfo();
                    ki.Key = XmlUtil.GetInnerText(n, "Key", "");
                    ki.Title = XmlUtil.GetInnerText(n, "Title", "");
                    ki.Type = XmlUtil.GetInnerInt(n, "Type", 0);
                    ki.mode = XmlUtil.GetInnerInt(n, "Mode", 0);
                    ki.Sys = XmlUtil.GetInnerInt(n, "Sys", 0);    
                }
            }
            else
            {
                ki = new KeyInfo();
                ki.Title="<検索式>";
                ki.Key = "Rrx";
                ki.Type = 1000;
            }
            return ki;
        }

        /// <summary>
        /// Loads the /top/SikiInfo fields, then one SikiNoInfo per child of /top/Sikis with the
        /// Nao, Key, Value and Type of each condition. Mode and Count are not read, so Count stays
        /// -1. A missing file leaves every field at its default. A file lacking the expected nodes
        /// makes SelectSingleNode return null, and the loops then throw NullReferenceException.
        /// </summary>
        public SikiInfo(string fname)
        {
            if (File.Exists(fname))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(fname);
                XmlNode node = doc.SelectSingleNode("/top/SikiInfo");
                Name = XmlUtil.GetInnerText(node, "Name", "");
                Creator = XmlUtil.GetInnerText(node, "Creator", "");
                EditDate = XmlUtil.GetInnerText(node, "EditDate", "");
                Comment1 = XmlUtil.GetInnerText(node, "Comment1", "");
                Comment2 = XmlUtil.GetInnerText(node, "Comment2", "");
                Ronri = XmlUtil.GetInnerText(node, "Ronri", "");

                node = doc.SelectSingleNode("/top/Sikis");

                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    SikiNoInfo ki = new SikiNoInfo();
                    ki.No = XmlUtil.GetInnerInt(node.ChildNodes[i], "No", 0);

                    XmlNode bnode = node.ChildNodes[i].SelectSingleNode("Ronris");
                    for (int j = 0; j < bnode.ChildNodes.Count; j++)
                    {
                        SikiRonriInfo ken = new SikiRonriInfo();
                        ken.Nao = XmlUtil.GetInnerInt(bnode.ChildNodes[j], "Nao", 0);
                        ken.Key = XmlUtil.GetInnerText(bnode.ChildNodes[j], "Key", "");
                        ken.Value = XmlUtil.GetInnerText(bnode.ChildNodes[j], "Value", "");
                        ken.Type = XmlUtil.GetInnerInt(bnode.ChildNodes[j], "Type", -1);
                        ki.Ronris.Add(ken);

                    }

                    Sikis.Add(ki);
                }
            }
        }
        /// <summary>
        /// Maps the operator labels shown in the list (full-width ＡＮＤ and ＯＲ) to Nao 0-3; any other
        /// text gives 0, the same as the first label.
        /// </summary>
        public int GetRonriNoByListView(string ronri)
        {
            int ret = 0;
            if (ronri == "新規")
            {
                ret = 0;
            }
            else if (ronri == "ＡＮＤ")
            {
                ret = 1;
            }
            else if (ronri == "ＯＲ")
            {
                ret = 2;
            }
            else if (ronri == "論理")
            {
                ret = 3;
            }
            return ret;

        }


        /// <summary>
        /// A row with a number in column 0 starts a new group, and a row with an empty column 0
        /// adds a condition to the group above it. The first row must carry a number, or kinfo is
        /// still null when its condition is added. Columns 1-3 give the operator label, key and
        /// value; Type stays -1.
        /// </summary>
        public SikiInfo(ListView lv,string ronri)
        {
            Ronri = ronri;
            SikiNoInfo kinfo = null;
            for (int i = 0; i < lv.Items.Count; i++)
            {

                if (lv.Items[i].SubItems[0].Text != "")
                {
                    kinfo = new SikiNoInfo();
                    kinfo.No = Convert.ToInt32(lv.Items[i].SubItems[0].Text);
                    Sikis.Add(kinfo);
                }
                SikiRonriInfo kninfo = new SikiRonriInfo();
                kninfo.Nao = GetRonriNoByListView(lv.Items[i].SubItems[1].Text);
                kninfo.Key = lv.Items[i].SubItems[2].Text;
                kninfo.Value = lv.Items[i].SubItems[3].Text;

                kinfo.Ronris.Add(kninfo);
                
            }
        }

        public SikiInfo(string name,string creator)
        {
            Name = name;
            Creator = creator;
        }
        /// <summary>
        /// Writes dn\Creator\Name.rrx, creating both folders as needed and replacing any existing
        /// file. The element layout matches what the file constructor reads; Mode and Count are not
        /// written.
        /// </summary>
        public void Save(string dn)
        {

            if (!Directory.Exists(dn))
            {
                Directory.CreateDirectory(dn);
            }
            
            if (!Directory.Exists(dn + "\\" + Creator))
            {
                Directory.CreateDirectory(dn + "\\" + Creator);
            }

            string fn = dn + "\\" + Creator + "\\" + Name + ".rrx";
            XmlDocument doc = new XmlDocument();

            // XmlDocument.Save writes the file in the encoding named by this declaration.
            doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><SikiInfo/><Sikis/></top>");


            XmlNode node = doc.SelectSingleNode("/top/SikiInfo");
            XmlUtil.SetInnerText(node, "Name", Name);
            XmlUtil.SetInnerText(node, "Creator", Creator);
            XmlUtil.SetInnerText(node, "EditDate", EditDate);
            XmlUtil.SetInnerText(node, "Comment1", Comment1);
            XmlUtil.SetInnerText(node, "Comment2", Comment2);
            XmlUtil.SetInnerText(node, "Ronri",     Ronri  );

            node = doc.SelectSingleNode("/top/Sikis");
            for (int i = 0; i < Sikis.Count; i++)
            {
                SikiNoInfo sni = (SikiNoInfo)Sikis[i] ;
                XmlNode bnode = doc.CreateNode(XmlNodeType.Element, "Siki", "");
                XmlUtil.SetInnerInt(bnode, "No", sni.No);
                XmlNode cnode = doc.CreateNode(XmlNodeType.Element, "Ronris", "");
                bnode.AppendChild(cnode);
                for (int j = 0; j < sni.Ronris.Count; j++)
                {
                    SikiRonriInfo ki = (SikiRonriInfo)sni.Ronris[j];
                    XmlNode dnode = doc.CreateNode(XmlNodeType.Element, "Ronri", "");
                    XmlUtil.SetInnerInt(dnode, "Nao", ki.Nao);
                    XmlUtil.SetInnerText(dnode, "Key", ki.Key);
                    XmlUtil.SetInnerText(dnode, "Value", ki.Value);
                    XmlUtil.SetInnerInt(dnode, "Type", ki.Type);
                    cnode.AppendChild(dnode);
                }
                node.AppendChild(bnode);
            }

            doc.Save(fn);
        }

        /// <summary>
        /// Pairs a myCalcRonri with its own ByteFunc, wired in the constructor with the same
        /// byte[][] AND/OR handlers that SikiInfo uses.
        /// </summary>
        public class LineRonri
        {
            public myCalcRonri mycr = new myCalcRonri();

            public ByteFunc m_bf1 = new ByteFunc();

            public LineRonri()
            {
                mycr.CalcAnd += new myCalcRonri.myCalcRonriCalcAnd(mycr_CalcAnd1);
                mycr.CalcOr += new myCalcRonri.myCalcRonriCalcAnd(mycr_CalcOr1);
            }
            
            void mycr_CalcOr1(object obj1, object obj2)
            {
                m_bf1.Cdrom_bm_or((byte[][])obj1, (byte[][])obj2, 0);
            }

            void mycr_CalcAnd1(object obj1, object obj2)
            {
                m_bf1.Cdrom_bm_and((byte[][])obj1, (byte[][])obj2, 0);
            }
        }

        private int GetPPKenItem(string msg, int[] pp)
        {
            int no = Convert.ToInt32(msg) - 1;
            return pp[no];
        }
        /// <summary>
        /// Expression numbers are 1-based here: "1" reads key 0. A non-numeric token makes
        /// Convert.ToInt32 throw, and an absent key returns null.
        /// </summary>
        private byte[][] GetPPKenItem(string msg, Hashtable pp)
        {
            int no = Convert.ToInt32(msg) - 1;
            return  (byte[][])pp[no];
        }

        /// <summary>
        /// Same left-to-right fold as in KenCtrl, but on byte[][] bitmaps. The first operand found
        /// is cloned, and the rest are combined into it with Cdrom_bm_and ('*', flg 0) or
        /// Cdrom_bm_or ('+', flg 1). Unknown numbers are skipped, and a missing first operand makes
        /// the result null.
        /// </summary>
        private object CalcKenItemSub(string ronri, Hashtable pp, int np, int flg)
        {
            byte[][] ret = null;
            byte[][] wp = null;

            ByteFunc bf = new ByteFunc();

            int ptr;
            string tstr;
            int sidx;
            string op = "*";
            if (flg == 1)
            {
                op = "+";
            }
            int tnao = -1;
            for (ptr = 0; ptr != -1; )
            {
                sidx = ronri.IndexOfAny(op.ToCharArray(), ptr);
                if (sidx > -1)
                {
                    if (sidx > ptr)
                    {
                        tstr = ronri.Substring(ptr, sidx - ptr);
                        wp = GetPPKenItem(tstr, pp);

                        if (wp != null)
                        {
                            if (tnao == -1)
                            {
                                ret = (byte[][])wp.Clone();
                            }
                            else if (tnao == 1)
                            {
                                if (ret != null)
                                {
                                    bf.Cdrom_bm_and(ret, wp, 0);
                                }
                            }
                            else if (tnao == 2)
                            {
                                if (ret != null)
                                {
                                    bf.Cdrom_bm_or(ret, wp, 0);
                                }
                            }
                        }
                        tstr = ronri.Substring(sidx, 1);
                        if (tstr == "*")
                        {
                            tnao = 1;
                        }
                        else if (tstr == "+")
                        {
                            tnao = 2;
                        }
                    }
                    ptr = sidx + 1;
                }
                else
                {
                    if (ptr < ronri.Length)
                    {
                        tstr = ronri.Substring(ptr);
                        wp = GetPPKenItem(tstr, pp);
                        if (wp != null)
                        {
                            if (tnao == -1)
                            {
                                ret = (byte[][])wp.Clone();

                            }
                            else if (tnao == 1)
                            {
                                if (ret != null)
                                {
                                    bf.Cdrom_bm_and(ret, wp, 0);
                                }
                            }
                            else if (tnao == 2)
                            {
                                if (ret != null)
                                {
                                    bf.Cdrom_bm_or(ret, wp, 0);
                                }
                            }

                        }
                    }
                    ptr = -1;
                }
            }


            return ret;
        }
        /// <summary>
        /// Same rewriting as KenCtrl.CalcKenItem, except each slot np is written into the text as
        /// np+1 to match the 1-based lookup. Example with Sikis.Count 3: "1*(2+3)" stores the
        /// bracket result at key 3 and becomes "1*4", which reads keys 0 and 3.
        /// </summary>
        private object CalcKenItem(string ronri, Hashtable pp, int np)
        {
            string ktmp = "";
            string kret;
            int sidx, eidx;


            int flg = 0;
            while (flg == 0)
            {
                sidx = ronri.IndexOf("(", 0);
                if (sidx > -1)
                {
                    eidx = StringUtil.GetTojiKakko(ronri, sidx + 1);
                    ktmp = ronri.Substring(sidx + 1, eidx - sidx - 1);
                    pp[np] = CalcKenItem(ktmp, pp, np);

                    // np+1 is the 1-based name of slot np.
                    ronri = ronri.Replace("(" + ktmp + ")", (np + 1).ToString());
                    np++;
                }
                else
                {
                    flg = 1;
                }
            }
            ktmp = "";
            int ptr;

            for (ptr = 0; ptr != -1; )
            {
                sidx = ronri.IndexOfAny("+".ToCharArray(), ptr);
                if (sidx > -1)
                {
                    if (sidx > ptr)
                    {
                        kret = ronri.Substring(ptr, sidx - ptr);
                        pp[np] = CalcKenItem(kret, pp, np);
                        ktmp += (np + 1).ToString();
                        ktmp += ronri.Substring(sidx, 1);
                        np++;
                    }
                    ptr = sidx + 1;
                }
                else
                {
                    if (ptr < ronri.Length)
                    {
                        kret = ronri.Substring(ptr);
                        pp[np] = CalcKenItemSub(kret, pp, np, 0);

                        ktmp += (np + 1).ToString();
                        np++;
                    }
                    ptr = -1;
                }
            }

            pp[np] = CalcKenItemSub(ktmp, pp, np, 1);
            return pp[np];
        }
        /// <summary>
        /// ht must hold each group's bitmap as byte[][] under integer keys 0 to Sikis.Count-1,
        /// matching expression numbers 1 to Sikis.Count. Temporaries are added to ht from key
        /// Sikis.Count on, and the last one written is returned.
        /// </summary>
        public  object CalcRonri(Hashtable ht,string ronri)
        {
            object ret = CalcKenItem(ronri, ht, Sikis.Count);

            return ret ;
        }
        /// <summary>
        /// For each suffix in m_idx, reads m_cdn\TohDvds-&lt;suffix&gt;.xml if it exists and
        /// appends the text of every child of /top/Names. Names are joined by single spaces across
        /// all files. m_idx must be set; missing files are skipped.
        /// </summary>
        public string GetLastTohDvd()
        {
            string ret = "";
            for (int i = 0; i < m_idx.Length; i++)
            {
                string fnx = m_cdn + "\\TohDvds-" + m_idx[i] + ".xml";
                if (File.Exists(fnx))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(fnx);
                    XmlNode n = doc.SelectSingleNode("/top/Names");
                    for (int j = 0; j < n.ChildNodes.Count; j++)
                    {
                        if (ret != "") ret += " ";
                        ret += n.ChildNodes[j].InnerText;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Joins column 3 of every row with tabs through WsString. A null or empty array gives an
        /// empty string, and each row needs at least four entries.
        /// </summary>
        public string MakeDocString(string [][] dat)
        {
            string ret = "";
            if (dat != null)
            {
                WsString ws = null;
                for (int j = 0; j < dat.Length; j++)
                {
                    if (ws == null)
                    {
                        ws = new WsString();
                        ws.Write(dat[j][3]);
                    }
                    else
                    {
                        ws.Write("\t" + dat[j][3]);
                    }

                }
                if (ws != null)
                {
                    ret = ws.GetString();
                }
            }
            return ret;
        }

        /// <summary>
        /// Labelled header lines, then one line per condition. A group's first condition is
        /// prefixed by the group number and a tab; the rest by a tab alone.
        /// </summary>
        public override string ToString()
        {
            string ret= "名称："+Name +"\r\n";

            ret = ret + "作成者："+Creator+"\r\n";
            ret = ret + "コメント１："+Comment1+"\r\n";
            ret = ret + "コメント２：" + Comment2+"\r\n";
            ret = ret + "論理式：" + Ronri + "\r\n";
            for (int i = 0; i < Sikis.Count; i++)
            {
                SikiNoInfo ski = (SikiNoInfo) Sikis[i];
                for (int j = 0; j < ski.Ronris.Count; j++)
                {
                    SikiRonriInfo ren = (SikiRonriInfo)ski.Ronris[j];
                    if (j == 0)
                    {
                        ret = ret + ski.No +"\t"+ ren.ToString() + "\r\n";
                    }
                    else
                    {
                        ret = ret + "\t" + ren.ToString() + "\r\n";
                    }
                }
            }
            return ret ;
        }

    }
}
