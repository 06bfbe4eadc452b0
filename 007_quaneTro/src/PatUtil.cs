/*
 * Resolves stored documents and describes them. A backslash path yields a kind code, which
 * GetKsType maps to numeric categories, and GetDocumentTitle uses one of those categories to pick
 * a title layout. Years before 2000 go through GetWrekiByNumber and the nested Wareki to an era
 * initial and era year. Document content is read through PatDoc: each reader opens it, reads a
 * byte range or one image entry through PosInfo, and closes what it opened before returning.
 * Failures mostly come back as -1, an empty string or null rather than as exceptions.
 */
using System;
using System.IO;
using System.ServiceProcess;

using System.Xml.Xsl;
using System.Text;

namespace quaneTro {
    /// <summary>
    /// Static helpers plus three instance readers; the instance has no state, so any new PatUtil()
    /// can serve GetTextData, GetImageData and GetRawImageData.
    /// </summary>
    public class PatUtil {
        public PatUtil() {
        }

        /// <summary>
        /// Returns the lowercased path segment right after the first segment equal to "document",
        /// matched case-insensitively; for example a path ending in \Document\U7\123 gives "u7".
        /// Returns "" when no such segment exists or when it is the last one.
        /// </summary>
        public static string GetKs(string fname) {
            string[] s = fname.Split('\\');
            bool f = false;
            for(int i = 0; i < s.Length; i++) {
                if (!f) {
                    if (s[i].ToLower() == "document") {
                        f = true;
                    }
                } else {
                    return s[i].ToLower();
                }
            }
            return "";
        }

        /// <summary>
        /// Probes fname + ".xml", then ".sgm", then ".doc", and the first file found wins: 1, 2 or
        /// 0 is returned and doctype becomes 0, 0 or 1. When none exists, 0 is returned and doctype
        /// is left as passed in, so callers must preset doctype to tell ".doc" apart from no file.
        /// </summary>
        public static int GetPatVersion(string fname, ref int doctype) {
            int pver = 0;
            if (File.Exists(fname + ".xml")) {
                pver = 1;
                doctype = 0;
            } else if (File.Exists(fname + ".sgm")) {
                pver = 2;
                doctype = 0;
            } else if (File.Exists(fname + ".doc")) {
                pver = 0;
                doctype = 1;
            }
            return pver;
        }

