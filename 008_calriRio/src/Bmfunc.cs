/*
 * Keeps a growable bitmap in a MemoryStream, where bit number n sits in byte n/8 under the mask
 * bc[n%8], low bit first. Set grows the stream on demand and ORs one bit in, while Or and And
 * combine two bitmaps byte by byte. The Get methods and Count scan every byte and bit in ascending
 * order. They return the set bit numbers as ints, as 4-byte records, or as runs packed into BmRec
 * ranges, and BmRec formats a run through StringUtil.ToNumString62. The stream lives as long as
 * the object, and the finalizer closes whichever stream is current at that time.
 */
using System.Security;
using Microsoft.Win32;

using System.Collections;
using System.IO;

using Microsoft.VisualBasic;

using quaneTro;

namespace calriRio
{
    /// <summary>
    /// A run of consecutive numbers: m_no is the first number, and m_to is the last one or -1 while
    /// the run holds only m_no.
    /// </summary>
    public class BmRec
    {
        public int m_no = -1;
        public int m_to = -1;
        public BmRec(int no)
        {
            m_no = no;
        }

        /// <summary>
        /// Returns the number that would extend the run. For m_no=5 with m_to=-1 it gives 6, and
        /// after SetTo(7) it gives 8.
        /// </summary>
        public int GetNext()
        {
            if (m_to == -1)
            {
                return m_no + 1;
            }
            else
            {
                return m_to+1;
            }
        }

        public void SetTo(int no)
        {
            m_to = no;
        }

        /// <summary>
        /// A lone number becomes one ToNumString62 value, and a range becomes two such values
        /// joined by "-".
        /// </summary>
        public string GetString(StringUtil su)
        {
            if (m_to == -1)
            {
                return su.ToNumString62(m_no);
            }
            else
            {
                return su.ToNumString62(m_no) + "-" + su.ToNumString62(m_to);
            }
        }
    }

    public class BmFunc
    {
        /// <summary>
        /// Backing bytes of the bitmap. Its Length is the byte count, so capacity in bits is
        /// Length*8.
        /// </summary>
        private MemoryStream ms = new MemoryStream();
        /// <summary>
        /// Single-bit masks indexed by bit position within a byte, filled by both constructors.
        /// Every bit read and write goes through this table.
        /// </summary>
        public byte[] bc = new byte[8];
        /// <summary>
        /// Smallest number of zero bytes Set appends when it has to grow the stream.
        /// </summary>
        public int m_addcount = 1;

        public BmFunc()
        {
            bc[0] = 0x01;
            bc[1] = 0x02;
            bc[2] = 0x04;
            bc[3] = 0x08;
            bc[4] = 0x10;
            bc[5] = 0x20;
            bc[6] = 0x40;
            bc[7] = 0x80;
            ms = new MemoryStream();
        }
        /// <summary>
        /// Seeds the bitmap from existing bytes. Byte i of mbuf holds bits i*8 to i*8+7.
        /// </summary>
        public BmFunc(byte[] mbuf)
        {
            bc[0] = 0x01;
            bc[1] = 0x02;
            bc[2] = 0x04;
            bc[3] = 0x08;
            bc[4] = 0x10;
            bc[5] = 0x20;
            bc[6] = 0x40;
            bc[7] = 0x80;
            ms = new MemoryStream();
            ms.Write(mbuf, 0, mbuf.Length);
            
        }
        ~BmFunc()
        {
            ms.Close();
        }

        #region 指定した番号のbitセット
        /// <summary>
        /// Grows the stream if needed, then does a read-modify-write of one byte; it always returns
        /// 0. With cnt=21: bysz=2 and lsz=5. On an empty stream asz=3, so max(m_addcount,3)=3 zero
        /// bytes are appended. Byte 2 is then read, ORed with 0x20 and written back at offset 2.
        /// </summary>
        public int Set(int cnt)
        {
            // bytesの計算
            int bysz = cnt / 8;

            // 端数の計算
            int lsz = cnt % 8;

            // 不足時を加算する。
            int asz = bysz - (int)ms.Length + 1;

            // 不足時を加算する。
            if (asz > 0)
            {
                // At least m_addcount bytes are appended. A larger m_addcount means fewer growth
                // steps but more trailing zero bytes.
                int asz2 = m_addcount;
                // 利用加算数
                if (asz > asz2)
                {
                    asz2 = asz;
                }
                byte[] ibuf = new byte[asz2];
                ms.Seek(0, SeekOrigin.End);
                ms.Write(ibuf, 0, ibuf.Length);
            }

            // 加算されていないときの追加読み込み
            byte[] rbuf = new byte[1];
            // Seeking to the byte first means Read takes the current value, so bits already set in
            // that byte survive the OR.
            ms.Seek(bysz, SeekOrigin.Begin);
            ms.Read(rbuf, 0, 1);

            // bitを立てる
            rbuf[0] |= bc[lsz];

            // sisyutu
            ms.Seek(bysz, SeekOrigin.Begin);
            // The second seek is needed because Read moved the position one byte past bysz.
            ms.Write(rbuf, 0, 1);

            return 0;
        }
        #endregion

