/*
 * Wraps an ArrayList. Besides plain appends, IncAdd keeps string entries in ascending order of
 * their Shift-JIS bytes and skips duplicates, using FindAddBuf to find a match or an insertion
 * point. SetInc must run first, since it is the only place the encoding is set.
 */
using System;
using System.Collections;
using System.Text;
using quaneTro;

namespace valroVex
{
    public class SimpleArray
	{
        private Encoding m_enc;

        public ArrayList m_ar = new ArrayList();

		public SimpleArray()
		{
		}
		public int GetCount()
		{
			return m_ar.Count;
		}
        /// <summary>
        /// The type argument is ignored; every call selects Shift-JIS.
        /// </summary>
        public void SetInc(int type)
        {
            m_enc = Encoding.GetEncoding("SHIFT-JIS");
        }
        public int Add(object obj)
		{
			int ret = m_ar.Add(obj);
			return ret;
		}
		public object Get(int no)
		{
			return ((Object)(m_ar[no]));
		}
        /// <summary>
        /// Assumes the list is already sorted. Returns the index of an equal entry, or -2 with ino
        /// set to the first larger entry, or -1 when the list is empty or every entry is smaller.
        /// </summary>
        public int FindAddBuf(byte[] datdat, ref int ino)
        {
            byte[] data = null;

            if (m_ar.Count == 0)  return -1;


            int left_no = 0;
            int right_no = m_ar.Count - 1;

            int nCount = 0;
            for (; ; nCount++) {
                // The range is halved until fewer than 20 entries remain, then a linear scan
                // covers left_no..right_no inclusive.
                if (right_no - left_no < 20) break;
                int mid_no = left_no + (right_no - left_no) / 2;

                int cresult = 0;
                string cstr = (string)m_ar[mid_no];
                data = m_enc.GetBytes(cstr);
                cresult = ByteFunc.Compare(datdat, data);
                if (cresult == 0)  return mid_no;	// 見つかった
                if (cresult < 0) { // 右側を切る
                    right_no = mid_no;
                } else { // 左側を切る
                    left_no = mid_no;
                }
            }

            for (int nn = left_no; nn < right_no + 1; nn++) {
                int cresult = 0;
                string cstr = (string)m_ar[nn];
                data = m_enc.GetBytes(cstr);
                cresult = ByteFunc.Compare(datdat, data);
                if (cresult < 0) { // これ以前に挿入する
                    ino = nn;
                    return -2;
                }
                if (cresult == 0) return nn;	// 見つかった
            }

            return -1;
        }

        /// <summary>
        /// Example: with ["b","d"], adding "c" finds "d" larger at index 1, inserts there and
        /// returns 1. Adding "b" again returns 0 and changes nothing.
        /// </summary>
        public int IncAdd(object obj)
        {
            // add
            int ret = 0;
            int idx = -1;
            byte[] data = m_enc.GetBytes((string)obj);
            ret = FindAddBuf(data, ref idx);
            if (ret == -1) {
                ret = m_ar.Add(obj);
            } else if (ret == -2) { // insert
                m_ar.Insert(idx, obj);
                ret = idx;
            }

            return ret;
        }
    }
}