        /// <summary>
        /// Case-insensitive lookup of a kind code; an unknown code or an flg other than 0, 1 or 2
        /// gives -1. With flg 0, the suffixed forms of a code mostly add 1000, 2000 or 3000 to the
        /// base value, e.g. "s" 2, "s5" 1002, "s7" 3002, and "ta" 1013 and "te" 3013 share the base
        /// 13 of "tu". With flg 1, the value is the category that GetDocumentTitle switches on (0
        /// to 3); flg 2 knows only seven codes.
        /// </summary>
        public static int GetKsType(string ks, int flg) {
            int ret = -1;
            if (flg == 0) {
                switch (ks.ToLower()) {
                case "a": ret = 0; break;
                case "a5": ret = 1000; break;
                case "a6": ret = 2000; break;
                case "a7": ret = 3000; break;

                case "u": ret = 1; break;
                case "u5": ret = 1001; break;
                case "u6": ret = 2001; break;
                case "u7": ret = 3001; break;

                case "s": ret = 2; break;
                case "s5": ret = 1002; break;
                case "s6": ret = 2002; break;
                case "s7": ret = 3002; break;

                case "t": ret = 3; break;
                case "t5": ret = 1003; break;
                case "t6": ret = 2003; break;
                case "t7": ret = 3003; break;

                case "u9": ret = 4; break;
                case "uc": ret = 2004; break;
                case "ue": ret = 3004; break;

                case "b9": ret = 5; break;
                case "bc": ret = 2005; break;
                case "be": ret = 3005; break;

                case "y9": ret = 6; break;
                case "yc": ret = 2006; break;
                case "ye": ret = 3006; break;

                case "c": ret = 7; break;
                case "c6": ret = 2007; break;
                case "c7": ret = 3007; break;

                case "dg": ret = 100; break;
                case "dgc": ret = 2100; break;

                case "b": ret = 8; break;
                case "b5": ret = 1008; break;
                case "b6": ret = 2008; break;
                case "b7": ret = 3008; break;

                case "h": ret = 9; break;

                case "y": ret = 10; break;
                case "y5": ret = 1010; break;
                case "y6": ret = 2010; break;
                case "y7": ret = 3010; break;

                case "i": ret = 11; break;

                case "z": ret = 12; break;
                case "z6": ret = 2012; break;
                case "z7": ret = 2012; break;

                case "tu": ret = 13; break;
                case "ta": ret = 1013; break;
                case "tc": ret = 2013; break;
                case "te": ret = 3013; break;

                case "su": ret = 14; break;
                }
            } else if (flg == 1) {
                switch (ks.ToLower()) {
                case "a": ret = 0; break;
                case "a5": ret = 0; break;
                case "a6": ret = 0; break;
                case "a7": ret = 0; break;

                case "u": ret = 0; break;
                case "u5": ret = 0; break;
                case "u6": ret = 0; break;
                case "u7": ret = 1; break;

                case "s": ret = 2; break;
                case "s5": ret = 2; break;
                case "s6": ret = 2; break;

                case "t": ret = 0; break;
                case "t5": ret = 0; break;
                case "t6": ret = 0; break;

                case "u9": ret = 1; break;
                case "uc": ret = 1; break;

                case "b9": ret = 1; break;

                case "y9": ret = 1; break;

                case "c": ret = 3; break;

                case "z": ret = 3; break;


                case "h": ret = 0; break;

                case "i": ret = 0; break;

                case "dg": ret = 10; break;
                case "dgc": ret = 11; break;

                case "b": ret = 0; break;
                case "b5": ret = 0; break;
                case "b6": ret = 0; break;
                case "b7": ret = 0; break;

                case "y": ret = 0; break;
                case "y5": ret = 0; break;
                case "y6": ret = 0; break;
                case "y7": ret = 0; break;

                case "tu": ret = 0; break;

                case "su": ret = 2; break;
                }
            } else if (flg == 2) {
                switch (ks.ToLower()) {
                case "a":  ret = 0; break;

                case "u":  ret = 0; break;

                case "s":  ret = 5; break;

                case "t":  ret = 0; break;

                case "b9":  ret = 1; break;

                case "tu":  ret = 0; break;

                case "su":  ret = 5; break;
                }
            }
            return ret;
        }


        /// <summary>
        /// Builds a new 18-entry array of code and name pairs on each call, so callers may change
        /// it freely.
        /// </summary>
        public static string [][] GetSdoList() {
            string[][] sdoList = new string[18][]{
                new string[] { @"BIJ", "書誌事項" },
                new string[] { @"ABJ", "要約" },
                new string[] { @"CLJ", "請求の範囲" },
                new string[] { @"DEJ", "詳細な説明" },
                new string[] { @"EDJ", "図面の説明" },
                new string[] { @"DRJ", "図面" },
                new string[] { @"AMJ", "手続き補正書" },
                new string[] { @"OFJ", "溢れ" },
                new string[] { @"DTJ", "審判請求の要旨" },
                new string[] { @"SRJ", "先行技術調査" },
                new string[] { @"FSJ", "外国語明細書" },
                new string[] { @"FDJ", "外国語図面" },
                new string[] { @"FAJ", "外国語要約書" },
                new string[] { @"CAJ", "決定の表示" },
                new string[] { @"COJ", "結論" },
                new string[] { @"REJ", "理由" },
                new string[] { @"BCJ", "訂正明細書の書誌" },
                new string[] { @"SCJ", "訂正の要旨" }
            };
            return sdoList;
        }

        /// <summary>
        /// Unlike GetSdoList, this also knows "REF" and "FOR", and "FOR" gives the same name as
        /// "FSJ". An unknown code comes back unchanged as its own name.
        /// </summary>
        public static string SdoName(string sdo) {
            switch (sdo) {
            case "BIJ": return "書誌事項";
            case "ABJ": return "要約";
            case "CLJ": return "請求の範囲";
            case "DEJ": return "詳細な説明";
            case "EDJ": return "図面の説明";
            case "DRJ": return "図面";
            case "AMJ": return "手続き補正書";
            case "OFJ": return "溢れ";
            case "DTJ": return "審判請求の要旨";
            case "SRJ": return "先行技術調査";
            case "FSJ": return "外国語明細書";
            case "FDJ": return "外国語図面";
            case "FAJ": return "外国語要約書";
            case "CAJ": return "決定の表示";
            case "COJ": return "結論";
            case "REJ": return "理由";
            case "BCJ": return "訂正明細書の書誌";
            case "SCJ": return "訂正の要旨";
            case "REF": return "配列表";
            case "FOR": return "外国語明細書";
            }
            return sdo;
        }

