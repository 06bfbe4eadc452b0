/*
 * Reads and writes XML child-element text and attributes with defaults, creating missing element
 * paths on write. It also runs XSLT into a string and escapes plain text for XML. WsString buffers
 * text in a Shift-JIS or EUC-JP MemoryStream, counts the encoded bytes as they are written, and
 * hands the content out once, closing the stream. PdfRGB and PdfObj are plain data holders, and
 * PdfObj has a copying constructor that shares no arrays with its source.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using System.Text;

namespace quaneTro {
    public class XmlUtil {
        public XmlUtil() {
        }

        // Xml InnerText Get
        public static string GetInnerText(XmlNode pNode, string tag, string def) {
            string ret = def;
            if (pNode != null) {
                XmlNode node = pNode.SelectSingleNode(tag);
                if (node != null) {
                    ret = node.InnerText;
                }
            }
            return ret;
        }
        /// <summary>
        /// Any failure, such as text "12a", empty text or a bad XPath, is caught and def is
        /// returned.
        /// </summary>
        public static int GetInnerInt(XmlNode pNode, string tag, int def) {
            int ret = def;
            try {
                if (pNode != null) {
                    XmlNode node = pNode.SelectSingleNode(tag);
                    if (node != null) {
                        ret = Convert.ToInt32(node.InnerText);
                    }
                }
            } catch { }
            return ret;
        }
        /// <summary>
        /// Convert.ToBoolean accepts only "true" or "false" in any case; text like "1" throws and
        /// yields def.
        /// </summary>
        public static bool GetInnerBool(XmlNode pNode, string tag, bool def) {
            bool ret = def;
            try {
                if (pNode != null) {
                    XmlNode node = pNode.SelectSingleNode(tag);
                    if (node != null) {
                        ret = Convert.ToBoolean(node.InnerText);
                    }
                }
            } catch { }
            return ret;
        }
        public static string GetAttributeText(XmlNode pNode, string attr, string def) {
            string ret = def;
            if (pNode != null) {
                XmlAttribute node = pNode.Attributes[attr];
                if (node != null) {
                    ret = node.Value;
                }
            }
            return ret;
        }
        /// <summary>
        /// Unlike GetAttributeText, a null pNode fails inside the try, so def is returned instead
        /// of an exception.
        /// </summary>
        public static int GetAttributeInt(XmlNode pNode, string attr, int def) {
            int ret = def;
            try {
                XmlAttribute node = pNode.Attributes[attr];
                if (node != null) {
                    ret = Convert.ToInt32(node.Value);
                }
            } catch { }
            return ret;
        }

        // Xml InnerText Set
        public static XmlNode CreatePathFunc(XmlNode pNode, string[] tmp, int no) {
            XmlNode node = pNode.SelectSingleNode(tmp[no]);
            if (node == null) {
                node = pNode.OwnerDocument.CreateNode(XmlNodeType.Element, tmp[no], "");
                pNode.AppendChild(node);
            }
            if (no + 1 < tmp.Length) {
                node = CreatePathFunc(node, tmp, no + 1);
            }
            return node;
        }

        /// <summary>
        /// An empty tag returns null and leaves the tree unchanged.
        /// </summary>
        public static XmlNode CreatePath(XmlNode pNode, string tag) {
            if (tag != "") {
                string[] tmp = tag.Split('/');
                XmlNode node = CreatePathFunc(pNode, tmp, 0);
                return node;
            }
            return null;
        }
        /// <summary>
        /// An existing match is overwritten in place; otherwise the whole path is built first.
        /// </summary>
        public static void SetInnerText(XmlNode pNode, string tag, string val) {
            XmlNode node = pNode.SelectSingleNode(tag);
            if (node == null) {
                node = CreatePath(pNode, tag);
            }
            if (node != null) {
                node.InnerText = val;
            }
        }
        public static void SetInnerInt(XmlNode pNode, string tag, int val ) {
            XmlNode node = pNode.SelectSingleNode(tag);
            if (node == null) {
                node = CreatePath(pNode, tag);
            }
            if (node != null) {
                node.InnerText = val.ToString();
            }
        }
        /// <summary>
        /// bool.ToString writes "True" or "False", which GetInnerBool reads back.
        /// </summary>
        public static void SetInnerBool(XmlNode pNode, string tag, bool val) {
            XmlNode node = pNode.SelectSingleNode(tag);
            if (node == null) {
                node = CreatePath(pNode, tag);
            }
            if (node != null) {
                node.InnerText = val.ToString();
            }
        }
        /// <summary>
        /// Setting XmlResolver to null stops the document load from resolving external resources.
        /// The stylesheet is loaded from xslpath on every call, and load or transform errors
        /// propagate to the caller.
        /// </summary>
        public static string TransForm(string xmsg, string xslpath) {
            XmlDocument xd = new XmlDocument();
            xd.XmlResolver = null;
            xd.LoadXml(xmsg);
            XslTransform xt = new XslTransform();
            xt.Load(xslpath);
            StringWriter sw = new StringWriter();
            XmlTextWriter xw = new XmlTextWriter(sw);
            xt.Transform(xd, null, xw, null);
            return sw.ToString();
        }

        /// <summary>
        /// Reuses an already loaded stylesheet. Transform errors are swallowed, so the result may
        /// be partial or empty.
        /// </summary>
        public static string TransForm(XslTransform xsl, string xmsg) {
            XmlDocument xd = new XmlDocument();
            xd.XmlResolver = null;
            xd.LoadXml(xmsg);
            StringWriter sw = new StringWriter();
            XmlTextWriter xw = new XmlTextWriter(sw);
            try {
                xsl.Transform(xd, null, xw, null);
            } catch { }
            return sw.ToString();
        }

        public static string TextToXml(string cmsg) {
            // & is escaped first so that the entities added next aren't escaped again; "a<b"
            // becomes "a&lt;b".
            string ret = cmsg.Replace("&", "&amp;");
            ret = ret.Replace("<", "&lt;");
            ret = ret.Replace(">", "&gt;");
            // &br; isn't one of XML's predefined entities; XmlToText turns it back into CRLF.
            ret = ret.Replace("\r\n", "&br;");
            return ret;
        }

        public static string XmlToText(string cmsg) {
            // &amp; is decoded after &lt; and &gt;, so "&amp;lt;" becomes "&lt;" and not "<".
            string ret = cmsg.Replace("&lt;", "<");
            ret = ret.Replace("&gt;", ">");
            ret = ret.Replace("&amp;", "&");
            ret = ret.Replace("&br;", "\r\n");
            return ret;
        }
    }

    /// <summary>
    /// Owns ms and sw. GetString, GetBuffer, Save, Append and Close each close both, so content can
    /// be taken once and later writes throw ObjectDisposedException.
    /// </summary>
    public class WsString {
        public static int WS_SJIS = 0;
        public static int WS_EUC = 1;

        private Encoding enc;
        private MemoryStream ms;
        private StreamWriter sw;
        /// <summary>
        /// Counts encoded bytes written so far, independent of the writer's buffering, so it is the
        /// byte offset of the next write even before a Flush. "あ" adds 2 in Shift-JIS.
        /// </summary>
        public int curPos = 0;
        public WsString() {
            enc = Encoding.GetEncoding("SHIFT-JIS");
            ms = new MemoryStream();
            sw = new StreamWriter(ms, enc);
            curPos = 0;
        }
        /// <summary>
        /// lang must be WS_SJIS or WS_EUC; any other value leaves enc null and the StreamWriter
        /// constructor throws.
        /// </summary>
        public WsString(int lang) {
            if (lang == WS_SJIS) {
                enc = Encoding.GetEncoding("SHIFT-JIS");
            } else if (lang == WS_EUC) {
                enc = Encoding.GetEncoding("EUC-JP");
            }
            ms = new MemoryStream();
            sw = new StreamWriter(ms, enc);
            curPos = 0;
        }

        public void Flush() {
            sw.Flush();
        }

        public MemoryStream GetStream() {
            return ms;
        }

        public void Write(string msg) {
            // Encodes separately only to count bytes; the writer does its own encoding of msg.
            byte[] buf = enc.GetBytes(msg);
            sw.Write(msg);
            this.curPos += buf.Length;
        }

        public void Write(char ss) {
            char[] ts = new char[]{ss};
            byte[] buf = enc.GetBytes(ts);
            sw.Write(ss);
            this.curPos += buf.Length;
        }

        public string GetString() {
            string ss = "";
            // The flush pushes buffered characters into ms before it is read; an empty stream
            // returns "".
            sw.Flush();
            if (ms.Length > 0) {
                byte[] buf = new byte[ms.Length];
                ms.Seek(0, SeekOrigin.Begin);
                ms.Read(buf, 0, (int)ms.Length);
                ss = enc.GetString(buf);
            }
            sw.Close();
            ms.Close();
            return ss;
        }

        /// <summary>
        /// Returns null, not an empty array, when nothing was written.
        /// </summary>
        public byte[] GetBuffer() {
            byte[] buf = null;
            sw.Flush();
            if (ms.Length > 0) {
                buf = new byte[ms.Length];
                ms.Seek(0, SeekOrigin.Begin);
                ms.Read(buf, 0, (int)ms.Length);
            }
            sw.Close();
            ms.Close();
            return buf;
        }

        public void Save(string fname) {
            sw.Flush();
            // FileMode.Create overwrites an existing file. WriteTo copies all of ms regardless of
            // its Position.
            FileStream fs = new FileStream(fname, FileMode.Create);
            ms.WriteTo(fs);
            fs.Close();
            sw.Close();
            ms.Close();
        }

        public void Append(string fname) {
            sw.Flush();
            // FileMode.Append creates the file when it is missing.
            FileStream fs = new FileStream(fname, FileMode.Append);
            ms.WriteTo(fs);
            fs.Close();
            sw.Close();
            ms.Close();
        }

        public void Close() {
            sw.Close();
            ms.Close();
        }
    }
    public class PdfRGB {
        internal double r;
        internal double g;
        internal double b;
        public PdfRGB(double lr, double lg, double lb) {
            r = lr; g = lg; b = lb;
        }
    }
    public class PdfObj {
        internal int no;
        internal int type;
        internal int p1, p2, p3, p4, p5, p6;
        internal int[] xy;
        internal double[][] pos;
        internal byte[] dat;
        internal PdfRGB[] rgb;
        internal string s1, s2, s3, s4, s5, s6;
        /// <summary>
        /// Numbers start at zero, strings empty, and every array null; rgb keeps its default null.
        /// </summary>
        internal PdfObj(PdfFile enclosingInstance) {
            no = 0; type = 0;
            p1 = p2 = p3 = p4 = p5 = p6 = 0;
            dat = null; xy = null; pos = null;
            s1 = s2 = s3 = s4 = s5 = s6 = "";
        }
        /// <summary>
        /// Copies each array element by element, cloning pos rows and rebuilding rgb entries, so
        /// the copy shares no array with mobj. Null arrays stay null. All of s1 to s6 in mobj must
        /// be non-null, since ToCharArray is called on each.
        /// </summary>
        internal PdfObj(PdfObj mobj) {
            no = mobj.no;
            type= mobj.type;
            p1 = mobj.p1; p2 = mobj.p2; p3 = mobj.p3; p4 = mobj.p4; p5 = mobj.p5; p6 = mobj.p6;
            if (mobj.dat == null) {
                dat = null;
            } else {
                dat = new byte[mobj.dat.Length];
                for (int i = 0; i < mobj.dat.Length; i++)
                    dat[i] = mobj.dat[i];
            }
            if (mobj.xy == null) {
                xy = null;
            } else {
                xy = new int[mobj.xy.Length];
                for (int i = 0; i < mobj.xy.Length; i++)
                    xy[i] = mobj.xy[i];
            }
            if (mobj.pos != null) {
                pos = new double[mobj.pos.Length][];
                for (int i = 0; i < mobj.pos.Length; i++)
                    pos[i] = mobj.pos[i] == null ? null : (double[])mobj.pos[i].Clone();
            }
            if (mobj.rgb != null) {
                rgb = new PdfRGB[mobj.rgb.Length];
                for (int i = 0; i < mobj.rgb.Length; i++)
                    rgb[i] = mobj.rgb[i] == null ? null : new PdfRGB(mobj.rgb[i].r, mobj.rgb[i].g, mobj.rgb[i].b);
            }
            s1 = new string(mobj.s1.ToCharArray());
            s2 = new string(mobj.s2.ToCharArray());
            s3 = new string(mobj.s3.ToCharArray());
            s4 = new string(mobj.s4.ToCharArray());
            s5 = new string(mobj.s5.ToCharArray());
            s6 = new string(mobj.s6.ToCharArray());
        }
    }
}
