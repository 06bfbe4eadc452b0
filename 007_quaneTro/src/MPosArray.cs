/*
 * Maintains a list of position ranges as int[2] pairs {begin, end}, where end -1 marks a single
 * position. The add and delete methods expect the ranges in ascending order and keep them that
 * way. AddMPosArray and DeleteMPosArray insert or remove one position by classifying it against a
 * range (AddTail, HitRangePos) and then joining or splitting neighbours (MargePos, AddHead).
 * SetMPosArray and GetMPosArrayString convert between the list and comma-separated text, and
 * SetMapByMPos expands the ranges into bits of a map.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;

namespace quaneTro
{
	public class MPosArray
	{
		public StringUtil m_su = new StringUtil();

		#region class MPosArrayRec
		/// <summary>
		/// One {begin, end} range as an object, with end -1 for a single position; Clone copies
		/// both bounds.
		/// </summary>
		public class MPosArrayRec
		{
			public int m_bpos = -1;
			public int m_epos = -1;

			public MPosArrayRec(int bpos)
			{
				m_bpos = bpos;
				m_epos = -1;
			}

			public MPosArrayRec(int bpos,int epos)
			{
				m_bpos = bpos;
				m_epos = epos;
			}

			public MPosArrayRec Clone() {
				MPosArrayRec toru = new MPosArrayRec(m_bpos,m_epos);
				return toru;
			}
		}
		#endregion

		#region コンストラクタ
		public MPosArray()
		{
		}
		#endregion

		#region 位置情報を追加
		/// <summary>
		/// 位置情報を追加
		/// </summary>
		public int AddTail(int[] kip,int pos)
		{
			// Return codes: 0 means pos was appended at the end or is already covered, 2 means it
			// was prepended at the front, 1 means it lies past end+1 and belongs after this range,
			// and -1 means it lies before the front so earlier ranges must be tried. Example:
			// {6,-1} with pos 5 becomes {5,6} and returns 2.
			if (kip[1] == -1) {
				if (kip[0] + 1 == pos) {
					kip[1] = pos;
					return 0;
				} else if (kip[0] - 1 == pos) {
					kip[1] = kip[0];
					kip[0] = pos;
					return 2;
				} else if (kip[0] + 1 < pos) {
					return 1;
				} else if (kip[0] == pos) {
					return 0;
				}
			} else {
				if (kip[1] + 1 == pos) {
					kip[1] = pos;
					return 0;
				} else if (kip[0] - 1 == pos) {
					kip[0] = pos;
					return 2;
				} else if (kip[1] + 1 < pos) {
					return 1;
				}
				if (kip[0] <= pos && pos <= kip[1]) {
					return 0;
				}
			}
			return -1;
		}

		/// <summary>
		/// 連接情報なら一つにマージする
		/// </summary>
		/// <param name="kip">対象連接位置</param>
		/// <param name="mkip">ひとつ前につなげる位置</param>
		public bool MargePos(int[] kip,int[] mkip)
		{
			// Joins mkip onto kip when mkip starts right after kip's last position, setting kip's
			// end to mkip's end; the caller must remove mkip from the list.
			if (mkip == null) {
				return false;
			}
			if (kip[1] == -1) {
				if (kip[0] + 1 == mkip[0]) {
					if (mkip[1] == -1) {
						kip[1] = mkip[0];
					} else {
						kip[1] = mkip[1];
					}
					return true;
				}
			} else {
				if (kip[1] + 1 == mkip[0]) {
					if (mkip[1] == -1) {
						kip[1] = mkip[0];
					} else {
						kip[1] = mkip[1];
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 連接情報なら前のデータにくっつける
		/// </summary>
		/// <param name="pos">対象連接位置</param>
		/// <param name="mkip">ひとつ後につなげる位置</param>
		public bool AddHead(int pos,int[] mkip)
		{
			// Extends mkip one step down when it starts at pos+1, turning a single into a
			// two-position range.
			if (mkip == null) {
				return false;
			}
			if (mkip[1] == -1) {
				if (mkip[0] == pos + 1) {
					mkip[1] = mkip[0];
					mkip[0] = pos;
					return true;
				}
			} else {
				if (mkip[0] == pos + 1) {
					mkip[0] = pos;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// ひとつの数値を追加する
		/// </summary>
		public void AddMPosArray(ArrayList poss,int mpos)
		{
			int n,rtn;
			int[] mkip = null;
			int[] idb = null;
			// Scans from the last range backward, and mkip holds the range just after idb from the
			// previous step, so each join only has to look at one neighbour. Example: with
			// {1,3},{5,6}, adding 4 turns {5,6} into {4,6} (code 2), which MargePos then joins
			// onto {1,3}, leaving {1,6}.
			n = poss.Count - 1;
			while (n > -1) {
				idb = (int[])poss[n];
				rtn = AddTail(idb , mpos);
				if (rtn == 0) {
					if (MargePos(idb,mkip)){
						poss.Remove(mkip);
					}
					return;
				} else if (rtn == 1) {
					if (!AddHead(mpos,mkip)) {
						// If pos cannot be prepended to the following range, it goes in as a new
						// single right after idb.
						poss.Insert(n + 1,StringUtil.MakeBEPos(mpos));
					}
					return;
				} else if (rtn == 2) {
					if (n > 0) {
						int[] mks = (int[])poss[n - 1];
						if (MargePos(mks,idb)){
							poss.Remove(idb);
						}
					}
					return;
				}
				mkip = idb;
				n--;
			}
			// Reached only when pos lies before every range or the list is empty.
			poss.Insert(0,StringUtil.MakeBEPos(mpos));
		}

		/// <summary>
		/// 配列を追加する
		/// </summary>
		public void AddMPosArray(ArrayList poss,ArrayList aposs)
		{
			// Each range is expanded and added one position at a time.
			for (int i=0;i<aposs.Count;i++) {
				int n;
				int[] dp = (int[])aposs[i];
				if (dp[1] == -1) {
					AddMPosArray(poss,dp[0]);
				} else {
					n = dp[0];
					while (n <= dp[1]) {
						AddMPosArray(poss,n);
						n++;
					}
				}
			}
		}

		/// <summary>
		/// 連接位置が該当するか有無調査
		/// </summary>
		public int HitRangePos(int[] kip,int mpos)
		{
			// Codes: 0 matches a single, 1 the begin, 2 the end, 3 strictly inside, 9 means mpos
			// lies before the range and -1 after it.
			if (kip[1] == -1) {
				if (kip[0] == mpos) {
					return 0;
				}
				if (mpos < kip[0]) {//末端を過ぎたら
					return 9;
				}
				return -1;
			} else {
				if (mpos == kip[0]) {
					return 1;
				} else if (mpos == kip[1]) {
					return 2;
				} else if (mpos > kip[0] && mpos < kip[1]) {
					return 3;
				} else if (mpos < kip[0]) {//末端を過ぎたら
					return 9;
				}
				return -1;
			}
		}

		/// <summary>
		/// ひとつの数値を削除する
		/// </summary>
		public void DeleteMPosArray(ArrayList poss,int mpos)
		{
			int rtn;
			for (int n=0;n<poss.Count;n++) {
				int[] idb = (int[])poss[n];
				rtn = HitRangePos(idb,mpos);
				// Code 9 stops the forward scan, because with ascending ranges no later one can
				// contain mpos; a position not in the list leaves it unchanged.
				if (rtn < 9) {
					if (rtn == 0) {
						poss.Remove(idb);
						return;
					} else if (rtn == 1) {
						idb[0]++;
						// A two-position range shrunk to one position is stored back as a single
						// with end -1.
						if (idb[0] == idb[1]) {
							idb[1] = -1;
						}
						return;
					} else if (rtn == 2) {
						idb[1]--;
						if (idb[0] == idb[1]) {
							idb[1] = -1;
						}
						return;
					} else if (rtn == 3) {
						// Deleting inside a range splits it. Example: {2,7} minus 4 leaves {2,3}
						// and inserts {5,7} right after it.
						int bkb = idb[1];
						idb[1] = mpos -1;
						if (idb[0] == idb[1]) {
							idb[1] = -1;
						}
						int[] ipp = null;
						if (mpos + 1 == bkb) {
							ipp = StringUtil.MakeBEPos(mpos + 1);
						} else {
							ipp = StringUtil.MakeBEPos(mpos + 1,bkb);
						}
						poss.Insert(n + 1,ipp);
						return;
					}
				} else {
					return;
				}
			}
		}

		/// <summary>
		/// マップ位置文字列からセットアップする
		/// </summary>
		public void SetMPosArray(ArrayList poss,String mps)
		{
			// An empty string leaves poss unchanged. Otherwise each comma token is appended in
			// text order without sorting or merging, a plain number as a single and "a-b" as a
			// range, each converted by ToNumInteger62.
			if (mps != "") {
				string[] posn = mps.Split(new char[]{','});
				for (int i=0;i<posn.Length;i++) {
					string rst = posn[i];
					string[] rsn = rst.Split(new char[]{'-'});
					if (rsn.Length == 1) {
						poss.Add(StringUtil.MakeBEPos(m_su.ToNumInteger62(rsn[0])));
					} else {
						poss.Add(StringUtil.MakeBEPos(m_su.ToNumInteger62(rsn[0]),m_su.ToNumInteger62(rsn[1])));
					}
				}
			}
		}

		/// <summary>
		/// マップ位置文字列を取得
		/// </summary>
		public String GetMPosArrayString(ArrayList poss)
		{
			String rts = "";
			// The reverse of SetMPosArray: the same tokens written with ToNumString62 and joined
			// by commas.
			if (poss.Count == 1) {
				int[] pcd = (int[])poss[0];
				if (pcd[1] == -1) {
					rts = m_su.ToNumString62(pcd[0]);
				} else {
					rts = m_su.ToNumString62(pcd[0]) + "-" + m_su.ToNumString62(pcd[1]);
				}
			} else {
				WsString owtr = new WsString();
				for (int i=0;i<poss.Count;i++) {
					int[] pcd = (int[])poss[i];
					if (i > 0) {
						owtr.Write(",");
					}
					if (pcd[1] == -1) {
						owtr.Write(m_su.ToNumString62(pcd[0]));
					} else {
						owtr.Write(m_su.ToNumString62(pcd[0]) + "-" + m_su.ToNumString62(pcd[1]));
					}
				}
				rts = owtr.GetString();
			}
			return rts;
		}

		/// <summary>
		/// 連接マップより map を設定
		/// </summary>
		public void SetMapByMPos(ByteFunc bf,MemoryStream kmap,ArrayList poss)
		{
			// Every position covered by each range is set in kmap through bf.bm_set.
			for (int i=0;i<poss.Count;i++) {
				int[] idb = (int[])poss[i];
				if (idb[1] == -1) {
					bf.bm_set(kmap,idb[0]);
				} else {
					int n=idb[0];
					while (n <= idb[1]) {
						bf.bm_set(kmap,n);
						n++;
					}
				}
			}
		}
		#endregion

	}
}