        public class Wareki {
            /// <summary>
            /// Era number 1 to 4, or -1 while unset.
            /// </summary>
            public int wr = -1;
            /// <summary>
            /// Year within the era, counted from 1, or -1 while unset.
            /// </summary>
            public int wnen = -1;
            public Wareki() { }

            /// <summary>
            /// Returns "" for any wr outside 1 to 4, including the unset -1.
            /// </summary>
            public string GetWareki() {
                string ss = "";
                switch (wr) {
                case 1: ss = "明"; break;
                case 2: ss = "大"; break;
                case 3: ss = "昭"; break;
                case 4: ss = "平"; break;
                }
                return ss;
            }

            /// <summary>
            /// "000" gives the era digit plus a two-digit year, e.g. wr 3 and wnen 25 give "325";
            /// "平00" gives the era initial plus two digits, "昭25". Any other fmt returns "".
            /// </summary>
            public string ToString(string fmt) {
                string ret = "";
                if (fmt == "000") {
                    ret = wr.ToString("0") + wnen.ToString("00");
                } else if (fmt == "平00") {
                    ret = this.GetWareki() + wnen.ToString("00");
                }
                return ret;
            }
        }

        /// <summary>
        /// In the switch years 1912, 1926 and 1989, a number below 100 keeps the earlier era and
        /// 100 or more takes the later one. Every branch of the ks switches does the same thing, so
        /// ks changes nothing here, but it must not be null because ToLower is called on it.
        /// </summary>
        public static Wareki GetWrekiByNumber(string ks, int snen, int number) {
            Wareki w = new Wareki();
            if (snen < 1912) {
                w.wr = 1;
            } else if (snen == 1912) {
                switch(ks.ToLower()) {
                case "a":
                default: if (number < 100) { w.wr = 1;} else { w.wr = 2;} break;
                }
            } else if (snen < 1926) {
                w.wr = 2;
            }else if (snen == 1926) {
                switch(ks.ToLower()) {
                case "a":
                default: if (number < 100) { w.wr = 2;} else { w.wr = 3;} break;
                }
            }else if (snen < 1989) {
                w.wr = 3;
            }else if (snen == 1989) {
                switch(ks.ToLower()) {
                case "a":
                default: if (number < 100) { w.wr = 3;} else { w.wr = 4;} break;
                }
            }else {
                w.wr = 4;
            }
            // The offsets make each era's first year 1: snen 1989 with number 50 gives wr 3 and
            // wnen 64, and with number 150 gives wr 4 and wnen 1.
            switch(w.wr) {
            case 1: w.wnen = snen - 1867; break;
            case 2: w.wnen = snen - 1911; break;
            case 3: w.wnen = snen - 1925; break;
            case 4: w.wnen = snen - 1988; break;
            }
            return w;
        }

