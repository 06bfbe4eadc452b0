using System.Collections;

using quaneTro;


namespace valroVex
{
	public class JyunMap
	{
		public int m_lpos;
		public byte[] m_jmap;
		public ArrayList ar = new ArrayList();

		//--------------------------------
		//和の次の戻り位置までの位置、回数、余りを返す
		//--------------------------------
		public int GetNextPos(int pos, ref int j255, ref int j254, ref int j253) {
			int cnt = pos - this.m_lpos;

			j255 = cnt / 25300;
			int j254hand = cnt % 25300;

			j254 = j254hand / 2530;
			j254hand = j254hand % 2530;

			j253 = j254hand / 253;
			int j253hand = j254hand % 253;

			return j253hand;
		}


		//--------------------------------
		//POSの位置に戻る用のデータを積む
		//--------------------------------
		public void Add(int pos) {
			//次の戻り位置までの位置、回数、余りを取得する
			int j255 = 0;
			int j254 = 0;
			int j253 = 0;
			int addj252 = GetNextPos(pos, ref j255, ref j254, ref j253);

			//追加
			int i = 0;
			for (i = 0; i < j255; i++) {
				ar.Add(255);
			}
			for (i = 0; i < j254; i++) {
				ar.Add(254);
			}
			for (i = 0; i < j253; i++) {
				ar.Add(253);
			}
			ar.Add(addj252);

			//前回のデータを更新
			m_lpos = pos;
		}


		//--------------------------------
		//Byte配列を返す
		//--------------------------------
		public byte[] GetJMap() {
			byte[] b = null;

			if (ar.Count > 0) {
				b = new byte[ar.Count];
				for (int i = 0; i < ar.Count; i++) {
					int n = (int)ar[i];
					ByteFunc.SetByte((byte)n, b, i);
				}
			}

			return b;
		}



	}
}
