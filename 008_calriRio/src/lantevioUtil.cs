/*
 * Keeps a per-name XML settings profile in the current directory and stores values under
 * /top/Profile/section/param. It loads the profile at construction and writes it back with
 * SaveProfile, using a named mutex to coordinate with other processes using the same file. Write
 * calls change only the in-memory document until SaveProfile runs. On top of this it saves and
 * restores window bounds, list view column widths and splitter positions as comma-separated
 * strings. It can also encrypt strings and whole XML documents with Rijndael, using a key and IV
 * derived from a password and a salt string.
 */
using System;
using System.Windows.Forms;

using System.Xml;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Security.Cryptography;
using System.Text;

namespace calriRio
{
    public class lantevioUtil
    {
        /// <summary>
        /// Full path of the profile file; the same string, with backslashes replaced, also names
        /// the mutex.
        /// </summary>
        public string m_fname = "";
        public XmlDocument m_doc;
        /// <summary>
        /// Named mutex shared by every process that opens the same profile path; held only while
        /// loading and saving.
        /// </summary>
        public Mutex mu;
        /// <summary>
        /// The /top/Windows node of WindowInfo.xml, or null when that file is absent; OpenWindowRec
        /// reads per-form titles and box flags from it.
        /// </summary>
        public XmlNode m_pNode;

        public lantevioUtil(string name)
        {
            ProfileFunc(Directory.GetCurrentDirectory(), name);
        }

        /// <summary>
        /// Produces padding bytes in the range 0..254, because Next(255) excludes 255;
        /// LoadSecDocument skips them by position and never reads them.
        /// </summary>
        public byte[] GetRandamData(int len)
        {
            byte[] data = new byte[len];
            int ii;
            Random rnd = new Random(DateTime.Now.Millisecond);
            for (ii = 0; ii < len; ii++)
            {
                data[ii] = (byte)rnd.Next(255);
            }
            return data;
        }

        /// <summary>
        /// File layout is 31 random bytes, then the ciphertext, then 17 random bytes. Any exception
        /// returns false.
        /// </summary>
        public bool SaveSecDocument(string fname, XmlDocument doc, string passwd , string ss)
        {
            bool ret = false;
            try
            {
                byte[] dat = EncryptString(doc.OuterXml, passwd, ss);
                byte[] dat1 = GetRandamData(31);
                byte[] dat2 = GetRandamData(17);
                // FileMode.Create truncates an existing file.
                FileStream fs = new FileStream(fname, FileMode.Create, FileAccess.ReadWrite);
                fs.Write(dat1, 0, dat1.Length);
                fs.Write(dat, 0, dat.Length);
                fs.Write(dat2, 0, dat2.Length);
                fs.Close();
                ret = true;
            }
            catch { }
            return ret;
        }

        /// <summary>
        /// Returns null with errcode -1 on a cryptographic failure, such as a padding error from a
        /// wrong password or salt. Any other failure, including I/O and XML parse errors, gives
        /// errcode -2.
        /// </summary>
        public XmlDocument LoadSecDocument(string fname, string passwd, string ss, ref int errcode)
        {
            errcode = 0;
            try
            {
                FileStream fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
                // Strips the fixed 31+17 padding: a 100-byte file yields 52 ciphertext bytes read
                // from offset 31. A file under 48 bytes gives a negative length, which throws and
                // returns -2.
                byte[] dat = new byte[fs.Length - (31 + 17)];
                fs.Seek(31, SeekOrigin.Begin);
                fs.Read(dat, 0, dat.Length);
                fs.Close();
                string rtext = DecryptString(dat, passwd, ss);
                XmlDocument rdoc = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched during parsing.
                rdoc.XmlResolver = null;
                rdoc.LoadXml(rtext);
                return rdoc;
            }
            catch (CryptographicException)
            {
                errcode = -1;
            }
            catch
            {
                errcode = -2;
            }
            return null;
        }

        /// <summary>
        /// Rfc2898DeriveBytes implements PBKDF2. The key is drawn first and the IV next from the
        /// same stream, so swapping these calls, or changing the salt or iteration count, makes
        /// existing ciphertext undecryptable. With the RijndaelManaged defaults of a 256-bit key
        /// and 128-bit block, this gives a 32-byte key and a 16-byte IV.
        /// </summary>
        private void GenerateKeyFromPassword(string password, int keySize,
            out byte[] key, int blockSize, out byte[] iv, string ss)
        {
            byte[] salt = System.Text.Encoding.UTF8.GetBytes(ss);
            Rfc2898DeriveBytes deriveBytes =
                new Rfc2898DeriveBytes(password, salt);
            deriveBytes.IterationCount = 1000;
            key = deriveBytes.GetBytes(keySize / 8);
            iv = deriveBytes.GetBytes(blockSize / 8);
        }