        /// <summary>
        /// Builds a display title from pr.GetKsSName(ks) and cdname, using the flg 1 category of ks
        /// to choose the layout. Non-digit text or too short a cdname makes Convert.ToInt32 or
        /// Substring throw, and nothing here catches it. Categories not handled below (-1, 10, 11)
        /// return "".
        /// </summary>
        public static string GetDocumentTitle(PatReki pr, string ks, string cdname) {
            string ret = "";
            // Eight characters means a two-digit year followed by six digits; any other length is
            // read as a four-digit year first.
            if (cdname.Length == 8) {
                int ktype = GetKsType(ks, 1);
                if (ktype == 0) {
                    int snen = Convert.ToInt32(cdname.Substring(0, 2));
                    // Two-digit years below 30 are read as 20xx and the rest as 19xx, so "29"
                    // becomes 2029 and "63" becomes 1963.
                    if (snen < 30) {
                        snen += 2000;
                    } else {
                        snen += 1900;
                    }
                    int number = Convert.ToInt32(cdname.Substring(2));
                    // For example, "63001234" with category 0 gives snen 1963 and number 1234, so
                    // the era form is prefix + "昭38-1234"; "05000123" gives prefix + "2005-123".
                    // number.ToString() drops leading zeros.
                    if (snen < 2000) {
                        Wareki w = PatUtil.GetWrekiByNumber(ks, snen, number);
                        ret = pr.GetKsSName(ks) + w.ToString("平00") + "-" + number.ToString();
                    } else {
                        ret = pr.GetKsSName(ks) + snen.ToString("0000") + "-" + number.ToString();
                    }
                } else if (ktype == 1) {
                    // Category 1 treats the whole cdname as a single number and appends "号".
                    int number = Convert.ToInt32(cdname);
                    ret = pr.GetKsSName(ks) + number.ToString() + "号";
                } else if (ktype == 2) {
                    int snen = Convert.ToInt32(cdname.Substring(0, 2));
                    int number = Convert.ToInt32(cdname.Substring(2));
                    // The year is printed as its two digits, e.g. "97000045" gives prefix +
                    // "97/45".
                    ret = pr.GetKsSName(ks) + snen.ToString("00") + "/" + number.ToString();
                } else if (ktype == 3) {
                    // Category 3 ignores the prefix and only prepends "00".
                    ret = "00" + cdname;
                }
            } else {
                int ktype = GetKsType(ks, 1);
                if (ktype == 0) {
                    int snen = Convert.ToInt32(cdname.Substring(0, 4));
                    int number = Convert.ToInt32(cdname.Substring(4));
                    ret = pr.GetKsSName(ks) + snen.ToString("0000") + "-" + number.ToString();
                } else if (ktype == 1) {
                    int number = Convert.ToInt32(cdname);
                    ret = pr.GetKsSName(ks) + number.ToString() + "号";

                } else if (ktype == 2) {
                    int snen = Convert.ToInt32(cdname.Substring(0, 4));
                    int number = Convert.ToInt32(cdname.Substring(4));
                    // The "00" format only sets a minimum width, so a four-digit year prints in
                    // full, e.g. "2003/12".
                    ret = pr.GetKsSName(ks) + snen.ToString("00") + "/" + number.ToString();
                } else if (ktype == 3) {
                }
            }
            return ret;
        }

