/*
 * Reads the application registration from AppInfo.xml in a given directory and checks it. It
 * creates a default file for some known app codes when none exists. The stored code must appear in
 * the comma-separated appcode list. A check string built from code and sn (and limit, when set)
 * must then equal the stored hk. The outcome goes into m_result: 0 is valid with no limit, 1 is
 * valid within the limit, 2 means the limit has passed, -1 means hk does not match, and -2 means
 * the code is not listed or there is no AppInfo node. IsAppInfo accepts 0 and 1.
 */
using System;
using quaneTro;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace valroVex
{
    public class zenvatroAppInfo
    {
        /// <summary>
        /// Stays -1 if reading throws, because the catch leaves it unchanged.
        /// </summary>
        public int m_result = -1;
        public string m_name = "";
        public string m_code = "";
        public string m_sn = "";
        public string m_hk = "";
        public string m_op1key = "";
        public string m_op1hk = "";
        public string m_login = "";
        public string m_passwd = "";
        public string m_limit = "";
        public string m_fname = "";
        public string m_dn = "";
        public int m_option1 = -1;

        /// <summary>
        /// Exact membership test that accepts a null array.
        /// </summary>
        public bool IsApps(string[] apps, string app)
        {
            if (apps != null)
            {
                for (int i = 0; i < apps.Length; i++)
                {
                    if (apps[i] == app)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same test as IsApps, but it splits a comma-separated string itself.
        /// </summary>
        public bool IsApp(string app, string code)
        {
            string[] apps = app.Split(',');
            foreach (string s in apps)
            {
                if (s == code)
                    return true;
            }
            return false;
        }

        public zenvatroAppInfo(string appcode, string dn)
        {
            zenvatroAppInfoFunc(appcode, dn, 0);
        }

        public zenvatroAppInfo(string appcode, string dn, int ver)
        {
            zenvatroAppInfoFunc(appcode, dn, ver);
        }

        /// <summary>
        /// Ten accumulators start at 0 to 9. For each character, accumulator j adds (char code ×
        /// (j+2)) / 3 with integer division. Each accumulator mod 26 then picks one letter, which
        /// gives a 10-letter result. For example, accumulator 1 with 'A' (65) becomes 1 + 195/3 =
        /// 66, and 66 % 26 = 14 gives 'O'.
        /// </summary>
        private string GetNewAppCode(string ss)
        {
            string ret = "";
            string[] chrs = new string[26];
            chrs[0] = "A"; chrs[1] = "B"; chrs[2] = "C"; chrs[3] = "D"; chrs[4] = "E";
            chrs[5] = "F"; chrs[6] = "G"; chrs[7] = "H"; chrs[8] = "I"; chrs[9] = "J";
            chrs[10] = "K"; chrs[11] = "L"; chrs[12] = "M"; chrs[13] = "N"; chrs[14] = "O";
            chrs[15] = "P"; chrs[16] = "Q"; chrs[17] = "R"; chrs[18] = "S"; chrs[19] = "T";
            chrs[20] = "U"; chrs[21] = "V"; chrs[22] = "W"; chrs[23] = "X"; chrs[24] = "Y";
            chrs[25] = "Z";
            int i, j;
            int[] cds = new int[10];
            for (i = 0; i < cds.Length; i++)
            {
                cds[i] = i;
            }
            char[] chs = ss.ToCharArray();
            for (i = 0; i < chs.Length; i++)
            {
                for (j = 0; j < cds.Length; j++)
                {
                    cds[j] = cds[j] + (chs[i] * (j + 2)) / 3;
                }
            }
            for (i = 0; i < cds.Length; i++)
            {
                ret = ret + chrs[cds[i] % 26];
            }
            return ret;
        }

        /// <summary>
        /// Same scheme as GetNewAppCode without the division by 3. The ver argument of the
        /// constructor chooses between the two.
        /// </summary>
        private string GetZenvatroAppCode(string ss)
        {
            string[] chrs = new string[26];
            chrs[0] = "A"; chrs[1] = "B"; chrs[2] = "C"; chrs[3] = "D"; chrs[4] = "E";
            chrs[5] = "F"; chrs[6] = "G"; chrs[7] = "H"; chrs[8] = "I"; chrs[9] = "J";
            chrs[10] = "K"; chrs[11] = "L"; chrs[12] = "M"; chrs[13] = "N"; chrs[14] = "O";
            chrs[15] = "P"; chrs[16] = "Q"; chrs[17] = "R"; chrs[18] = "S"; chrs[19] = "T";
            chrs[20] = "U"; chrs[21] = "V"; chrs[22] = "W"; chrs[23] = "X"; chrs[24] = "Y";
            chrs[25] = "Z";
            int i, j;
            int[] cds = new int[10];
            for (i = 0; i < cds.Length; i++)
            {
                cds[i] = i;
            }
            char[] chs = ss.ToCharArray();
            for (i = 0; i < chs.Length; i++)
            {
                for (j = 0; j < cds.Length; j++)
                {
                    cds[j] = cds[j] + chs[i] * (j + 2);
                }
            }
            string ret = "";
            for (i = 0; i < cds.Length; i++)
            {
                ret = ret + chrs[cds[i] % 26];
            }
            return ret;
        }

        public void zenvatroAppInfoFunc(string appcode, string dn, int ver)
        {
            m_dn = dn;
            m_fname = dn + "\\AppInfo.xml";
            // The appcode may list several codes separated by commas, and the stored code only has
            // to match one of them.
            string[] apps = appcode.Split(',');
            try{
                XmlDocument doc = new XmlDocument();
                if (File.Exists(m_fname))
                {
                    doc.Load(m_fname);
                }
                else if (appcode == "MM001")
                {
                    doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><AppInfo><name>zenvatroMail</name><code>MM001</code><sn>Init</sn><hk></hk></AppInfo>");
                    doc.Save(m_fname);
                }
                else if (IsApps(apps, "MT001"))
                {
                    // This default stores code MT002, so it passes the next check only if MT002 is
                    // also in the caller's list.
                    doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><AppInfo><name>zenvatroTrans</name><code>MT002</code><sn>Init</sn><hk></hk><limit></limit></AppInfo>");
                    doc.Save(m_fname);
                }
                else if(IsApp(appcode, "EK001") || IsApp(appcode, "EK002") || IsApp(appcode, "EK003"))
                {
                    doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><AppInfo><name>Enkakus</name><code>EK002</code><sn>Init</sn><hk></hk><limit></limit></AppInfo>");
                    doc.Save(m_fname);
                }
                XmlNode appinfo = doc.SelectSingleNode("/AppInfo");
                if (appinfo != null)
                {
                    m_name = XmlUtil.GetInnerText(appinfo, "name", "");
                    m_code = XmlUtil.GetInnerText(appinfo, "code", "");
                    if (IsApps(apps, m_code))
                    {
                        m_sn = XmlUtil.GetInnerText(appinfo, "sn", "");
                        m_limit = XmlUtil.GetInnerText(appinfo, "limit", "");
                        m_hk = XmlUtil.GetInnerText(appinfo, "hk", "");
                        m_op1hk = "";
                        m_op1key = "";
                        XmlNode options = appinfo.SelectSingleNode("options");
                        if (options != null)
                        {
                            for (int i = 0; i < options.ChildNodes.Count; i++)
                            {
                                int no = XmlUtil.GetInnerInt(options.ChildNodes[i], "no", -1);
                                if (no == 1)
                                {
                                    m_op1key = XmlUtil.GetInnerText(options.ChildNodes[i], "key", "");
                                    m_op1hk = XmlUtil.GetInnerText(options.ChildNodes[i], "hk", "");
                                    string oib = "";
                                    // The option key is kept only when its hk matches. When a
                                    // limit is set, it is joined to "option1" with no comma
                                    // between them.
                                    if(m_limit == "")
                                        oib = GetNewAppCode(m_code + "," + m_sn + "," + m_op1key + ",option1");
                                    else
                                        oib = GetNewAppCode(m_code + "," + m_sn + "," + m_op1key + "," + m_limit + "option1");
                                    if (m_op1hk != oib)
                                        m_op1key = "";
                                }
                            }
                        }
                        StringUtil su = new StringUtil();
                        string hkc = "";
                        if (m_limit == "")
                        {
                            if (ver == 0)
                                hkc = GetZenvatroAppCode(m_code + "," + m_sn);
                            else
                                hkc = GetNewAppCode(m_code + "," + m_sn);
                        }
                        else
                        {
                            if (ver == 0)
                                hkc = GetZenvatroAppCode(m_code + "," + m_sn + "," + m_limit);
                            else
                                hkc = GetNewAppCode(m_code + "," + m_sn + "," + m_limit);
                        }
                        // When hk matches the recomputed string the registration is valid. The
                        // limit then only decides between 1 and 2.
                        if (m_hk == hkc)
                        {
                            m_result = 0;
                            if (m_limit != "")
                            {
                                m_result = 1;
                                // Plain string comparison, so the limit must use the same date
                                // format as GetDateString(1). A limit equal to today still gives
                                // 1.
                                string today =  su.GetDateString(1);
                                if (today.CompareTo(m_limit) > 0)
                                {
                                    m_result = 2;
                                }
                            }
                        }
                        else
                            m_result = -1;
                    }
                    else
                        m_result = -2;
                }
                else
                    m_result = -2;
            }
            catch
            { }
        }

        /// <summary>
        /// Writes code, sn, hk and limit back into the existing file at m_fname, which must already
        /// exist. Option entries are not rewritten.
        /// </summary>
        public void Save()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(m_fname);
            XmlNode appinfo = doc.SelectSingleNode("/AppInfo");
            XmlUtil.SetInnerText(appinfo, "code", m_code);
            XmlUtil.SetInnerText(appinfo, "sn", m_sn);
            XmlUtil.SetInnerText(appinfo, "hk", m_hk);
            XmlUtil.SetInnerText(appinfo, "limit", m_limit);
            doc.Save(m_fname);
        }

        public bool IsAppInfo()
        {
            if (m_result == 0 || m_result == 1)
                return true;
            else
                return false;
        }
    }
}
