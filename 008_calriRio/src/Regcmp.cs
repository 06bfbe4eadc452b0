/*
 * Handles Japanese text as code page 932 (Shift_JIS) bytes for field splitting, prefix comparison,
 * byte length and substring search, and matches strings against MS-DOS style '*' and '?' patterns.
 * The byte helpers re-encode their string arguments on every call, so positions passed in and
 * returned are byte offsets, not char indices. Wildcard matching has two steps: GetRegWord turns
 * the pattern into a list of RcWord segments, and miRegcmp walks that list with a char cursor over
 * the target string. The two-argument miRegcmp does both steps, while a caller can also build the
 * list once and pass it in. The only state carried between calls is in the caller-owned pos and wr
 * arrays of pnetGetDivWString.
 */
using System;
using System.Text;
using System.Collections;

namespace calriRio
{
    public class Regcmp
    {
        public Encoding encoding = Encoding.Default;
        public Regcmp()
        {
        }
        // 割算関数
        public string pnetGetDivWString(string val, int[] pos, string sw, int[] wr)
        {
            // Splits val into fields at any byte of sw, one field per call; pos[0] is the
            // caller-owned byte cursor, and wr[0], when wr is given, receives the index in sw of
            // the separator that ended the field. Example with val "a,b" and sw ",": from pos 0
            // the first call returns "a" with pos[0]=2 and wr[0]=0, the second returns "b" with
            // pos[0]=-1 and wr[0]=-1, and a third returns null.
            byte[] bval = System.Text.Encoding.GetEncoding(932).GetBytes(val);
            byte[] bsw = System.Text.Encoding.GetEncoding(932).GetBytes(sw);
            int i;
            int vlen = bval.Length;
            int swlen = bsw.Length;
            int f = 0;

            // -1 marks that the last field was already returned.
            if (pos[0] == -1) return null;
            // Runs to vlen inclusive so the i == vlen pass can return the trailing field; a start
            // beyond vlen skips the loop and yields null.
            for (i = pos[0]; i < vlen + 1; i++)
            {
                // f is 1 while i points at the trail byte of a double-byte character, so that byte
                // is never taken as a separator.
                if (f == 0)
                {
                    if (i == vlen)
                    {
                        string str = System.Text.Encoding.GetEncoding(932).GetString(bval, pos[0], i - pos[0]);
                        pos[0] = -1;
                        if (wr != null)
                        {
                            wr[0] = -1;
                        }
                        return str;
                    }
                    // Bytes 0x80–0x9F and 0xE0–0xEA are treated as lead bytes, so the byte after
                    // them is skipped.
                    if ((bval[i] > 0x7F && bval[i] < 0xA0) || (bval[i] > 0xDF && bval[i] < 0xEB))
                    {
                        f = 1;
                    }
                    else {
                        for (int j = 0; j < swlen; j++)
                        {
                            // Each byte of sw is tried on its own, so j is a byte index into sw.
                            if (bval[i] == bsw[j]) {
                                string str = System.Text.Encoding.GetEncoding(932).GetString(bval, pos[0], i - pos[0]);
                                pos[0] = i + 1;
                                if (wr != null)
                                {
                                    wr[0] = j;
                                }
                                return str;
                            }
                        }
                    }
                }
                else {
                    f = 0;
                }
                // Reached when the last byte was a lead byte and the end fell on the skipped
                // position; this path leaves wr unchanged.
                if (i == vlen)
                {
                    string str = System.Text.Encoding.GetEncoding(932).GetString(bval, pos[0], i - pos[0]);
                    pos[0] = -1;
                    return str;
                }
            }
            return null;
        }