        /// <summary>
        /// Treats the last segment as a file name and creates each missing parent directory in
        /// turn, starting from the first segment; "C:\a\b\f.txt" creates C:\a and then C:\a\b. Any
        /// exception gives false, and a path without a backslash creates nothing and returns true.
        /// </summary>
        public static bool MakePatPathDir(string path) {
            string[] s = path.Split('\\');
            string npath = "";
            try {
                npath = s[0];
                for (int i = 1; i < s.Length - 1; i++) {
                    npath += @"\" + s[i];
                    if (!Directory.Exists(npath)) {
                        Directory.CreateDirectory(npath);
                    }
                }
            } catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Scans a position file for the number of the first image and returns it zero-based, or -1
        /// when the file can't be read or no image is found. The scan is a small state machine over
        /// the sections named by SDO records.
        /// </summary>
        public static int GetFirstImageNoByPosFile(string fname, int pver) {
            int icno = -1;
            StringUtil ss = new StringUtil();
            byte[] buf = ss.ReadFileByte(fname);
            if (buf != null) {
                string atag = "";
                string sdo = "";
                string svstr = "";
                string enstr = "";
                // The fixed record length is 34 bytes when pver is 1 and 14 otherwise. The integer
                // division in the loop bound drops a trailing partial record.
                int rlen = 14;
                if (pver == 1)
                    rlen = 34;
                for (int i = 0; i < buf.Length / rlen; i++) {
                    // Each record starts with a four-byte tag, followed by a six-byte value at
                    // offset 4; trailing spaces are trimmed from both.
                    atag = ByteFunc.SubString(buf, i * rlen + 0, 4).TrimEnd(" ".ToCharArray());
                    svstr = ByteFunc.SubString(buf, i * rlen + 4, 6).TrimEnd(" ".ToCharArray());
                    if (atag == "SDO") {
                        if (svstr == "ABJ") {
                            sdo = svstr;
                        } else {
                            sdo = "";
                            if (svstr == "CLJ") {
                                // Entering the CLJ section returns the last EMI value seen in ABJ,
                                // unless a later TXF in ABJ cleared it. For example, SDO ABJ, EMI
                                // "3", SDO CLJ returns 2.
                                if (enstr != "") {

                                    try {
                                        icno = Convert.ToInt32(enstr);
                                    } catch { }
                                    if (icno > -1) {
                                        return icno - 1;
                                    }
                                }
                            } else if (svstr == "DRJ") {
                                // Inside DRJ, the first EMI with a numeric value returns that
                                // value minus 1. A non-numeric value is caught and leaves icno at
                                // -1, so scanning goes on.
                                sdo = "DRJ";
                            }
                        }
                    } else if (atag == "EMI") {
                        if (sdo == "ABJ") {
                            enstr = svstr;
                        } else if (sdo == "DRJ") {
                            try {
                                icno = Convert.ToInt32(svstr);
                            } catch { }
                            if (icno > -1) {
                                return icno - 1;
                            }
                        }
                    } else if (atag == "TXF") {
                        if (sdo == "ABJ") {
                            enstr = "";
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Decodes bytes sp up to ep of stream 0 of the opened document as EUC-JP; ep -1 means the
        /// end of that stream. Returns "" when Open fails. An sp greater than ep makes the buffer
        /// length negative and throws.
        /// </summary>
        public string GetTextData(PatReki pr, string fname, int sp, int ep) {
            Encoding enc = Encoding.GetEncoding("EUC-JP");
            string ret = "";
            PatDoc pd = new PatDoc();
            if (pd.Open(pr, fname)) {
                if (ep == -1) ep = pd.Length(0);
                byte[] buf = new byte[ep - sp];
                // The same 0 selector is passed to Length, Seek and Read, so all three work on the
                // same stream.
                pd.Seek(sp, SeekOrigin.Begin, 0);
                pd.Read(buf, 0, buf.Length, 0);
                pd.Close();
                ret = enc.GetString(buf, 0, buf.Length);
            }
            return ret;
        }

        /// <summary>
        /// Opens the document with its "img,pos" parts, looks up image entry ino, and converts the
        /// entry's data through ImgUtil.ConvImage. The result is an 8-byte header with TiffItem.Pw
        /// at offset 0 and TiffItem.Ph at offset 4, written by ByteFunc.SetInt, followed by the
        /// converted bytes. It returns null when any step fails and also when the Pcompress value
        /// is 6.
        /// </summary>
        public byte[] GetImageData(PatReki pr, string fname, int ino) {
            byte[] res = null;
            PosInfo pinfo = new PosInfo();
            PatDoc pd = new PatDoc();
            if (pd.Open(pr, fname, "img,pos")) {
                if (pinfo.GetPosInfo(pd)) {
                    pinfo.OpenImageFile(pd);
                    TiffItem ti = pinfo.GetTiffItem(ino);
                    if (ti != null) {
                        byte[] buf = pinfo.GetTiffData(pd, ti);
                        if (buf != null) {
                            if (ti.GetValue(TiffItem.Pcompress) == 6) {
                            } else {
                                ImgUtil im = new ImgUtil();
                                int[] data = new int[2];
                                byte[] tbuf = im.ConvImage(buf, im.MR, im.GIF, data, 1);
                                if (tbuf != null) {
                                    res = new byte[tbuf.Length + 8];
                                    ByteFunc.SetInt(ti.GetValue(TiffItem.Pw), res, 0);
                                    ByteFunc.SetInt(ti.GetValue(TiffItem.Ph), res, 4);
                                    ByteFunc.SetByte(tbuf, res, 8, tbuf.Length);
                                }
                            }
                        }
                    }
                    // The image file is closed before pd because it was opened through pd after
                    // pd.
                    pinfo.CloseImgFile();
                }
                pd.Close();
            }
            return res;
        }

        /// <summary>
        /// Same lookup as GetImageData, but it returns the bytes from GetTiffData as they are, with
        /// no header and no conversion, whatever the compression.
        /// </summary>
        public byte[] GetRawImageData(PatReki pr, string fname, int ino) {
            byte[] res = null;
            PosInfo pinfo = new PosInfo();
            PatDoc pd = new PatDoc();
            if (pd.Open(pr, fname, "img,pos")) {
                if (pinfo.GetPosInfo(pd)) {
                    pinfo.OpenImageFile(pd);
                    TiffItem ti = pinfo.GetTiffItem(ino);
                    if (ti != null) {
                        res = pinfo.GetTiffData(pd, ti);
                    }
                    pinfo.CloseImgFile();
                }
                pd.Close();
            }
            return res;
        }
    }
}
