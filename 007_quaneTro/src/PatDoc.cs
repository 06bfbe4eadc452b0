/*
 * Reads one document stored either as separate text, image and position files or as a single .DOC
 * container whose 12-byte header gives the three section lengths. Open works out the format from
 * which files exist, records it in m_doctype and m_pver, derives the document's directory and key
 * through SetTDir, opens the streams, and can copy chosen sections into memory. After that, Seek,
 * Read, Length and GetFileStream pick a section by type 0 (text), 1 (image) or 2 (position). In
 * the combined format, Seek turns section-relative offsets into file offsets. OpenMemoryStream
 * loads one section into memory without keeping a stream open, and Close releases whatever Open
 * and GetMemoryStream created.
 */
using System;
using System.IO;

namespace quaneTro
{
    public class PatDoc
    {
        public string m_fname = "";
        /// <summary>
        /// 0 means separate section files and 1 means the combined .DOC file; Seek, Read,
        /// GetMemoryStream and Close branch on it.
        /// </summary>
        public int m_doctype = 0;
        /// <summary>
        /// Offset of the text section inside the combined file: 12 for .DOC and 0 for separate
        /// files.
        /// </summary>
        public int m_headlen = 0;
        /// <summary>
        /// Section sizes in bytes, taken from the .DOC header or from each separate file's length;
        /// m_imglen stays 0 when no image file exists.
        /// </summary>
        public int m_txtlen = 0;
        public int m_imglen = 0;
        public int m_poslen = 0;
        public int m_txtopen = 0;
        public int m_imgopen = 0;
        public int m_posopen = 0;
        /// <summary>
        /// -1 until detected; 0 for .doc or .txt, 1 for .xml, 2 for .sgm; it persists across calls,
        /// so a later Open without a matching file keeps the previous value.
        /// </summary>
        public int m_pver = -1;
        /// <summary>
        /// Path prefix before the "document" component; the gaiji tables are reread only when this
        /// prefix changes.
        /// </summary>
        public string m_tdir = "";
        /// <summary>
        /// Lowercased path component that follows "document"; it is empty when no such component
        /// exists.
        /// </summary>
        public string m_ks = "";
        public string m_ftitle = "";
        public string m_pndocnumber = "";
        /// <summary>
        /// Loaded only when m_pver is 0 at the time SetTDir finds a new m_tdir.
        /// </summary>
        public byte[] m_gaiji = null;
        public byte[] m_gindex = null;

        /// <summary>
        /// Only m_fs is used for the combined format; the other three are used only for separate
        /// files.
        /// </summary>
        public FileStream m_fs = null;
        public FileStream m_txtfs = null;
        public FileStream m_imgfs = null;
        public FileStream m_posfs = null;

        /// <summary>
        /// Memory copies of the text, image and position sections, filled by GetMemoryStream
        /// according to its stype string.
        /// </summary>
        public MemoryStream m_tms = null;
        public MemoryStream m_ims = null;
        public MemoryStream m_pms = null;

        public MemoryStream m_xtms = null;
        public MemoryStream m_xpms = null;
        
        public PatDoc()
        {
        }