        /// <summary>
        /// 日本語の比較文字分までをバイト単位でサーチする、一致度を求める
        /// 戻り値 0 - 一致, 1 - 前方一致, -1 - 不一致
        /// </summary>
        /// <param name="cs">被検査文字列</param>
        /// <param name="b">cs開始位置</param>
        /// <param name="cs1">比較文字列</param>
        /// <param name="b1">cs1開始位置</param>
        /// <param name="hlen">比較文字列の長さ</param>
        /// <returns></returns>
        // 前方一致調査関数 （キーワードの文字列数が不足した場合は不一致ではなく一致とする）
        public int pnetStrnbcmp(string cs, int b, string cs1, int b1, int hlen)
        {
            // Compares at most hlen bytes of cs from byte b with cs1 from byte b1 as unsigned
            // values: -1 when cs is smaller or runs out first, 1 when cs is larger or cs1 runs out
            // first, 0 when all hlen bytes agree.
            byte[] bs = System.Text.Encoding.GetEncoding(932).GetBytes(cs);
            byte[] bs1 = System.Text.Encoding.GetEncoding(932).GetBytes(cs1);
            int scslen = bs.Length;
            int sc1len = bs1.Length;
            int i;

            // A negative start offset in cs counts as no match.
            if (b < 0)
            {
                return -1;
            }

            // An empty cs1 matches only when no bytes are to be compared.
            if (cs1 == "")
            {
                if (hlen == 0)
                {
                    return 0;
                }
                return -1;
            }

            for (i = 0; i < hlen; i++)
            {
                // Example: cs "abc" and cs1 "ab", both from 0, hlen 3: bytes 0 and 1 are equal,
                // then at i=2 cs1 is exhausted and 1 is returned.
                if (i + b == scslen)
                {
                    return -1;
                }
                if (i + b1 == sc1len)
                {
                    return 1;
                }
                if (bs[i + b] < bs1[i + b1])
                {
                    return -1;
                }
                if (bs[i + b] > bs1[i + b1])
                {
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// 日本語の文字数をバイト数に変換する
        /// </summary>
        /// <param name="ss">被検査文字列</param>
        /// <returns>文字列のバイト数</returns>
        // 日本語の文字数をバイト数に変換する
        public int getStringLength(string ss)
        {
            // Counts code page 932 bytes, so a full-width character adds 2 and an ASCII character
            // 1.
            byte[] bs = System.Text.Encoding.GetEncoding(932).GetBytes(ss);
            return bs.Length;
        }

        /// <summary>
        /// 日本語の比較文字分までをバイト単位でサーチする、一致度を求める
        /// 戻り値 0 - 一致, 1 - 前方一致, -1 - 不一致
        /// </summary>
        /// <param name="cs">被検査文字列</param>
        /// <param name="b">cs開始文字B位置</param>
        /// <param name="cs1">比較文字列</param>
        /// <param name="b1">cs1開始文字B位置</param>
        /// <returns></returns>
        // 日本語の比較文字分までをバイト単位でサーチする、一致度を求める
        public int pnetStrbcmp(string cs, int b, string cs1, int b1)
        {
            // Same byte comparison as pnetStrnbcmp, but the limit is the longer whole byte length,
            // so it continues until a byte differs or one string runs out past its offset.
            byte[] bs = System.Text.Encoding.GetEncoding(932).GetBytes(cs);
            byte[] bs1 = System.Text.Encoding.GetEncoding(932).GetBytes(cs1);
            int scslen = bs.Length;
            int sc1len = bs1.Length;
            int i, j = scslen;

            // An empty cs1 returns 0 for any cs and offsets.
            if (cs1 == "")
            {
                return 0;
            }
            if (sc1len > scslen) j = sc1len;

            for (i = 0; i < j; i++)
            {
                if (i + b == scslen)
                {
                    return -1;
                }
                if (i + b1 == sc1len)
                {
                    return 1;
                }
                if (bs[i + b] < bs1[i + b1])
                {
                    return -1;
                }
                if (bs[i + b] > bs1[i + b1])
                {
                    return 1;
                }
            }
            return 0;
        }
        // 日本語の比較文字分までをバイト単位でサーチして最初の発見位置を捜す
        public int pnetStrstr(string ms, int pos, string fs)
        {
            // Returns the byte offset of the first occurrence of fs in ms at or after byte pos, or
            // -1.
            byte[] mc = System.Text.Encoding.GetEncoding(932).GetBytes(ms);
            byte[] f = System.Text.Encoding.GetEncoding(932).GetBytes(fs);
            int mslen = mc.Length, fslen = f.Length;

            // An empty fs is reported at pos itself, before any end check.
            if (fs == "") return pos;
            if (mslen == pos) return -1;
            // The last start tried is mslen - fslen, so the inner loop never reads past the end of
            // mc.
            for (int ms1 = pos; ms1 < (mslen - fslen + 1); ms1 ++) {
                int fs1,kr = 1;
                for (fs1 = 0; fs1 < fslen; fs1++) {
                    // kr drops to 0 on any differing byte; the inner loop does not stop early.
                    if (mc[ms1 + fs1] != f[fs1]) kr = 0;
                }
                if (kr == 1) return ms1;
            }
            return -1;
        }
        // 日本語8C前方比較関数
        public int pnetStrcmp(byte[] bs, string cs1)
        {
            // Null on either side returns -1, so a null never compares equal.
            if (bs == null)
            {
                return -1;
            }
            if (cs1 == null)
            {
                return -1;
            }
            byte[] bs1 = System.Text.Encoding.GetEncoding(932).GetBytes(cs1);
            int scslen = bs.Length;
            int sc1len = bs1.Length;
            int i, j = scslen;

            // Loops to the longer length so a prefix is decided by running out, the shorter side
            // being smaller. Example: bytes of "ab" against "abc" give -1, and "abc" against "ab"
            // give 1.
            if (sc1len > scslen) j = sc1len;

            for (i = 0; i < j; i++)
            {
                if (i == scslen)
                {
                    return -1;
                }
                if (i == sc1len)
                {
                    return 1;
                }
                if (bs[i] < bs1[i])
                {
                    return -1;
                }
                if (bs[i] > bs1[i])
                {
                    return 1;
                }
            }
            return 0;
        }
        // 日本語8C前方比較関数
        public int pnetStrcmp(string cs,string cs1)
        {
            // Encodes cs in code page 932 and defers to the byte[] overload, with the same -1 for
            // null.
            if (cs == null) {
                return -1;
            }
            if (cs1 == null)
            {
                return -1;
            }
            byte[] bs = System.Text.Encoding.GetEncoding(932).GetBytes(cs);
            return pnetStrcmp(bs,cs1);
        }
        /// <summary>
        /// Turns a wildcard pattern into RcWord segments, each holding the literal text before a
        /// wildcard. Example: "ab*c??d" gives {"ab", type 0}, {"c", type 1, wlen 2}, {"d", type
        /// -1}.
        /// </summary>
        public ArrayList GetRegWord(string ws) {
            ArrayList rcar = new ArrayList();
            RcWord rc = null;
            string tmw = "";
            char[] fs = ws.ToCharArray();
            int p = -1;
            for (int i = 0; i < fs.Length; i++) {
                if (fs[i] == '*') {
                    rc = new RcWord();
                    rc.word = tmw;
                    rc.wtype = 0;
                    rcar.Add(rc);
                    tmw = "";
                    p = 0;
                }
                else if (fs[i] == '?') {
                    // p is 1 only right after a '?' entry, so a run of '?' with no literal between
                    // widens that entry's wlen instead of adding one; a '*' resets p to 0.
                    if (tmw == "" && p == 1) {
                        rc.wlen ++;
                    }
                    else {
                        rc = new RcWord();
                        rc.word = tmw;
                        rc.wtype = 1;
                        rc.wlen = 1;
                        rcar.Add(rc);
                        tmw = "";
                        p = 1;
                    }
                }
                else {
                    tmw += fs[i];
                }
            }
            // Text after the last wildcard becomes a type -1 tail; if the pattern ends in '?', the
            // last '?' entry becomes type 2 so the match must end right after it. A pattern with
            // no wildcard yields one type -1 entry, an empty pattern an empty list.
            if (tmw != "") {
                rc = new RcWord();
                rc.word = tmw;
                rc.wtype = -1;
                rcar.Add(rc);
            }
            else {
                if (rc != null && rc.wtype == 1) {
                    rc.wtype = 2;
                }
            }
            return rcar;
        }
        /// <summary>
        /// Builds the segment list on every call; for repeated use of one pattern, build it once
        /// with GetRegWord and call the three-argument overload.
        /// </summary>
        public int miRegcmp(string ws, string ds)
        {
            int i;
            ArrayList rcar = GetRegWord(ws);
            i = miRegcmp(ws, ds, rcar);
            return i;
        }
        // 正規表現解析比較関数、MSDOSワイルドカード調べ　*?に対応　日本語未初対応
        public int miRegcmp(string ws,string ds,ArrayList rcar)
        {
            char[] sc = "*?".ToCharArray();
            int i;
            // Without any wildcard the result is ws.CompareTo(ds), which can be any sign, not only
            // 0 or -1, and rcar is not read.
            if (ws.IndexOfAny(sc) == -1)
            {
                return ws.CompareTo(ds);
            }

            RcWord rc;
            // p is the char cursor in ds, r the cursor before the current segment, and f the
            // previous segment's type; f starts at 1 so the first literal must begin at index 0,
            // just as a literal after '?' must begin exactly at the cursor, while after '*' (f 0)
            // it may start anywhere later.
            int f = 1,p=0,r=-1;
            for (i = 0; i < rcar.Count; i++) { 
                rc = (RcWord)rcar[i];
                r = p;
                // Type 0 is a literal before '*'; an empty one, as from a leading '*', does not
                // move the cursor.
                if(rc.wtype == 0){
                    if (rc.word != ""){
                        p = ds.IndexOf(rc.word, p);
                        if (p == -1) return -1;
                        if (f == 1 && r != p) return -1;
                        p += rc.word.Length;
                    }
                }
                else if(rc.wtype == 1) {
                    if (rc.word != ""){
                        p = ds.IndexOf(rc.word, p);
                        if (p == -1) return -1;
                        if (f == 1 && r != p) return -1;
                        p += rc.word.Length;
                    }
                    // Skips wlen chars for the '?' run; passing the end of ds fails.
                    p += rc.wlen;
                    if (ds.Length < p) return -1;
                }
                else if(rc.wtype == 2) {
                    if (rc.word != ""){
                        p = ds.LastIndexOf(rc.word);
                        if (p == -1 || p < r) return -1;
                        if (f == 1 && r != p) return -1;
                        p += rc.word.Length;
                    }
                    p += rc.wlen;
                    if (p != ds.Length) return -1;
                }
                else if(rc.wtype == -1) {
                    if (rc.word != ""){
                        if (f == 0)
                        {
                            p = ds.LastIndexOf(rc.word);
                            if (p != -1 && p >= r) p += rc.word.Length; else p = -1;
                        }
                        else {
                            int p1 = ds.LastIndexOf(rc.word);
                            if (p1 < p)
                                p = -1;
                            else 
                                p += rc.word.Length;
                        }
                    }
                    if (p != ds.Length) return -1;
                }
                f = rc.wtype;
            }
            // Example: "ab*c??d" against "abxc12d": "ab" at 0 gives p 2, "c" found at 3 gives p 4
            // and then 6, and "d" ends at 7, equal to the length, so 0 is returned.
            return 0;
        }

        /// <summary>
        /// One pattern segment: word is the literal, and wtype 0 means a '*' follows, 1 a run of
        /// wlen '?', 2 such a run at the pattern end, -1 a trailing literal.
        /// </summary>
        public class RcWord {
            public int wlen;
            public string word = "";
            public int wtype = -1;
            public RcWord() {
            }

        }
    }
}
