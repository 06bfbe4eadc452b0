/*
 * Keeps a growable bit set in a MemoryStream, where position n is bit n%8 of byte n/8, tested and
 * set through the bc mask table (bit 0 is 0x01, bit 7 is 0x80). Set grows the stream on demand,
 * and Or and And combine two instances byte by byte. GetIntBytes, GetIntArray, GetBmRecs and Count
 * read the whole stream and walk each bit in ascending order to list, group or count the set
 * positions. Every method seeks before it reads or writes, so the stream position left by one call
 * does not affect the next.
 */
using System.IO;
using System.Collections;

namespace quaneTro
{
	public class BmFunc
	{
		/// <summary>
		/// ビットマップ情報です
		/// </summary>
		private MemoryStream ms = new MemoryStream();
		/// <summary>
		/// 位置と数値の変換テーブル
		/// </summary>
		public byte[] bc = new byte[8];
		/// <summary>
		/// ビットマップ追加バイト数
		/// </summary>
		public int m_addcount = 1;

		public BmFunc()
		{
			bc[0] = 0x1;bc[1] = 0x2;bc[2] = 0x4;bc[3] = 0x8;
			bc[4] = 0x10;bc[5] = 0x20;bc[6] = 0x40;bc[7] = 0x80;
			ms = new MemoryStream();
		}

		/// <summary>
		/// Copies mbuf in as the initial bits, so byte i of mbuf holds positions 8i to 8i+7.
		/// </summary>
		public BmFunc(byte[] mbuf)
		{
			bc[0] = 0x1;bc[1] = 0x2;bc[2] = 0x4;bc[3] = 0x8;
			bc[4] = 0x10;bc[5] = 0x20;bc[6] = 0x40;bc[7] = 0x80;
			ms = new MemoryStream();
			ms.Write(mbuf,0,mbuf.Length);
		}

		~BmFunc()
		{
			ms.Close();
		}

		#region Set値を設定・取得
		/// <summary>
		/// 対象値のセット
		/// </summary>
		public int Set(int cnt)
		{
			int b_long = cnt / 8;	// 桁数
			int cntr = cnt % 8;		// シフト回数
			// hoj is how many bytes are missing to reach byte b_long, and the stream grows by at
			// least m_addcount bytes. Example: cnt 19 on an empty stream gives b_long 2, cntr 3
			// and hoj 3, so three zero bytes are appended and byte 2 is ORed with 0x08.
			int hoj = b_long - (int)ms.Length + 1;
			if (hoj > 0) {
				int cnq = m_addcount;
				if (hoj > cnq) {
					cnq = hoj;
				}
				byte[] tam = new byte[cnq];
				ms.Seek(0,SeekOrigin.End);
				ms.Write(tam,0,tam.Length);
			}
			byte[] tmc = new byte[1];
			ms.Seek(b_long,SeekOrigin.Begin);
			ms.Read(tmc,0,1);
			tmc[0] |= bc[cntr];
			ms.Seek(b_long,SeekOrigin.Begin);
			ms.Write(tmc,0,1);
			return 0;
		}
		#endregion

		#region OR/AND 論理演算
		/// <summary>
		/// 論理演算OR
		/// </summary>
		public int Or(BmFunc bmf)
		{
			int cn_lng = (int)ms.Length;
			// When the other bitmap is longer, its extra tail is copied first and the loop then
			// ORs only the original overlapping prefix, so the result has the longer of the two
			// lengths.
			if (ms.Length < bmf.ms.Length) {
				byte[] bfr = new byte[bmf.ms.Length - ms.Length];
				bmf.ms.Seek(ms.Length,SeekOrigin.Begin);
				bmf.ms.Read(bfr,0,bfr.Length);
				ms.Seek(0,SeekOrigin.End);
				ms.Write(bfr,0,bfr.Length);
			} else {
				// When this bitmap is as long or longer, only the other's bytes are ORed in and
				// this bitmap's tail stays as it is.
				cn_lng = (int)bmf.ms.Length;
			}

			byte[] aaa = new byte[cn_lng];
			ms.Seek(0,SeekOrigin.Begin);
			ms.Read(aaa,0,cn_lng);
			byte[] bbb = new byte[cn_lng];
			bmf.ms.Seek(0,SeekOrigin.Begin);
			bmf.ms.Read(bbb,0,cn_lng);
			for (int i=0;i<cn_lng;i++) {
				aaa[i] |= bbb[i];
			}
			ms.Seek(0,SeekOrigin.Begin);
			ms.Write(aaa,0,cn_lng);
			return 0;
		}