        /// <summary>
        /// Walks the backslash-separated path and rebuilds the prefix until a component equals
        /// "document" in any case. For example, "C:\pat\DOCUMENT\JPA\0001" gives m_tdir "C:\pat",
        /// m_ks "jpa" and m_ftitle "0001". A "document" component must be followed by another one,
        /// since sa[n+1] is read.
        /// </summary>
        public void SetTDir(PatReki pr, string fname)
        {
            ByteFile bf = new ByteFile();
            string[] sa, sb;
            string stdir;

            FileInfo fi = new FileInfo(fname);
            string smfname = fi.Name;
            sb = smfname.Split('.');
            // Everything before the first dot of the file name, so "0001.a.b" gives "0001".
            m_ftitle = sb[0];
            stdir = fi.DirectoryName + "\\" + sb[0];
            string sttdir = "";
            sa = fname.Split('\\');
            m_ks = "";

            for (int n = 0; n < sa.Length; n++)
            {
                if (sa[n].ToLower() == "document")
                {
                    // Comparing with the stored prefix lets one instance move between files under
                    // the same tree without rereading the gaiji files.
                    if (m_tdir != sttdir)
                    {
                        if (m_pver == 0)
                        {
                            m_gaiji = bf.ReadFile(sttdir + "\\GAIJI\\font.32");
                            m_gindex = bf.ReadFile(sttdir + "\\GAIJI\\GAIINDEX");
                        }
                        m_tdir = sttdir;
                    }
                    m_ks = sa[n + 1].ToLower();
                    if (pr != null)
                    {
                        m_pndocnumber = PatUtil.GetDocumentTitle(pr, m_ks, m_ftitle);
                    }

                    return;
                }
                // The separator is added only between components, so the prefix never starts with
                // a backslash.
                if (sttdir != "")
                {
                    sttdir += "\\";
                }
                sttdir += sa[n];
            }
        }

        /// <summary>
        /// Checks that no length is negative and that the header plus all sections fit in the file.
        /// The long cast keeps the sum from overflowing int. For example, header 12, text 100,
        /// image 0 and position 20 need a file of at least 132 bytes.
        /// </summary>
        private bool SectionsFit(long filelen)
        {
            return m_txtlen >= 0 && m_imglen >= 0 && m_poslen >= 0
                && (long)m_headlen + m_txtlen + m_imglen + m_poslen <= filelen;
        }

        /// <summary>
        /// A doctype of -1 asks for detection, and an empty stype skips the buffering into memory.
        /// </summary>
        public bool Open(PatReki pr, string fname)
        {
            bool bl = Open(pr, fname, -1, "");
            return bl;
        }
        public bool Open(PatReki pr, string fname, string stype)
        {
            bool bl = Open(pr, fname, -1, stype);
            return bl;
        }
        /// <summary>
        /// Returns true only when streams were opened. With .sgm, or when no matching file is
        /// found, no stream is opened and false is returned.
        /// </summary>
        public bool Open(PatReki pr, string fname, int doctype, string stype)
        {
            bool bl = false;

            // .doc is checked first, so it wins over any .txt, .xml or .sgm next to it. An
            // explicit doctype skips detection and relies on the m_pver already stored.
            if (doctype == -1)
            {
                if (System.IO.File.Exists(fname + ".doc") == true)
                {
                    doctype = 1;
                    m_pver = 0;
                }
                else
                {
                    doctype = 0;
                    if (System.IO.File.Exists(fname + ".txt") == true)
                    {
                        m_pver = 0;
                    }
                    else if (System.IO.File.Exists(fname + ".xml") == true)
                    {
                        m_pver = 1;
                    }
                    else if (System.IO.File.Exists(fname + ".sgm") == true)
                    {
                        m_pver = 2;
                    }
                }
            }

            // Runs after detection so that m_pver is already set when SetTDir decides whether to
            // load the gaiji tables.
            SetTDir(pr, fname);
            m_doctype = doctype;
            if (doctype == 0)
            {
                if (m_pver == 0)
                {
                    // The text and position files are required, and opening them throws if they
                    // are missing; the image file is optional.
                    m_txtfs = new FileStream(fname + ".TXT", FileMode.Open, FileAccess.Read);
                    m_txtlen = (int)m_txtfs.Length;

                    if (System.IO.File.Exists(fname + ".IMG") == true)
                    {
                        m_imgfs = new FileStream(fname + ".IMG", FileMode.Open, FileAccess.Read);
                        m_imglen = (int)m_imgfs.Length;
                    }
                    m_posfs = new FileStream(fname + ".POS", FileMode.Open, FileAccess.Read);
                    m_poslen = (int)m_posfs.Length;
                    m_headlen = 0;
                    bl = true;
                }
                else if (m_pver == 1)
                {
                    m_txtfs = new FileStream(fname + ".XML", FileMode.Open, FileAccess.Read);
                    m_txtlen = (int)m_txtfs.Length;

                    if (System.IO.File.Exists(fname + ".TIF") == true)
                    {
                        m_imgfs = new FileStream(fname + ".TIF", FileMode.Open, FileAccess.Read);
                        m_imglen = (int)m_imgfs.Length;
                    }
                    m_posfs = new FileStream(fname + ".POS", FileMode.Open, FileAccess.Read);
                    m_poslen = (int)m_posfs.Length;
                    m_headlen = 0;
                    bl = true;
                }



            }
            else
            {
                // The header holds three integers at byte offsets 0, 4 and 8, read by
                // ByteFunc.SubInt; the text, image and position sections follow in that order.
                m_headlen = 12;
                m_fs = new FileStream(fname + ".DOC", FileMode.Open, FileAccess.Read);
                byte[] bbuf = new byte[12];
                m_fs.Read(bbuf, 0, 12);
                m_txtlen = (int)ByteFunc.SubInt(bbuf, 0);
                m_imglen = (int)ByteFunc.SubInt(bbuf, 4);
                m_poslen = (int)ByteFunc.SubInt(bbuf, 8);
                // The stream is closed before throwing so that a rejected header leaves no open
                // handle.
                if (!SectionsFit(m_fs.Length))
                {
                    m_fs.Close();
                    throw new InvalidDataException("Section lengths in the document header do not match the file size.");
                }
                bl = true;
            }
            // Buffering happens only after a successful open, so the streams it reads from exist.
            if (bl && stype != "")
            {
                GetMemoryStream(stype);
            }

            return bl;
        }