        private byte[] EncryptString(string sourceString, string password, string ss)
        {
            RijndaelManaged rijndael = new RijndaelManaged();
            byte[] key;
            byte[] iv;
            GenerateKeyFromPassword(
                password, rijndael.KeySize, out key, rijndael.BlockSize, out iv, ss);
            rijndael.Key = key;
            rijndael.IV = iv;

            // The default CBC mode with PKCS7 padding rounds the output up to the next multiple of
            // 16 bytes. For example, 20 UTF-8 bytes become 32, and 32 bytes become 48.
            byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(sourceString);
            ICryptoTransform encryptor = rijndael.CreateEncryptor();
            byte[] encBytes = encryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
            encryptor.Dispose();
            return encBytes;
        }

        /// <summary>
        /// Mirrors EncryptString with the same key derivation; a wrong password or salt usually
        /// surfaces as a CryptographicException from TransformFinalBlock.
        /// </summary>
        public string DecryptString(byte[] strBytes, string password, string ss)
        {
            RijndaelManaged rijndael = new RijndaelManaged();
            //recreate the key material
            byte[] key;
            byte[] iv;
            GenerateKeyFromPassword(
                password, rijndael.KeySize, out key, rijndael.BlockSize, out iv, ss);
            rijndael.Key = key;
            rijndael.IV = iv;
            ICryptoTransform decryptor = rijndael.CreateDecryptor();
            byte[] decBytes = decryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
            decryptor.Dispose();
            return System.Text.Encoding.UTF8.GetString(decBytes);
        }

        /// <summary>
        /// Returns Base64 text so ciphertext can be stored as an element value. Empty input maps to
        /// empty output with no encryption, and DecryptPasswd maps empty back to empty.
        /// </summary>
        public string EncryptPasswd(string sourceString, string password, string ss)
        {
            string outp = "";
            if (sourceString != "")
            {
                byte[] dat = EncryptString(sourceString, password, ss);
                outp = Convert.ToBase64String(dat);
            }
            return outp;
        }

        public string DecryptPasswd(string strString, string password, string ss)
        {
            string outp = "";
            if (strString != "")
            {
                // Invalid Base64 throws FormatException, which this method does not catch.
                byte[] dec = Convert.FromBase64String(strString);
                outp = DecryptString(dec, password, ss);
            }
            return outp;
        }

