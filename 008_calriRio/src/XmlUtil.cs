/*
 * Reads and writes values in an XmlNode tree by relative XPath, and converts document numbers
 * between display strings with Japanese kind prefixes and key forms made of a kind code, a key
 * number and a normalized number. The Get readers fall back to the caller's default when the node,
 * attribute or a parsable value is missing, while the Set writers build any missing elements
 * through CreatePath and CreatePathFunc before writing. GetDocKey splits a display number into a
 * three-element key, and the GetDocNumber overloads and GetKBango go the other way, turning era
 * letters into era characters through GetSreki or ToWaReki. TextToXml and XmlToText escape and
 * unescape text.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using quaneTro;

namespace calriRio
{
    /// <summary>
    /// XML関係の共有関数を持つクラス
    /// </summary>
    public class XmlUtil
    {
        public XmlUtil()
        {
        }

        /// <summary>
        /// tag is an XPath expression evaluated against pNode and only the first match is used; a
        /// null pNode or no match returns def, and a matching element with no text returns "".
        /// </summary>
        public static string GetInnerText(XmlNode pNode,  string tag, string def)
        {
            string ret = def;

            if (pNode!=null)
            {
                System.Xml.XmlNode node = pNode.SelectSingleNode(tag);
                if (node != null)
                {
                    ret = node.InnerText;
                }
            }

            return ret;
        }
        /// <summary>
        /// Any conversion failure is swallowed, so empty text, "abc" or a value beyond the int
        /// range all return def; surrounding whitespace such as " 12 " still parses to 12.
        /// </summary>
        public static int GetInnerInt(XmlNode pNode, string tag, int def)
        {
            int ret = def;

            try
            {
                if (pNode != null)
                {
                    System.Xml.XmlNode node = pNode.SelectSingleNode(tag);
                    if (node != null)
                    {
                        ret = Convert.ToInt32(node.InnerText);
                    }
                }
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// Convert.ToBoolean accepts only "True" or "False" in any letter case, the form
        /// SetInnerBool writes; "1", "yes" or empty text make it throw, and the catch returns def.
        /// </summary>
        public static bool GetInnerBool(XmlNode pNode, string tag, bool def)
        {
            bool ret = def;

            try
            {
                if (pNode != null)
                {
                    System.Xml.XmlNode node = pNode.SelectSingleNode(tag);
                    if (node != null)
                    {
                        ret = Convert.ToBoolean(node.InnerText);
                    }
                }
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// attr names an attribute of pNode itself, not an XPath; a missing attribute or a null
        /// pNode returns def.
        /// </summary>
        public static string GetAttributeText(XmlNode pNode, string attr, string def)
        {
            string ret = def;

            if (pNode != null)
            {
                System.Xml.XmlAttribute node = pNode.Attributes[attr];
                if (node != null)
                {
                    ret = node.Value;
                }
            }

            return ret;
        }

        /// <summary>
        /// There is no null check on pNode, but the access sits inside the try, so a null pNode
        /// also ends in the catch and returns def, as does a value that is not an int.
        /// </summary>
        public static int GetAttributeInt(XmlNode pNode, string attr, int def)
        {
            int ret = def;

            try
            {
                System.Xml.XmlAttribute node = pNode.Attributes[attr];
                if (node != null)
                {
                    ret = Convert.ToInt32(node.Value);
                }
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// Walks tmp from index no, reusing the first child matching each segment or appending a
        /// new element named by it with no namespace, and recurses into that node until the last
        /// segment, whose node is returned. Under a node with an existing child "a" and tmp
        /// {"a","b","c"}, "a" is reused, "b" is appended under it and "c" under "b", and "c" comes
        /// back. pNode must belong to a document, since new elements are made through its
        /// OwnerDocument, which is null for an XmlDocument itself.
        /// </summary>
        public static XmlNode CreatePathFunc(XmlNode pNode, string[] tmp, int no)
        {
            XmlNode ret=null;

            ret = pNode.SelectSingleNode(tmp[no]);
            if (ret == null)
            {
                ret = pNode.OwnerDocument.CreateNode(XmlNodeType.Element, tmp[no], "");
                pNode.AppendChild(ret);
            }

            if (no+1 < tmp.Length)
            {
                ret = CreatePathFunc(ret, tmp, no + 1);
            }
            
            return ret;
        }
        /// <summary>
        /// Splits tag on '/' so each segment serves both as the XPath lookup and as the name of any
        /// element created; an empty tag returns null without touching the tree.
        /// </summary>
        public static XmlNode CreatePath(XmlNode pNode, string tag)
        {
            if (tag != "")
            {
                string[] tmp = tag.Split('/');

                XmlNode ret = CreatePathFunc(pNode, tmp, 0);

                return ret;
            }
            return null;
        }

        /// <summary>
        /// Writes into the first node the XPath already matches and only builds the path when
        /// nothing matches; for "opt/name" on an empty node both elements are created and the text
        /// goes into "name". Setting InnerText replaces any children the node had.
        /// </summary>
        public static void SetInnerText(XmlNode pNode,  string tag, string val)
        {
            System.Xml.XmlNode node = pNode.SelectSingleNode(tag);
            if (node == null)
            {
                node = CreatePath(pNode, tag); 
            }
            if (node != null)
            {
                node.InnerText = val;
            }
        }

        /// <summary>
        /// val.ToString() gives plain digits such as "42" or "-5", which GetInnerInt parses back.
        /// </summary>
        public static void SetInnerInt(XmlNode pNode, string tag, int val)
        {
            System.Xml.XmlNode node = pNode.SelectSingleNode(tag);
            if (node == null)
            {
                node = CreatePath(pNode, tag);
            }
            if (node != null)
            {
                node.InnerText = val.ToString();
            }
        }

        /// <summary>
        /// bool.ToString() writes "True" or "False", the exact form GetInnerBool reads back.
        /// </summary>
        public static void SetInnerBool(XmlNode pNode, string tag, bool val)
        {
            System.Xml.XmlNode node = pNode.SelectSingleNode(tag);
            if (node == null)
            {
                node = CreatePath(pNode, tag);
            }
            if (node != null)
            {
                node.InnerText = val.ToString();
            }
        }

        /// <summary>
        /// "&amp;" is replaced first so the "&amp;" characters introduced by "&amp;lt;", "&amp;gt;"
        /// and "&amp;br;" are not escaped again; "a&lt;b\r\nc&amp;d" becomes
        /// "a&amp;lt;b&amp;br;c&amp;amp;d". A lone "\n" or "\r" is left as it is.
        /// </summary>
        public static string TextToXml(string cmsg)
        {
            string msg = cmsg.Replace("&", "&amp;");
            msg = msg.Replace("<", "&lt;");
            msg = msg.Replace(">", "&gt;");
            msg = msg.Replace("\r\n", "&br;");
            return msg;
        }

        /// <summary>
        /// "&amp;amp;" is turned back only after "&amp;lt;" and "&amp;gt;", so escaped text such as
        /// "&amp;amp;lt;" comes back as the literal "&amp;lt;" instead of "&lt;".
        /// </summary>
        public static string XmlToText(string cmsg)
        {
            string msg = cmsg.Replace("&lt;", "<");
            msg = msg.Replace("&gt;", ">");
            msg=msg.Replace("&amp;","&");
            msg = msg.Replace("&br;", "\r\n");
            return msg;
        }

        /// <summary>
        /// 和暦の元号を記号に変換
        /// </summary>
        public static string GetWreki(string docno)
        {
            // Reads the third character, the one right after a two-character prefix, so
            // "特開平10-123456" gives "H"; an era character not listed gives "", and a string shorter
            // than three characters makes Substring throw.
            string wreki = docno.Substring(2, 1);
            string wreki2 = "";
            if (wreki == "平")
            {
                wreki2 = "H";
            }
            else if (wreki == "昭")
            {
                wreki2 = "S";
            }
            else if (wreki == "大")
            {
                wreki2 = "T";
            }
            else if (wreki == "明")
            {
                wreki2 = "M";
            }
            return wreki2;
        }
        /// <summary>
        /// Maps the leading era letter of a key-form number back to its era character, so
        /// "H10-123456" gives "平"; any other first character gives "", which the GetDocNumber
        /// overloads take as a number without an era. An empty docno makes Substring throw, so
        /// callers must pass at least one character.
        /// </summary>
        public static string GetSreki(string docno)
        {
            string wreki = docno.Substring(0, 1);
            string wreki2 = "";
            if (wreki == "H")
            {
                wreki2 = "平";
            }
            else if (wreki == "S")
            {
                wreki2 = "昭";
            }
            else if (wreki == "T")
            {
                wreki2 = "大";
            }
            else if (wreki == "M")
            {
                wreki2 = "明";
            }
            return wreki2;
        }

        /// <summary>
        /// 公知から公報種別への変換
        /// </summary>
        public static string GetKeyNoByKs(string ks)
        {
            // Returns "" for any code not listed. The letter and number of a result are in the
            // form the three-argument GetDocNumber takes as ks and key; "B9" gives "B,35", which
            // that overload turns into a "特許" number.
            string key = "";

            switch (ks)
            {
                case "A":
                    key = "A,31";
                    break;
                case "T":
                    key = "A,38";
                    break;
                case "B9":
                    key = "B,35";
                    break;
                case "B":
                    key = "B,33";
                    break;
                case "S":
                    key = "A,45";
                    break;
                case "U":
                    key = "C,31";
                    break;
                case "TU":
                    key = "C,38";
                    break;
                case "Y9":
                    key = "D,35";
                    break;
                case "U9":
                    key = "C,35";
                    break;
                case "Y":
                    key = "D,33";
                    break;
                case "USA":
                    key = "W,31";
                    break;
                case "USU":
                    key = "W,35";
                    break;
                case "EU":
                    key = "X,31";
                    break;
                case "CP":
                    key = "Y,31";
                    break;
                case "CH":
                    key = "Z,33";
                    break;
            }

            return key;
        }

        /// <summary>
        /// 文献番号を文献Key文献番号に変更する
        /// </summary>
        public static string[] GetDocKey(PatReki pr, string docno)
        {
            // Stays null when no known prefix matches; every matching branch allocates the array
            // first, so if a later parse throws, the catch below returns the array with its
            // unfilled slots still null.
            string[] ret=null;

            try
            {
                if (docno.StartsWith("特開"))
                {
                    ret = new string[3];
                    ret[0] = "A";
                    ret[1] = "31";
                    string tmp = docno.Substring(2);
                    // Only a remainder starting with '2' is split on '-' as a Western year and
                    // serial: "2005-123" gives "2005" + "000123" = "2005000123"; any other
                    // remainder goes to pr.CnvNumber. A remainder with no '-' throws on dno[1] and
                    // leaves ret[2] null.
                    if (tmp.StartsWith("2"))
                    {
                        string[] dno = tmp.Split('-');
                        int yy = Convert.ToInt32(dno[0]);
                        int no = Convert.ToInt32(dno[1]);
                        ret[2] = yy.ToString("0000") + no.ToString("000000");
                    }
                    else
                    {
                        ret[2] = pr.CnvNumber(tmp, "", "", pr.WYYHNNNNNN, pr.YYYYNNNNNN);
                    }
                }
                else if (docno.StartsWith("特表"))
                {
                    // Handled like the "特開" branch; only the kind code and key number written into
                    // ret[0] and ret[1] differ.
                    ret = new string[3];
                    ret[0] = "T";
                    ret[1] = "38";
                    string tmp = docno.Substring(2);
                    if (tmp.StartsWith("2"))
                    {
                        string[] dno = tmp.Split('-');
                        int yy = Convert.ToInt32(dno[0]);
                        int no = Convert.ToInt32(dno[1]);
                        ret[2] = yy.ToString("0000") + no.ToString("000000");
                    }
                    else
                    {
                        ret[2] = pr.CnvNumber(tmp, "", "", pr.WYYHNNNNNN, pr.YYYYNNNNNN);
                    }
                }
                else if (docno.StartsWith("特許"))
                {
                    ret = new string[3];
                    ret[0] = "B9";
                    ret[1] = "35";
                    // The whole remainder must parse as an int; "特許1234567" gives "0001234567",
                    // padded to ten digits, while a non-numeric remainder throws into the outer
                    // catch with ret[2] null.
                    int tmp = Convert.ToInt32(docno.Substring(2));
                    ret[2] = tmp.ToString("0000000000");
                }
                else if (docno.StartsWith("特公"))
                {
                    ret = new string[3];
                    ret[0] = "B";
                    ret[1] = "33";
                    string tmp = docno.Substring(2);
                    if (tmp.StartsWith("2"))
                    {
                        string[] dno = tmp.Split('-');
                        int yy = Convert.ToInt32(dno[0]);
                        int no = Convert.ToInt32(dno[1]);
                        ret[2] = yy.ToString("0000") + no.ToString("000000");
                    }
                    else
                    {
                        ret[2] = pr.CnvNumber(tmp, "", "", pr.WYYHNNNNNN, pr.YYYYNNNNNN);
                    }
                }
                else if (docno.StartsWith("再表"))
                {
                    ret = new string[3];
                    ret[0] = "S";
                    ret[1] = "45";
                    string tmp = docno.Substring(2);
                    // Expects a year and serial separated by '/'; a year under 100 is widened with
                    // 50 as the pivot, so "05/12345" gives 2005 and then "2005012345", while "98"
                    // becomes 1998. Any other number of parts leaves ret[2] null.
                    string[] dno = tmp.Split('/');
                    if (dno.Length == 2)
                    {
                        int yy = Convert.ToInt32(dno[0]);
                        if (yy  < 100)
                        {
                            yy += (yy < 50) ? 2000 : 1900;
                        }
                        int no = Convert.ToInt32(dno[1]);
                        ret[2] = yy.ToString("0000") + no.ToString("000000");
                    }
                }
                else if (docno.StartsWith("実開"))
                {
                    ret = new string[3];
                    ret[0] = "U";
                    ret[1] = "31";
                    string tmp = docno.Substring(2);
                    if (tmp.StartsWith("2"))
                    {
                        string[] dno = tmp.Split('-');
                        int yy = Convert.ToInt32(dno[0]);
                        int no = Convert.ToInt32(dno[1]);
                        ret[2] = yy.ToString("0000") + no.ToString("000000");
                    }
                    else
                    {
                        ret[2] = pr.CnvNumber(tmp, "", "", pr.WYYHNNNNNN, pr.YYYYNNNNNN);
                    }
                }
                else if (docno.StartsWith("実表"))
                {
                    ret = new string[3];
                    ret[0] = "TU";
                    ret[1] = "38";
                    string tmp = docno.Substring(2);
                    if (tmp.StartsWith("2"))
                    {
                        string[] dno = tmp.Split('-');
                        int yy = Convert.ToInt32(dno[0]);
                        int no = Convert.ToInt32(dno[1]);
                        ret[2] = yy.ToString("0000") + no.ToString("000000");
                    }
                    else
                    {
                        ret[2] = pr.CnvNumber(tmp, "", "", pr.WYYHNNNNNN, pr.YYYYNNNNNN);
                    }
                }
                else if (docno.StartsWith("実登"))
                {
                    ret = new string[3];
                    // no stays -1 when the remainder does not parse. Numbers up to 3000000 get
                    // kind "Y9" and larger ones "U9", so 2999999 gives "Y9" and 3000001 gives
                    // "U9"; an unparsable remainder lands in "Y9" as "-0000000001".
                    int no = -1;
                    string tmp = docno.Substring(2);
                    try
                    {
                        no = Convert.ToInt32(tmp);
                    }
                    catch
                    {
                    }
                    if (no < 3000001)
                    {
                        ret[0] = "Y9";
                        ret[1] = "35";
                        ret[2] = no.ToString("0000000000");
                    }
                    else
                    {
                        ret[0] = "U9";
                        ret[1] = "35";
                        ret[2] = no.ToString("0000000000");
                    }
                }
                else if (docno.StartsWith("実公"))
                {
                    ret = new string[3];
                    ret[0] = "Y";
                    ret[1] = "33";
                    string tmp = docno.Substring(2);
                    if (tmp.StartsWith("2"))
                    {
                        string[] dno = tmp.Split('-');
                        int yy = Convert.ToInt32(dno[0]);
                        int no = Convert.ToInt32(dno[1]);
                        ret[2] = yy.ToString("0000") + no.ToString("000000");
                    }
                    else
                    {
                        ret[2] = pr.CnvNumber(tmp, "", "", pr.WYYHNNNNNN, pr.YYYYNNNNNN);
                    }
                }
                else if (docno.StartsWith("米抄"))
                {
                    ret = new string[3];
                    string tmp = docno.Substring(2);
                    // A '/' after the first character selects "USA" and keeps the remainder
                    // verbatim; otherwise the kind is "USU" and a numeric remainder loses its
                    // leading zeros, "0012345" becoming "12345", while a non-numeric one is kept
                    // as is.
                    if (tmp.IndexOf("/") > 0)
                    {
                        ret[0] = "USA";
                        ret[1] = "31";
                        ret[2] = tmp;
                    } 
                    else
                    {
                        int no = -1;
                        try
                        {
                            no = Convert.ToInt32(tmp);
                        }
                        catch
                        {
                        }
                        if (no > -1)
                        {
                            tmp = no.ToString();
                        }
                        ret[0] = "USU";
                        ret[1] = "35";
                        ret[2] = tmp;
                    }

                }
                else if (docno.StartsWith("欧抄"))
                {
                    ret = new string[3];
                    ret[0] = "EU";
                    ret[1] = "35";
                    string tmp = docno.Substring(2);
                    ret[2] = tmp;

                }
                else if (docno.StartsWith("中特抄"))
                {
                    // This prefix is three characters long, hence Substring(3); the number is kept
                    // verbatim.
                    ret = new string[3];
                    ret[0] = "CP";
                    ret[1] = "35";
                    ret[2] = docno.Substring(3);
                }
                else if (docno.StartsWith("中実抄"))
                {
                    ret = new string[3];
                    ret[0] = "CH";
                    ret[1] = "35";
                    ret[2] = docno.Substring(3);
                }
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// Key文献番号を文献番号を表示用文献番号に変更する
        /// </summary>
        public static string GetDocNumber(string ks, string key,string docno)
        {
            // ks and key select the prefix, and an unlisted pair returns "". In era-bearing kinds
            // the first letter is swapped for the era character, so ("A","31","H10-123456") gives
            // "特開平10-123456", while "2005-123456" has no era letter and gives "特開2005-123456".
            // docno must be non-empty in those branches because GetSreki reads its first
            // character.
            string ret = "";

            if (ks == "A")
            {
                if (key == "31")
                {
                    string reki = GetSreki(docno);

                    if (reki == "")
                    {
                        ret = "特開" + docno;
                    }
                    else
                    {
                        ret = "特開" + reki + docno.Substring(1);
                    }
                }
                else if (key == "38")
                {
                    string reki = GetSreki(docno);

                    if (reki == "")
                    {
                        ret = "特表" + docno;
                    }
                    else
                    {
                        ret = "特表" + reki + docno.Substring(1);
                    }
                }
                else if (key == "45")
                {
                    // A leading "WO" is dropped, so "WO2005/012345" and "2005/012345" both give
                    // "再表2005/012345".
                    if (docno.StartsWith("WO"))
                    {
                        docno = docno.Substring(2);
                        ret = "再表" + docno;
                    }
                    else
                    {
                        ret = "再表" + docno;
                    }
                }
            }
            else if (ks == "B")
            {
                if (key == "35")
                {
                    ret = "特許" + docno;
                }
                else if (key == "33")
                {
                    string reki = GetSreki(docno);

                    if (reki == "")
                    {
                        ret = "特公" + docno;
                    }
                    else
                    {
                        ret = "特公" + reki + docno.Substring(1);
                    }

                }
            }
            else if (ks == "C")
            {
                if (key == "31")
                {
                    string reki = GetSreki(docno);

                    if (reki == "")
                    {
                        ret = "実開" + docno;
                    }
                    else
                    {
                        ret = "実開" + reki + docno.Substring(1);
                    }
                }
                else if (key == "35")
                {
                    ret = "実登" + docno;
                }
            }
            else if (ks == "D")
            {
                if (key == "35")
                {
                    ret = "実登" + docno;
                }
                else if (key == "33")
                {
                    string reki = GetSreki(docno);

                    if (reki == "")
                    {
                        ret = "実公" + docno;
                    }
                    else
                    {
                        ret = "実公" + reki + docno.Substring(1);
                    }
                }
            }
            else if (ks == "W")
            {
                if (key == "31")
                {
                    ret = "米抄" + docno;
                }
                else if (key == "35")
                {
                    // A numeric docno is padded to nine digits, "12345" giving "米抄000012345"; if
                    // it does not parse, the catch leaves docno as passed. The X, Y and Z branches
                    // below pad the same way.
                    int no = -1;
                    try
                    {
                        no = Convert.ToInt32(docno);
                        docno = no.ToString("000000000");
                    }
                    catch
                    {
                    }

                    ret = "米抄" + docno;
                }
            }
            else if (ks == "X")
            {
                int no = -1;
                try
                {
                    no = Convert.ToInt32(docno);
                    docno = no.ToString("000000000");
                }
                catch
                {
                }
                ret = "欧抄" + docno;
            }
            else if (ks == "Y")
            {
                int no = -1;
                try
                {
                    no = Convert.ToInt32(docno);
                    docno = no.ToString("000000000");
                }
                catch
                {
                }

                ret = "中特抄" + docno;
            }
            else if (ks == "Z")
            {
                int no = -1;
                try
                {
                    no = Convert.ToInt32(docno);
                    docno = no.ToString("000000000");
                }
                catch
                {
                }

                ret = "中実抄" + docno;
            }

            return ret;
        }

        /// <summary>
        ///  @ をセパレーターとしてDocNumberを取り出す関数
        /// </summary>
        public static string GetDocNumber(string pdocno)
        {
            // Returns the input unchanged unless splitting on '@' gives exactly two parts, which
            // go to the two-argument overload as kind code and number; "A@H10-123456" gives
            // "特開平10-123456", while "H10-123456" or "A@B@C" come back as they are.
            string ret = pdocno;

            string[] buf = pdocno.Split('@');
            if (buf.Length == 2)
            {
                ret = GetDocNumber(buf[0], buf[1]);
            }

            return ret;
        }

        /// <summary>
        /// 表示用文献番号に変更する
        /// </summary>
        public static string GetDocNumber(string ks, string docno)
        {
            // Takes the kind codes GetDocKey writes to its first slot and handles era letters as
            // the three-argument overload does; a code not listed returns "".
            string ret = "";

            if (ks == "A")
            {
                string reki = GetSreki(docno);

                if (reki == "")
                {
                    ret = "特開" + docno;
                }
                else
                {
                    ret = "特開" + reki + docno.Substring(1);
                }
            }
            else if (ks == "T")
            {
                string reki = GetSreki(docno);

                if (reki == "")
                {
                    ret = "特表" + docno;
                }
                else
                {
                    ret = "特表" + reki + docno.Substring(1);
                }
            }
            else if (ks == "S")
            {
                if (docno.StartsWith("WO"))
                {
                    docno = docno.Substring(2);
                    ret = "再表" + docno;
                }
                else
                {
                    ret = "再表" + docno;
                }
            }
            else if (ks == "B9")
            {
                ret = "特許" + docno;
            }
            else if (ks == "B")
            {
                string reki = GetSreki(docno);

                if (reki == "")
                {
                    ret = "特公" + docno;
                }
                else
                {
                    ret = "特公" + reki + docno.Substring(1);
                }

            }
            else if (ks == "U")
            {
                string reki = GetSreki(docno);

                if (reki == "")
                {
                    ret = "実開" + docno;
                }
                else
                {
                    ret = "実開" + reki + docno.Substring(1);
                }
            }
            else if (ks == "Y9")
            {
                ret = "実登" + docno;
            }
            else if (ks == "U9")
            {
                ret = "実登" + docno;
            }
            else if (ks == "Y")
            {
                string reki = GetSreki(docno);

                if (reki == "")
                {
                    ret = "実公" + docno;
                }
                else
                {
                    ret = "実公" + reki + docno.Substring(1);
                }
            }
            else if (ks == "USA")
            {
                ret = "米抄" + docno;
            }
            else if (ks == "USU")
            {
                // Restores the nine-digit padding that GetDocKey strips from "USU" numbers:
                // "12345" gives "米抄000012345".
                int no = -1;
                try
                {
                    no = Convert.ToInt32(docno);
                    docno = no.ToString("000000000");
                }
                catch
                {
                }

                ret = "米抄" + docno;
            }
            else if (ks == "EU")
            {
                ret = "欧抄" + docno;
            }
            else if (ks == "CP")
            {
                ret = "中特抄" + docno;
            }
            else if (ks == "CH")
            {
                ret = "中実抄" + docno;
            }

            return ret;
        }

        /// <summary>
        /// 文献区分を求める関数
        /// </summary>
        public static string GetDocKs(string ks, string key)
        {
            // Reduces a kind letter and key number to a class code; "A" with key 31 or 38 gives
            // "A" while 45 gives "A1", and "W" or any unlisted pair gives "".
            string ret = "";

            if (ks == "A")
            {
                if (key == "31")
                {
                    ret = "A";
                }
                else if (key == "38")
                {
                    ret = "A";
                }
                else if (key == "45")
                {
                    ret = "A1";
                }
            }
            else if (ks == "B")
            {
                if (key == "35")
                {
                    ret = "B";
                }
                else if (key == "33")
                {
                    ret = "B";
                }
            }
            else if (ks == "C")
            {
                if (key == "31")
                {
                    ret = "U";
                }
                else if (key == "35")
                {
                    ret = "U";
                }
            }
            else if (ks == "D")
            {
                if (key == "35")
                {
                    ret = "U";
                }
                else if (key == "33")
                {
                    ret = "Y";
                }
            }
            else if (ks == "W")
            {
                if (key == "31")
                {
                    ret = "";
                }
                else if (key == "35")
                {
                    ret = "";
                }
            }
            else
            {
                ret = "";
            }

            return ret;
        }

        /// <summary>
        /// 文献番号を和暦文献番号に変換する
        /// </summary>
        public static string ToWaReki( string docno)
        {
            // Unlike GetSreki it keeps the rest of the number and returns docno unchanged when the
            // first letter is not an era letter, so "S63-001234" gives "昭63-001234" and
            // "2005-123456" stays as it is; an empty string is returned without reading a
            // character.
            string ret = docno;

            if (docno != "")
            {
                string code = docno.Substring(0, 1);

                switch ( code )
                {
                    case "H":
                        ret = "平" + docno.Substring(1);
                        break;
                    case "S":
                        ret = "昭" + docno.Substring(1);
                        break;
                    case "T":
                        ret = "大" + docno.Substring(1);
                        break;
                    case "M":
                        ret = "明" + docno.Substring(1);
                        break;
                }
            }
            return ret;
        }

        /// <summary>
        /// 文献番号を和暦表示に変換する
        /// </summary>
        public static string GetKBango(string ks, string docno)
        {
            // Builds the display string from a GetDocKey kind code through ToWaReki; unlike the
            // two-argument GetDocNumber it maps "TU" to "実表" and leaves "USU" numbers unpadded,
            // and an empty docno yields only the prefix. An unlisted code returns "", and any
            // exception is swallowed with the same result.
            string ret = "";

            try
            {
                if (ks == "A")
                {
                    ret = "特開" + ToWaReki(docno);
                }
                else if (ks == "T")
                {
                    ret = "特表" + ToWaReki(docno);
                }
                else if (ks == "B9")
                {
                    ret = "特許" + docno;
                }
                else if (ks == "B")
                {
                    ret = "特公" + ToWaReki(docno);
                }
                else if (ks == "S")
                {
                    ret = "再表" + docno;
                }
                else if (ks == "U")
                {
                    ret = "実開" + ToWaReki(docno);
                }
                else if (ks == "TU")
                {
                    ret = "実表" + ToWaReki(docno);
                }
                else if (ks == "Y9")
                {
                    ret = "実登" + docno;
                }
                else if (ks == "U9")
                {
                    ret = "実登" + docno;
                }
                else if (ks == "Y")
                {
                    ret = "実公" + ToWaReki(docno);
                }
                else if (ks == "USA")
                {
                    ret = "米抄" + docno;
                }
                else if (ks == "USU")
                {
                    ret = "米抄" + docno;
                }
                else if (ks == "EU")
                {
                    ret = "欧抄" + docno;
                }
                else if (ks == "CP")
                {
                    ret = "中特抄" + docno;
                }
                else if (ks == "CH")
                {
                    ret = "中実抄" + docno;
                }
            }
            catch
            {
            }

            return ret;
        }
    }
}