		/// <summary>
		/// 論理演算AND
		/// </summary>
		public int And(BmFunc bmf)
		{
			int cn_lng = (int)ms.Length;
			// The result is cut to the shorter length: a longer stream is replaced by a new one
			// holding only the ANDed prefix, since its bytes past the other's end could only
			// become zero.
			if (ms.Length > bmf.ms.Length) {
				cn_lng = (int)bmf.ms.Length;
				byte[] aaa = new byte[cn_lng];
				ms.Seek(0,SeekOrigin.Begin);
				ms.Read(aaa,0,cn_lng);
				byte[] bbb = new byte[cn_lng];
				bmf.ms.Seek(0,SeekOrigin.Begin);
				bmf.ms.Read(bbb,0,cn_lng);
				for (int i=0;i<cn_lng;i++) {
					aaa[i] &= bbb[i];
				}
				ms.Close();
				ms = new MemoryStream();
				ms.Write(aaa,0,cn_lng);
			} else {
				byte[] aaa = new byte[cn_lng];
				ms.Seek(0,SeekOrigin.Begin);
				ms.Read(aaa,0,cn_lng);
				byte[] bbb = new byte[cn_lng];
				bmf.ms.Seek(0,SeekOrigin.Begin);
				bmf.ms.Read(bbb,0,cn_lng);
				for (int i=0;i<cn_lng;i++) {
					aaa[i] &= bbb[i];
				}
				ms.Seek(0,SeekOrigin.Begin);
				ms.Write(aaa,0,cn_lng);
			}
			return 0;
		}
		#endregion

		#region int 値の配列を抽出
		/// <summary>
		/// intバイト配列を取得
		/// </summary>
		public byte[] GetIntBytes()
		{
			MemoryStream bos = new MemoryStream();
			byte[] seb = new byte[4];
			byte[] er = new byte[ms.Length];
			ms.Seek(0,SeekOrigin.Begin);
			ms.Read(er,0,(int)ms.Length);
			int lenx = er.Length;
			for (int i=0; i<lenx; i++) {
				for (int j=0; j<8; j++) {
					if ((er[i] & bc[j]) == bc[j]) {
						// Each set position is written as a 4-byte value by ByteFunc.SetInt, so
						// the result holds Count() times 4 bytes in ascending position order.
						ByteFunc.SetInt(i*8 + j,seb,0);
						bos.Write(seb,0,4);
					}
				}
			}
			bos.Flush();
			byte[] rbx = new byte[bos.Length];
			bos.Seek(0,SeekOrigin.Begin);
			bos.Read(rbx,0,(int)bos.Length);
			bos.Close();
			return rbx;
		}
		#endregion

		#region intの配列を抽出
		/// <summary>
		/// intの配列を取得
		/// </summary>
		public ArrayList GetIntArray()
		{
			ArrayList rary = new ArrayList();
			byte[] ers = new byte[1];
			byte[] er = new byte[ms.Length];
			ms.Seek(0,SeekOrigin.Begin);
			ms.Read(er,0,(int)ms.Length);
			int lenx = er.Length;
			for (int i=0; i<lenx; i++) {
				for (int j=0; j<8; j++) {
					if ((er[i] & bc[j]) == bc[j]) {
						rary.Add(i*8 + j);
					}
				}
			}
			return rary;
		}
		#endregion

		#region BmRecの配列を抽出
		/// <summary>
		/// BmRecの配列を取得
		/// </summary>
		public ArrayList GetBmRecs(int mpos)
		{
			ArrayList rary = new ArrayList();
			BmRec br = null;
			byte[] ers = new byte[1];
			byte[] er = new byte[ms.Length];
			ms.Seek(0,SeekOrigin.Begin);
			ms.Read(er,0,(int)ms.Length);
			int lenx = er.Length;
			for (int i=0; i<lenx; i++) {
				for (int j=0; j<8; j++) {
					// Positions are shifted by mpos and grouped into BmRec records: a position
					// equal to the current record's GetNext() extends it through SetTo, and any
					// other position starts a new record.
					if ((er[i] & bc[j]) == bc[j]) {
						if (br == null) {
							br = new BmRec(i*8 + j + mpos);
							rary.Add(br);
						} else {
							if (br.GetNext() == i*8 + j + mpos) {
								br.SetTo(i*8 + j + mpos);
							} else {
								br = new BmRec(i*8 + j + mpos);
								rary.Add(br);
							}
						}
					}
				}
			}
			return rary;
		}
		#endregion

		#region ON数カウンター
		/// <summary>
		/// ON数カウンター
		/// </summary>
		public int Count()
		{
			int cntr = 0;
			byte[] er = new byte[ms.Length];
			ms.Seek(0,SeekOrigin.Begin);
			ms.Read(er,0,(int)ms.Length);
			int lenx = er.Length;
			for (int i=0; i<lenx; i++) {
				for (int j=0; j<8; j++) {
					if ((er[i] & bc[j]) == bc[j]) {
						cntr = cntr + 1;
					}
				}
			}
			return cntr;
		}

		public int Inq(int no)
		{
			byte[] bft = new byte[1];
			int len = (int)no / 8;
			ms.Seek(len,SeekOrigin.Begin);
			ms.Read(bft,0,1);
			// A position past the end reads no byte, leaving bft at zero, so it reports 0 instead
			// of failing.
			if ((bft[0] & bc[(no % 8)]) == bc[(no % 8)]){
				return 1;
			}
			return 0;
		}

		public int GetLength()
		{
			// Capacity in positions, not the number of set bits, and it includes the zero padding
			// that Set appends.
			int a = (int)ms.Length * 8;
			return a;
		}
		
		#endregion

	}
}