        /// <summary>
        /// Builds the path dn\name.xml, then loads it, or creates and saves an empty skeleton if it
        /// does not exist. Loading and creation happen under the cross-process mutex.
        /// </summary>
        public void ProfileFunc(string dn, string name)
        {
            m_fname = dn + "\\" + name + ".xml";
            // A backslash in a mutex name is read as a namespace prefix, so path separators are
            // replaced with hyphens.
            mu = new Mutex(false, m_fname.Replace("\\", "-"));
            mu.WaitOne();
            try
            {
                if (File.Exists(m_fname) == false)
                {
                    m_doc = new XmlDocument();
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
                // On a load or save failure only the in-memory document is reset to the skeleton;
                // the file on disk is left unchanged until SaveProfile overwrites it.
                m_doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Profile></Profile></top>");
            }
            mu.ReleaseMutex();

            // WindowInfo.xml is read without the mutex, and a load exception here propagates out
            // of the constructor.
            string wdoc = dn + "\\WindowInfo.xml";
            if (File.Exists(wdoc) == true)
            {
                XmlDocument wd = new XmlDocument();
                wd.XmlResolver = null;
                wd.Load(wdoc);
                m_pNode = wd.SelectSingleNode("/top/Windows");
            }
        }

        /// <summary>
        /// sec and param are inserted as XPath steps, so they must be valid element names. The
        /// default is returned when either element is missing.
        /// </summary>
        public string GetProfileString(string sec, string param, string def)
        {
            string outp = def;
            XmlNode snode = m_doc.SelectSingleNode("/top/Profile/" + sec);
            if (snode != null)
            {
                XmlNode npar = snode.SelectSingleNode(param);
                if (npar != null)
                {
                    outp = npar.InnerText;
                }
            }
            return outp;
        }

        public void WriteProfileString(string sec, string param, string dat)
        {
            // Locking m_doc serializes in-process writers with SaveProfile, which takes the same
            // lock.
            lock (m_doc)
            {
                XmlNode pnode = m_doc.SelectSingleNode("/top/Profile");
                XmlNode snode = pnode.SelectSingleNode(sec);
                if (snode == null)
                {
                    snode = m_doc.CreateNode(XmlNodeType.Element, sec, "");
                    pnode.AppendChild(snode);
                }
                // A null value removes the parameter element, but the section element is still
                // created if it was missing.
                if (dat != null)
                {
                    XmlNode npar = snode.SelectSingleNode(param);
                    if (npar == null)
                    {
                        npar = m_doc.CreateNode(XmlNodeType.Element, param, "");
                        snode.AppendChild(npar);
                    }
                    npar.InnerText = dat;
                }
                else
                {
                    XmlNode npar = snode.SelectSingleNode(param);
                    if (npar != null)
                    {
                        snode.RemoveChild(npar);
                    }
                }
            }
        }

        /// <summary>
        /// The default goes through ToString, so a missing value returns def. A stored value that
        /// is not "True" or "False" (case-insensitive) makes Convert.ToBoolean throw
        /// FormatException.
        /// </summary>
        public bool GetProfileBool(string sec, string param, bool def)
        {
            bool outp = def;
            string outs = GetProfileString(sec, param, def.ToString());
            outp = Convert.ToBoolean(outs);
            return outp;
        }

        public void WriteProfileBool(string sec, string param, bool dat)
        {
            WriteProfileString(sec, param, dat.ToString());
        }

        /// <summary>
        /// A stored value that is not a valid Int32 makes Convert.ToInt32 throw.
        /// </summary>
        public int GetProfileInt(string sec, string param, int def)
        {
            int outp = def;
            string outs = GetProfileString(sec, param, def.ToString());
            outp = Convert.ToInt32(outs);
            return outp;
        }

        public void WriteProfileInt(string sec, string param, int dat)
        {
            WriteProfileString(sec, param, dat.ToString());
        }

        /// <summary>
        /// Expects "X,Y,Width,Height,State", with state 0 for normal, 1 for maximized and 2 for
        /// minimized; for example "100,50,800,600,1" places the form and then maximizes it.
        /// </summary>
        public void OpenWindowRec(Form form, string wname)
        {
            string outs = GetProfileString("WindowRec", wname, "");
            if (outs != "")
            {
                string[] rect = outs.Split(new char[] { ',' });
                // The first field is empty when SaveWindowRec stored a maximized or minimized
                // state with no earlier normal bounds, giving ",,,,1". In that case bounds are
                // skipped and only the state is applied.
                if (rect[0] != "")
                {
                    Rectangle sz = new Rectangle();
                    sz.X = Convert.ToInt32(rect[0]);
                    sz.Y = Convert.ToInt32(rect[1]);
                    sz.Width = Convert.ToInt32(rect[2]);
                    sz.Height = Convert.ToInt32(rect[3]);

                    Rectangle r = Screen.PrimaryScreen.Bounds;
                    // Pulls back windows that would open off screen. On a 1920-wide screen a saved
                    // X of 1900 exceeds 1870, so X becomes 1920 - 800 = 1120 for an 800-wide form.
                    // Negative results are then clamped to 0.
                    if (sz.X > r.Width - 50)
                    {
                        sz.X = r.Width - sz.Width;
                    }
                    if (sz.Y > r.Height - 50)
                    {
                        sz.Y = r.Height - sz.Height;
                    }
                    if (sz.X < 0)
                    {
                        sz.X = 0;
                    }
                    if (sz.Y < 0)
                    {
                        sz.Y = 0;
                    }
                    form.SetBounds(sz.X, sz.Y, sz.Width, sz.Height);
                }
                if (rect[4] == "1")
                {
                    form.WindowState = FormWindowState.Maximized;
                }
                else if (rect[4] == "2")
                {
                    form.WindowState = FormWindowState.Minimized;
                }
            }
            if (m_pNode != null)
            {
                // Looks up the entry by form.Name, passing false as the default for both box
                // flags.
                XmlNode win = m_pNode.SelectSingleNode("Window[Name='" + form.Name + "']");
                if (win != null)
                {
                    form.Text = XmlUtil.GetInnerText(win, "Title", form.Text);
                    form.MaximizeBox = XmlUtil.GetInnerBool(win, "MaximizeBox", false);
                    form.MinimizeBox = XmlUtil.GetInnerBool(win, "MinimizeBox", false);
                }
            }
        }


        /// <summary>
        /// While maximized or minimized, the previously stored normal bounds are kept and only the
        /// state digit changes. Restoring therefore returns the form to its size from before it was
        /// maximized.
        /// </summary>
        public void SaveWindowRec(Form form, string wname)
        {
            Rectangle sz = form.Bounds;
            string xp = "", yp = "";
            string wp = "", hp = "";

            string outs = GetProfileString("WindowRec", wname, "");
            if (outs != "")
            {
                string[] rect = outs.Split(new char[] { ',' });
                xp = rect[0];
                yp = rect[1];
                wp = rect[2];
                hp = rect[3];
            }

            string wr = "";
            if (form.WindowState == FormWindowState.Maximized)
            {
                wr = xp + "," + yp + "," + wp + "," + hp + ",1";
            }
            else if (form.WindowState == FormWindowState.Minimized)
            {
                wr = xp + "," + yp + "," + wp + "," + hp + ",2";
            }
            else
            {
                wr = sz.X.ToString() + "," + sz.Y.ToString() + "," + sz.Width.ToString() + "," + sz.Height.ToString() + ",0";
            }
            WriteProfileString("WindowRec", wname, wr);
        }

        /// <summary>
        /// Expects "Header/Width" pairs separated by commas. Columns are matched by header text
        /// with '/' and ',' removed. Headers with no stored width keep their current width, and for
        /// duplicate header texts the last pair wins.
        /// </summary>
        public void OpenListViewColumn(ListView lv, string lname)
        {
            string outs = GetProfileString("ListViewRec", lname, "");
            if (outs != "")
            {
                Hashtable tb = new Hashtable();
                string[] cl = outs.Split(new char[] { ',' });
                foreach (string e in cl)
                {
                    string[] pr = e.Split(new char[] { '/' });
                    tb[pr[0]] = pr[1];
                }

                for (int ii = 0; ii < lv.Columns.Count; ii++)
                {
                    ColumnHeader ch = lv.Columns[ii];
                    string outs2 = (string)tb[ch.Text.Replace("/", "").Replace(",", "")];
                    if (outs2 != null)
                    {
                        ch.Width = Convert.ToInt32(outs2);
                    }
                }
            }
        }

        public void SaveListViewColumn(ListView lv, string lname)
        {
            string outs = "";
            for (int ii = 0; ii < lv.Columns.Count; ii++)
            {
                ColumnHeader ch = lv.Columns[ii];
                if (outs != "")
                {
                    outs += ",";
                }
                // '/' and ',' are removed from header text because they are the field separators
                // in this format.
                outs += ch.Text.Replace("/", "").Replace(",", "") + "/" + ch.Width.ToString();
            }
            WriteProfileString("ListViewRec", lname, outs);
        }

        /// <summary>
        /// The stored string has five fields; only the fifth, the splitter distance, is applied on
        /// restore.
        /// </summary>
        public void OpenSplitContainer(SplitContainer spc, string lname)
        {
            string outs = GetProfileString("SplitContainerRect", lname, "");
            if (outs != "")
            {
                string[] sms = outs.Split(new char[] { ',' });
                spc.SplitterDistance = Convert.ToInt32(sms[4]);
            }
        }

        public void SaveSplitContainer(SplitContainer spc, string lname)
        {
            string outs;
            outs = spc.Location.X.ToString() + "," + spc.Location.Y.ToString() + "," + spc.Size.Width.ToString() + "," + spc.Size.Height.ToString() + "," + spc.SplitterDistance.ToString();
            WriteProfileString("SplitContainerRect", lname, outs);
        }

        /// <summary>
        /// Takes the cross-process mutex and then the in-process lock before writing. Write
        /// failures are swallowed, so a failed save is silent.
        /// </summary>
        public void SaveProfile()
        {
            mu.WaitOne();
            try
            {
                lock (m_doc)
                {
                    m_doc.Save(m_fname);
                }
            }
            catch { }
            mu.ReleaseMutex();
        }
    }
}
