/*
 * Reads and checks a per-directory AppInfo.xml registration file. The constructors call
 * zenvatroAppInfoFunc, which loads the file or, for a few known codes, seeds a default one. It
 * then checks that the file's code is one the caller accepts, recomputes a ten-letter check string
 * from code, serial and optional limit, and compares it with the stored hk value, leaving the
 * outcome in m_result for IsAppInfo. CheckHkCode repeats the check for values passed in, and Save
 * writes the fields back to the file the loading step located.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

using quaneTro;

namespace lorveVik
{
    public class zenvatroAppInfo
    {
        /// <summary>
        /// Exact, case-sensitive membership test; a null array simply yields false rather than
        /// throwing.
        /// </summary>
        public bool IsApps(String[] apps, string app)
        {
            if (apps != null)
            {
                for (int i = 0; i < apps.Length; i++)
                {
                    if (apps[i] == app)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Splits on commas without trimming, so "EK001, EK002" matches "EK001" but not "EK002"; a
        /// null app would throw.
        /// </summary>
        public bool IsApp(string app, string code)
        {
            foreach (string ss in (app).Split(','))
            {
                if (ss == code)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Check-string variant used when ver is nonzero: ten counters start at 0..9, each
        /// character adds its code times (j+2)/3 with integer division, and each counter mod 26
        /// picks a letter. For "A" (65), counter 0 becomes 130/3 = 43, and 43 % 26 = 17 gives "R";
        /// empty input gives "ABCDEFGHIJ".
        /// </summary>
        private string GetNewAppCode(string ss)
        {
           
            String buf = "";
            String[] sy = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J",
                            "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T",
                            "U", "V", "W", "X", "Y", "Z"};

            int i, j;
            int[] kk = new int[10];
            for (i = 0; i < kk.Length; i++) { kk[i] = i; }
            char[] ks = ss.ToCharArray();
            for (i = 0; i < ks.Length; i++)
            {
                for (j = 0; j < kk.Length; j++)
                {
                    kk[j] += ks[i] * (j + 2) / 3;
                }
            }
            for (i = 0; i < kk.Length; i++) { buf += sy[kk[i] % 26]; }
            return buf;
        }

        /// <summary>
        /// Version-0 variant with no division by 3. For "A", counter 0 becomes 130 and gives "A",
        /// while counter 1 becomes 1 + 195 = 196 and gives "O"; the result is always ten letters.
        /// </summary>
        private string GetZenvatroAppCode(string ss)
        {
            String[] sy = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J",
                            "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T",
                            "U", "V", "W", "X", "Y", "Z"};
            int i;
            int j;
            int[] ii = new int[10];
            for (i = 0; i < ii.Length; ii[i] = i, i++) ;
            char[] ks = ss.ToCharArray();
            for (i = 0; i < ks.Length; i++)
            {
                for(j = 0; j < ii.Length; j++)
                {
                    ii[j] += ks[i] * (j + 2);
                }
            }
            string buf = "";
            for (i = 0; i < ii.Length; buf += sy[ii[i] % 26], i++) ;
            return buf;
        }
        //---------------------------------------------------------
        public int m_result = -1;
        public String m_name = "";
        public String m_code = "";
        public String m_sn = "";
        public String m_hk = "";
        public String m_login = "";
        public String m_passwd = "";
        public String m_limit = "";
        /// <summary>
        /// Built with a backslash separator, so dn is expected without a trailing one.
        /// </summary>
        public String m_fname = "";
        public String m_dn = "";

        public zenvatroAppInfo(String appcode, String dn)
        {
            zenvatroAppInfoFunc(appcode, dn, 0);
        }

        public zenvatroAppInfo(String appcode, String dn, int ver)
        {
            zenvatroAppInfoFunc(appcode, dn,ver);
        }

        public zenvatroAppInfo() { }

        /// <summary>
        /// m_result ends as -2 when the file's code is not accepted, -1 on a check-string mismatch
        /// or any exception, 0 when verified without limit, 1 within the limit and 2 past it.
        /// </summary>
        public void zenvatroAppInfoFunc(String appcode, String dn, int ver)
        {
            m_dn = dn;
            m_fname = dn + "\\AppInfo.xml";
            // The comma-separated appcode is the list of codes the caller will accept from the
            // file.
            string[] apps = (appcode).Split(',');
            try
            {
                XmlDocument doc = new XmlDocument();
                if (File.Exists(m_fname))
                {
                    doc.Load(m_fname);
                }
                else
                {
                    // Only these three families get a seeded file, and MM001 must equal the whole
                    // appcode. The MT001 branch writes code MT002, so verification then passes
                    // only if appcode also lists MT002, otherwise the result is -2.
                    if (appcode == "MM001")
                    {
                        doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><AppInfo><name>zenvatroMail</name><code>MM001</code><sn>Init</sn><hk></hk></AppInfo>");
                        doc.Save(m_fname);
                    }
                    else if (IsApps(apps, "MT001"))
                    {
                        doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><AppInfo><name>zenvatroTrans</name><code>MT002</code><sn>Init</sn><hk></hk><limit></limit></AppInfo>");
                        doc.Save(m_fname);
                    }
                    else if (IsApp(appcode, "EK001") || IsApp(appcode, "EK002") || IsApp(appcode, "EK003"))
                    {
                        doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><AppInfo><name>Enkakus</name><code>EK002</code><sn>Init</sn><hk></hk><limit></limit></AppInfo>");
                        doc.Save(m_fname);
                    }
                }

                XmlNode elem = doc.SelectSingleNode("/AppInfo");
                m_name = quaneTro.XmlUtil.GetInnerText(elem, "name", "");
                m_code = quaneTro.XmlUtil.GetInnerText(elem, "code", "");
                // The code read from the file, not the seeded one, decides acceptance.
                if (IsApps(apps,m_code))
                {
                    m_sn = quaneTro.XmlUtil.GetInnerText(elem, "sn", "");
                    m_limit = quaneTro.XmlUtil.GetInnerText(elem, "limit", "");
                    m_hk = quaneTro.XmlUtil.GetInnerText(elem, "hk", "");
                    quaneTro.StringUtil su = new StringUtil();
                    String m_hk2 = "";
                    // The limit joins the hashed text only when non-empty, so the same serial
                    // yields different check strings with and without a limit.
                    if (m_limit == "")
                    {
                        if (ver == 0)
                        {
                            m_hk2 = GetZenvatroAppCode(m_code + "," + m_sn);
                        }
                        else
                        {
                            m_hk2 = GetNewAppCode(m_code + "," + m_sn);
                        }
                    }
                    else
                    {
                        if (ver == 0)
                        {
                            m_hk2 = GetZenvatroAppCode(m_code + "," + m_sn + "," + m_limit);
                        }
                        else
                        {
                            m_hk2 = GetNewAppCode(m_code + "," + m_sn + "," + m_limit);
                        }
                    }
                    // Only when the stored hk matches is the limit looked at, so a tampered limit
                    // fails here first.
                    if (m_hk == m_hk2)
                    {
                        m_result = 0;
                        if (m_limit != "")
                        {
                            m_result = 1;
                            string buf = su.GetDateString(1);
                            // Compared as strings, so the limit must share the format of
                            // GetDateString(1); a limit equal to today's string still counts as
                            // valid.
                            if (buf.CompareTo(m_limit) > 0)
                            {
                                m_result = 2;
                            }
                        }
                    }
                    else
                    {
                        m_result = -1;//'認証不正
                    }
                }
                else
                {
                    //認証ファイル不正
                    m_result = -2;
                }
            }
            catch
            {
                //未認証
            }
        }

        /// <summary>
        /// Always uses the nonzero-ver variant; an empty serial or a past limit returns false.
        /// </summary>
        public bool CheckHkCode(string code, string sn, string hk, string limit)
        {
            bool result = false;
            if (sn != "")
            {
                quaneTro.StringUtil su = new StringUtil();
                String m_hk2 = "";
                if (limit == "")
                {
                    m_hk2 = GetNewAppCode(code + "," + sn);
                }
                else
                {
                    m_hk2 = GetNewAppCode(code + "," + sn + "," + limit);
                }
                if (hk == m_hk2)
                {
                    result = true;
                    if (limit != "")
                    {
                        result = false;
                        string buf = su.GetDateString(1);
                        if (buf.CompareTo(limit) > 0)
                        {
                            //期限切れ
                            result = false;
                        }
                        else
                        {
                            result = true;
                        }
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Reloads the file and overwrites code, sn, hk and limit, leaving name as stored; after
        /// the parameterless constructor m_fname is empty and the load fails.
        /// </summary>
        public void Save()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(m_fname);
            XmlNode elem = doc.SelectSingleNode("/AppInfo");
            quaneTro.XmlUtil.SetInnerText(elem, "code", m_code);
            quaneTro.XmlUtil.SetInnerText(elem, "sn", m_sn);
            quaneTro.XmlUtil.SetInnerText(elem, "hk", m_hk);
            quaneTro.XmlUtil.SetInnerText(elem, "limit", m_limit);
            doc.Save(m_fname);
        }

        /// <summary>
        /// A past-limit result (2) counts as not registered.
        /// </summary>
        public bool IsAppInfo()
        {
            if(m_result == 0 || m_result == 1) 
            {
                return true;
            }
            return false;
        }
    }
}