        #region Or byte大小(vbyte)によらず保持するようになりました。小さい方が処理時間は短い
        /// <summary>
        /// The result is as long as the longer input and always returns 0; the position of bmf's
        /// stream is moved. With this at 2 bytes and bmf at 5, bytes 2..4 of bmf are copied onto
        /// the end first, since OR with absent (zero) bytes equals bmf's bytes. Then only bytes
        /// 0..1 are ORed.
        /// </summary>
        public int Or(BmFunc bmf)
        {
            // 倍数を強制
            int cmpsz = (int)ms.Length;
            // 不足時を加算する。
            byte[] ibuf;
            // Only the part of bmf beyond this stream's length is copied. The overlapping part is
            // combined in the loop below.
            if (ms.Length < bmf.ms.Length)
            {
                ibuf = new byte[bmf.ms.Length - ms.Length];
                bmf.ms.Seek(ms.Length, SeekOrigin.Begin);
                bmf.ms.Read(ibuf, 0, ibuf.Length);

                // 加算されていないときの追加読み込み
                ms.Seek(0, SeekOrigin.End);
                ms.Write(ibuf, 0, ibuf.Length);
            }
            else
            {
                // When this stream is at least as long, only bmf's bytes are combined. Bytes past
                // them would be ORed with zero and so stay as they are.
                cmpsz = (int)bmf.ms.Length;
            }
            byte[] rbuf = new byte[cmpsz];
            ms.Seek(0, SeekOrigin.Begin);
            ms.Read(rbuf, 0, cmpsz);

            byte[] ibuf2 = new byte[cmpsz];
            bmf.ms.Seek(0, SeekOrigin.Begin);
            bmf.ms.Read(ibuf2, 0, cmpsz);

            // bitをあわせる
            for (int i = 0; i < cmpsz; i++)
            {
                //bitの計算
                rbuf[i] |= ibuf2[i];
            }

            // sisyutu
            ms.Seek(0, SeekOrigin.Begin);
            ms.Write(rbuf, 0, cmpsz);

            return 0;
        }
        #endregion

        #region And byte大小によらず保持するようになりました。小さい方へ切りそろえます
        /// <summary>
        /// The result is trimmed to the shorter input, because AND with absent (zero) bytes would
        /// clear them anyway; the method always returns 0. With this at 6 bytes and bmf at 4, the
        /// result holds 4 bytes. With this at 4 and bmf at 6, the length stays 4 and the stream is
        /// rewritten in place.
        /// </summary>
        public int And(BmFunc bmf)
        {
            // 倍数を強制
            int cmpsz = (int)ms.Length;
            if (ms.Length > bmf.ms.Length)
            {
                cmpsz = (int)bmf.ms.Length;

                byte[] rbuf = new byte[cmpsz];
                ms.Seek(0, SeekOrigin.Begin);
                ms.Read(rbuf, 0, cmpsz);

                byte[] ibuf2 = new byte[cmpsz];
                bmf.ms.Seek(0, SeekOrigin.Begin);
                bmf.ms.Read(ibuf2, 0, cmpsz);

                // bitをあわせる
                for (int i = 0; i < cmpsz; i++)
                {
                    //bitの計算
                    rbuf[i] &= ibuf2[i];
                }

                // Replacing the stream is what shortens it. Writing into the old stream would
                // leave its tail bytes and keep the old length.
                ms.Close();
                ms = new MemoryStream();

                // sisyutu
                ms.Write(rbuf, 0, cmpsz);
            }
            else
            {
                byte[] rbuf = new byte[cmpsz];
                ms.Seek(0, SeekOrigin.Begin);
                ms.Read(rbuf, 0, cmpsz);

                byte[] ibuf2 = new byte[cmpsz];
                bmf.ms.Seek(0, SeekOrigin.Begin);
                bmf.ms.Read(ibuf2, 0, cmpsz);

                // bitをあわせる
                for (int i = 0; i < cmpsz; i++)
                {
                    //bitの計算
                    rbuf[i] &= ibuf2[i];
                }

                // sisyutu
                ms.Seek(0, SeekOrigin.Begin);
                ms.Write(rbuf, 0, cmpsz);
            }

            return 0;
        }
        #endregion

        #region BmFuncの数データに変換する