        /// <summary>
        /// Returns the section chosen by type (0 text, 1 image, 2 position) as a MemoryStream. It
        /// returns null when that section is absent, when the header does not fit the file, or for
        /// .xml and .sgm. It also overwrites m_doctype, m_pver and, for .DOC, the length fields,
        /// which Seek and Length rely on.
        /// </summary>
        public MemoryStream OpenMemoryStream(string fname, int type)
        {
            MemoryStream ms = null;
            byte[] bbuf;

            int doctype = -1;

            if (System.IO.File.Exists(fname + ".doc") == true)
            {
                doctype = 1;
                m_pver = 0;
            }
            else
            {
                doctype = 0;
                if (System.IO.File.Exists(fname + ".txt") == true)
                {
                    m_pver = 0;
                }
                else if (System.IO.File.Exists(fname + ".xml") == true)
                {
                    m_pver = 1;
                }
                else if (System.IO.File.Exists(fname + ".sgm") == true)
                {
                    m_pver = 2;
                }
            }

            m_doctype = doctype;
            FileStream fs = null;
            if (doctype == 0)
            {
                if (m_pver == 0)
                {
                    bbuf = null;
                    switch (type)
                    {
                        case 0:
                            fs = new FileStream(fname + ".TXT", FileMode.Open);
                            bbuf = new byte[fs.Length];
                            fs.Read(bbuf, 0, bbuf.Length);
                            fs.Close();
                            break;
                        case 1:
                            // The image file is optional here as in Open; without it the method
                            // returns null.
                            if (System.IO.File.Exists(fname + ".IMG") == true)
                            {
                                fs = new FileStream(fname + ".IMG", FileMode.Open);
                                bbuf = new byte[fs.Length];
                                fs.Read(bbuf, 0, bbuf.Length);
                                fs.Close();
                            }
                            break;
                        case 2:
                            fs = new FileStream(fname + ".POS", FileMode.Open);
                            bbuf = new byte[fs.Length];
                            fs.Read(bbuf, 0, bbuf.Length);
                            fs.Close();
                            break;
                    }
                    if (bbuf != null)
                    {
                        ms = new MemoryStream(bbuf);
                    }
                }
            }
            else if (doctype == 1)
            {
                m_headlen = 12;
                fs = new FileStream(fname + ".DOC", FileMode.Open);
                bbuf = new byte[12];
                fs.Read(bbuf, 0, 12);
                m_txtlen = (int)ByteFunc.SubInt(bbuf, 0);
                m_imglen = (int)ByteFunc.SubInt(bbuf, 4);
                m_poslen = (int)ByteFunc.SubInt(bbuf, 8);
                if (!SectionsFit(fs.Length))
                {
                    fs.Close();
                    return null;
                }
                bbuf = null;
                switch (type)
                {
                    case 0:
                        // Section starts are 12, 12 + text and 12 + text + image. With text 100
                        // and image 50, the position section starts at byte 162.
                        fs.Seek(12, SeekOrigin.Begin);
                        bbuf = new byte[m_txtlen];
                        fs.Read(bbuf, 0, bbuf.Length);
                        break;
                    case 1:
                        // An empty image section gives null rather than an empty stream.
                        if (m_imglen > 0)
                        {
                            fs.Seek(12 + m_txtlen, SeekOrigin.Begin);
                            bbuf = new byte[m_imglen];
                            fs.Read(bbuf, 0, bbuf.Length);
                        }
                        break;
                    case 2:
                        fs.Seek(12 + m_txtlen + m_imglen, SeekOrigin.Begin);
                        bbuf = new byte[m_poslen];
                        fs.Read(bbuf, 0, bbuf.Length);
                        break;
                }
                fs.Close();
                if (bbuf != null)
                {
                    ms = new MemoryStream(bbuf);
                }
            }

            return ms;
        }
        /// <summary>
        /// stype is matched by substring, so "txtpos" loads both text and position. In the combined
        /// format every load moves m_fs, which is left at the end of the last section read; any
        /// later Read continues from there unless Seek is called first.
        /// </summary>
        public void GetMemoryStream(string stype)
        {
            byte[] bbuf = null;

            if (m_doctype == 0)
            {
                if (stype.IndexOf("txt") > -1)
                {
                    bbuf = new byte[m_txtlen];
                    m_txtfs.Seek(0, SeekOrigin.Begin);
                    m_txtfs.Read(bbuf, 0, bbuf.Length);
                    m_tms = new MemoryStream(bbuf);
                }
                if (stype.IndexOf("img") > -1)
                {
                    // When no image file was opened, m_imgfs is null and the length is 0, so this
                    // check skips it.
                    if (m_imglen > 0)
                    {
                        bbuf = new byte[m_imglen];
                        m_imgfs.Seek(0, SeekOrigin.Begin);
                        m_imgfs.Read(bbuf, 0, bbuf.Length);
                        m_ims = new MemoryStream(bbuf);
                    }
                }
                if (stype.IndexOf("pos") > -1)
                {
                    bbuf = new byte[m_poslen];
                    m_posfs.Seek(0, SeekOrigin.Begin);
                    m_posfs.Read(bbuf, 0, bbuf.Length);
                    m_pms = new MemoryStream(bbuf);
                }
            }
            else
            {
                if (stype.IndexOf("txt") > -1)
                {
                    bbuf = new byte[m_txtlen];
                    m_fs.Seek(m_headlen, SeekOrigin.Begin);
                    m_fs.Read(bbuf, 0, bbuf.Length);
                    m_tms = new MemoryStream(bbuf);
                }
                if (stype.IndexOf("img") > -1)
                {
                    bbuf = new byte[m_imglen];
                    m_fs.Seek(m_headlen + m_txtlen, SeekOrigin.Begin);
                    m_fs.Read(bbuf, 0, bbuf.Length);
                    m_ims = new MemoryStream(bbuf);
                }
                if (stype.IndexOf("pos") > -1)
                {
                    bbuf = new byte[m_poslen];
                    m_fs.Seek(m_headlen + m_txtlen + m_imglen, SeekOrigin.Begin);
                    m_fs.Read(bbuf, 0, bbuf.Length);
                    m_pms = new MemoryStream(bbuf);
                }
            }
        }
        /// <summary>
        /// For Begin and Current, the result is the position relative to the start of the chosen
        /// section. For example, header 12, text 100, image 20: type 2 with offset 5 from Begin
        /// seeks to byte 137 and returns 5. With separate files, an unknown type returns -1.
        /// </summary>
        public long Seek(long offset, SeekOrigin origin, int type)
        {
            long ll = -1;

            if (m_doctype == 0)
            {
                switch (type)
                {
                    case 0://テキストファイル
                        ll = m_txtfs.Seek(offset, origin);
                        break;
                    case 1://画像ファイル
                        ll = m_imgfs.Seek(offset, origin);
                        break;
                    case 2://ポジションファイル
                        ll = m_posfs.Seek(offset, origin);
                        break;
                }
            }
            else
            {
                // An unknown type leaves begin at 0, so offsets then address the whole file.
                int begin = 0;
                if (type == 0)
                {
                    begin = m_headlen;
                }
                else if (type == 1)
                {
                    begin = m_headlen + m_txtlen;
                }
                else if (type == 2)
                {
                    begin = m_headlen + m_txtlen + m_imglen;
                }

                if (origin == SeekOrigin.Begin)
                {
                    ll = m_fs.Seek(offset + begin, origin) - begin;
                }
                else if (origin == SeekOrigin.Current)
                {
                    ll = m_fs.Seek(offset, origin) - begin;
                }
                else if (origin == SeekOrigin.End)
                {
                    ll = m_fs.Seek(offset, origin);
                }
            }
            return ll;
        }
        /// <summary>
        /// Returns the bytes read, or -1 for an unknown type with separate files. In the combined
        /// format, type is ignored and reading continues from m_fs's current position, so Seek with
        /// the wanted type comes first. count is not limited to the section's end.
        /// </summary>
        public int Read(byte[] buf, int offset, int count, int type)
        {
            int cnt = -1;

            if (m_doctype == 0)
            {
                switch (type)
                {

                    case 0://テキストファイル
                        cnt = m_txtfs.Read(buf, offset, count);
                        break;
                    case 1://画像ファイル

                        cnt = m_imgfs.Read(buf, offset, count);

                        break;
                    case 2://ポジションファイル

                        cnt = m_posfs.Read(buf, offset, count);
                        break;
                }
            }
            else
            {
                cnt = m_fs.Read(buf, offset, count);
            }

            return cnt;
        }
        /// <summary>
        /// Returns the section size recorded by Open or OpenMemoryStream, or -1 for an unknown
        /// type.
        /// </summary>
        public int Length(int type)
        {
            switch (type)
            {
                case 0:
                    return m_txtlen;
                case 1:
                    return m_imglen;
                case 2:
                    return m_poslen;
            }
            return -1;
        }
        /// <summary>
        /// Closes the memory copies first and then the file streams. With separate files, the text
        /// and position streams are closed without a null check, so Open must have opened them. The
        /// fields keep their references after closing.
        /// </summary>
        public void Close()
        {
            if (m_tms != null)
            {
                m_tms.Close();
            }
            if (m_ims != null)
            {
                m_ims.Close();
            }
            if (m_pms != null)
            {
                m_pms.Close();
            }
            if (m_doctype == 0)
            {
                m_txtfs.Close();
                if (m_imgfs != null)
                {
                    m_imgfs.Close();
                }
                m_posfs.Close();
            }
            else
            {
                m_fs.Close();
            }
        }
        /// <summary>
        /// The choice depends on whether m_fs is set, not on m_doctype. In the combined format,
        /// every type gets the same stream, and the caller positions it with Seek.
        /// </summary>
        public FileStream GetFileStream(int type)
        {
            if (m_fs != null)
            {
                return m_fs;
            }
            else
            {
                if (type == 0)
                {
                    return m_txtfs;
                }
                else if (type == 1)
                {
                    return m_imgfs;
                }
                else if (type == 2)
                {
                    return m_posfs;
                }
                else
                {
                    return null;
                }
            }

        }
    }
}