        /// <summary>
        /// Emits each set bit number as a 4-byte value from ByteFunc.SetInt, in ascending order. A
        /// first byte of 0x05 yields 0 and 2, and an empty bitmap yields an empty array.
        /// </summary>
        public byte[] GetIntBytes()
        {
            MemoryStream ms2 = new MemoryStream();

            byte[] ibuf = new byte[4];
            int i, j;

            byte[] rbuf = new byte[ms.Length];
            ms.Seek(0, SeekOrigin.Begin);
            ms.Read(rbuf, 0, (int)ms.Length);

            for (int i2 = rbuf.Length, i0 = 0; i0 < i2; i0++)
            {
                for (j = 0; j < 8; j++)
                {
                    if ((rbuf[i0] & bc[j]) == bc[j])
                    {
                        ByteFunc.SetInt(i0 * 8 + j, ibuf, 0);
                        ms2.Write(ibuf, 0, 4);
                    }
                }
            }

            ms2.Flush();
            byte[] rbuf2 = new byte[ms2.Length];
            ms2.Seek(0, SeekOrigin.Begin);
            ms2.Read(rbuf2, 0, (int)ms2.Length);
            ms2.Close();

            return rbuf2;
        }


        /// <summary>
        /// Same scan as GetIntBytes, but returns the set bit numbers as boxed ints in ascending
        /// order.
        /// </summary>
        public ArrayList GetIntArray()
        {
            ArrayList rs = new ArrayList();

            int i, j;

            byte[] rbuf = new byte[ms.Length];
            ms.Seek(0, SeekOrigin.Begin);
            ms.Read(rbuf, 0, (int)ms.Length);

            for (int i2 = rbuf.Length, i0 = 0; i0 < i2 ; i0++)
            {
                for (j = 0; j < 8 ; j++)
                {
                    if ((rbuf[i0] & bc[j]) == bc[j])
                    {
                        rs.Add(i0*8+j);
                    }
                }
            }
            return rs;
        }

        /// <summary>
        /// Groups the set bits, each shifted by mpos, into BmRec runs. Bits 3, 4, 5 and 9 with
        /// mpos=100 give 103-105 and 109. Because bits come in ascending order, a new record starts
        /// whenever a bit isn't the current record's GetNext.
        /// </summary>
        public ArrayList GetBmRecs(int mpos)
        {
            ArrayList rs = new ArrayList();

            int i, j;

            BmRec rec = null;
            byte[] rbuf = new byte[ms.Length];
            ms.Seek(0, SeekOrigin.Begin);
            ms.Read(rbuf, 0, (int)ms.Length);

            for (int i2 = rbuf.Length, i0 = 0; i0 < i2; i0++)
            {
                for (j = 0; j < 8; j++)
                {
                    if ((rbuf[i0] & bc[j]) == bc[j])
                    {
                        // はじめの文字
                        if (rec == null)
                        {
                            rec = new BmRec(i0 * 8 + j + mpos);
                            rs.Add(rec);
                        }
                        else if (rec.GetNext() == i0 * 8 + j + mpos)
                        {
                            rec.SetTo(i0 * 8 + j + mpos);
                        }
                        else
                        {
                            rec = new BmRec(i0 * 8 + j + mpos);
                            rs.Add(rec);
                        }
                    }
                }
            }
            return rs;
        }

        #endregion

        #region 設定してあるビット数を知る
        /// <summary>
        /// Counts the set bits by testing each mask in turn. This differs from GetLength, which
        /// reports capacity.
        /// </summary>
        public int Count()
        {
            int i, j;
            int ret = 0;

            byte[] rbuf = new byte[ms.Length];
            ms.Seek(0, SeekOrigin.Begin);
            ms.Read(rbuf, 0, (int)ms.Length);

            for (int i2 = rbuf.Length, i0 = 0; i0 < i2 ; i0++)
            {
                for (j = 0; j < 8 ; j++)
                {
                    if ((rbuf[i0] & bc[j]) == bc[j])
                    {
                        ret++;
                    }
                }
            }
            return ret;
        }
        #endregion

        #region 指定した番号のbit取得
        /// <summary>
        /// Returns 1 if bit no is set and 0 otherwise. A number past the end of the stream reads no
        /// byte, so rbuf stays zero and the result is 0.
        /// </summary>
        public int Inq(int no)
        {
            byte[] rbuf = new byte[1];

            // bytesの計算
            int bysz = no / 8;

            ms.Seek(bysz, SeekOrigin.Begin);
            ms.Read(rbuf, 0, 1);

            // bitを立てる
            if ((rbuf[0] & bc[no % 8]) == bc[no % 8])
            {
                return 1;
            }
            return 0;
        }
        #endregion

        #region stream の長さ
        /// <summary>
        /// Capacity in bits, including unset and padding bits. For a 3-byte stream it gives 24.
        /// </summary>
        public int GetLength()
        {
            int maxbit = (int)ms.Length * 8;
            return maxbit;
        }
        #endregion

    }

    // 計算対象の配列
    public class BbFunc
    {
        public byte[] ms;


        public BbFunc()
        {
        }
    }
}
