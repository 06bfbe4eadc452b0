/*
 * Maintains one block of a key index stored as a file named dat-{no}.dat under dn\key{skey}, where
 * each record pairs a key with one or more integer positions in one of four encodings. In memory,
 * m_dar holds records in key order. GetHsKeyNo finds a key or its insertion point, and AddBufRec
 * and SaveTmp use it to append, insert or merge records, with AddDat rewriting a matching record
 * as type 1 or type 3. SaveTmp loads the existing file into m_dar, merges the pending records from
 * m_addar, writes the result across tmp-{no}-{n}.dat files while remembering each file's last key
 * in maxbuf, and then deletes the dat file. The read methods either parse the whole file into
 * BufData objects or mark the positions of selected records in a bitmap, and DeleteKeyBlockData
 * rewrites the file, filtering position mpos from records whose key matches.
 */
using System;
using quaneTro;
using static valroVex.CalcUtil;
using System.Text;
using System.IO;
using System.Collections;
using static valroVex.KeyDoc;

namespace valroVex
{
	public class DocBlock
	{
		/// <summary>
		/// Block index used to build every file name, dat-{no}.dat and tmp-{no}-{n}.dat; it stays
		/// -1 unless set.
		/// </summary>
		public int no = -1;
		/// <summary>
		/// SaveTmp stores this as the sole maxbuf entry when no records are pending.
		/// </summary>
		public byte[] buf; //buffer の最後に見たデータ
		public int saved; //最後に保存したバッファ位置
		/// <summary>
		/// Filled by SaveTmp with one key per tmp file, namely the key of the last record written
		/// to that file.
		/// </summary>
		public byte[][] maxbuf;//最後の値
//	type == 0 	データレコード
//	type == 1 	データレコード
//	type == 2 	型２データレコード
//	type == 3	型３データレコード
		public int m_type;

		//byte[] => typeで判断して格納する

		public MyArray m_dar = new MyArray();
		//レコード全てのList(ソートデータ)
		public System.Collections.ArrayList m_addar = new System.Collections.ArrayList();
		//パースで見つかったレコード
		public System.Collections.ArrayList m_delar = new System.Collections.ArrayList();


		public DocBlock(int type)
		{
			m_type = type;
		}

		/// <summary>
		/// Compares datdat with the key stored at offset 3 of record buf, len bytes long. Type 0
		/// uses a byte comparison and type 1 an integer comparison; any other m_type leaves the
		/// result 0, so every key compares equal. Callers treat a negative result as datdat sorting
		/// before the record.
		/// </summary>
		public int Compare(byte[] datdat, byte[] buf , int len)
		{
			int mret = 0;
			if(m_type == 0)
			{
				mret = ByteFunc.Compare(datdat,buf , 3,len);
			}
			else if(m_type == 1)
			{
				mret = ByteFunc.CompareInt(datdat,buf , 3);
			}
			return mret;
		}
		// -1 	無し
		// -2	数値は無いが隙間がある
		public int GetHsKeyNo(byte[] datdat ,/*今まで探した位置*/ int obno ,ref int no)
		{
			byte[] tbuf = null;
			if(m_dar.Count == 0)
			{
				return -1;
			}
			// Below 20 entries the range is scanned linearly; a divisor of 2 puts each probe at
			// the midpoint.
			const int BSEARCHLENMIN	= 20;
			const int BSEARCHLEN	= 2;

			int left, right;
			int pol = BSEARCHLEN; //2分探査
			right = m_dar.Count - 1;
			if(obno == -1)
			{//-1の時は始め
				left = 0;
			}
			else
			{//そこまで探した
				left = obno;
				// When resuming from obno the divisor becomes 20, so the first probe sits near
				// left: with obno 10 and 100 records, socenter = 10 + 89/20 = 14.
				pol = BSEARCHLENMIN;//無理やりな気がする...
			}
			bool searchend = false;
			while(!searchend)
			{
				if((right - left) < BSEARCHLENMIN)
				{
					searchend = true;
				}
				else
				{
					// Example from the start with 100 records: left 0, right 99, probe 49; if
					// datdat is smaller, right becomes 49 and the next probe is 24, until the gap
					// falls under 20.
					int socenter = left + ((right-left) / pol);
					tbuf = (byte[]) m_dar.Get(socenter);
					//レコードの型は!!!!!!!!
					int mlen = ByteFunc.SubShort(tbuf,1);//レコードの長さ
					int mret = Compare(datdat,tbuf ,mlen);  
					if(mret == 0)
					{
						no = socenter;
						return socenter;
					}
					// Bounds move onto the probe, not past it, so the probed record is checked
					// again by the linear scan.
					if(mret < 0)
					{
						right = socenter;
						// Any leftward move restores the midpoint divisor.
						pol = BSEARCHLEN;//無理やりな気がする...
					}
					else
					{
						left = socenter;
					}
				}
			}

			//片付け=>線形
			for(int pos = left ; pos < right + 1 ; pos ++)
			{
				tbuf = (byte[]) m_dar.Get(pos);
				int mlen = ByteFunc.SubShort(tbuf,1);//レコードの長さ
				int mret = Compare(datdat,tbuf ,mlen);  //レコードの型は!!!!!!!!
				if(mret == 0)
				{
					no = pos;
					return pos;
				}
				// The first record larger than datdat is where it would be inserted.
				if(mret < 0)
				{
					no = pos;
					return -2;
				}
			}
			// datdat sorts after every record from left to right, so callers append.
			return -1;
		}

		/// <summary>
		/// With a non-null hbuf, combines the positions of the existing record hbuf and the new
		/// record abuf into one ArFunc, with minpos passed to both SetAr calls. The merged list is
		/// then encoded as type 1 or type 3 depending on its size against maincount. With a null
		/// hbuf, it builds a record from abuf alone.
		/// </summary>
		public byte[] AddDat(byte[] hbuf , byte[] abuf , int minpos , int maincount)
		{
			byte[] mydatar = null;
			if(hbuf != null)
			{//先頭以外
				ArFunc myar = new ArFunc();

				ReadBufData kh = new ReadBufData(hbuf,1);//既に有る情報
				kh.SetAr(myar,minpos);

				ReadBufData kr = new ReadBufData(abuf,0);//追加するレコード-1はポインタ
				kr.SetAr(myar,minpos);
				// wbuf holds the merged positions as 4-byte integers, so wlen is their count.
				byte[] wbuf = myar.GetIntBytes();

				int wlen = wbuf.Length / 4;
				// Example: maincount 1000 gives a threshold of 100, so 40 positions become a type
				// 1 record with 160 bytes of integers and 150 positions become type 3. A maincount
				// under 10 makes the threshold 0 and forces type 3.
				if(wlen < maincount / 10)
				{//１０分の１以下
					// The layout is the type byte, then the kh.len + 2 bytes from hbuf offset 1
					// (key length and key), then the 4-byte count, then the integers, totalling 3
					// + kh.len + 4 + wbuf.Length.
					mydatar = new byte[3 + kh.len + 4 + wbuf.Length];
					//先頭の１バイトは型
					int pos = 0;
					ByteFunc.SetByte((byte) 1 , mydatar ,pos);
					pos ++;
					//レコードの長さを含めて格納
					ByteFunc.SetByte(hbuf , 1 , mydatar , pos , kh.len + 2);
					pos += kh.len + 2;

					ByteFunc.SetInt(wlen , mydatar ,pos);
					pos += 4;

					ByteFunc.SetByte(wbuf , mydatar , pos , wbuf.Length);
				}
				else
				{//数字のまま格納
					// Type 3 stores the byte length of the GetIntByteByte encoding rather than an
					// element count.
					byte[] wiar = ByteFunc.GetIntByteByte(wbuf);
					mydatar = new byte[3 + kh.len + 4 + wiar.Length];

					int pos = 0;
					ByteFunc.SetByte((byte) 3 , mydatar , pos);
					pos ++;

					ByteFunc.SetByte(hbuf , 1 , mydatar , pos , kh.len + 2);
					pos += kh.len + 2;

					ByteFunc.SetInt(wiar.Length,mydatar ,pos);
					pos += 4;

					ByteFunc.SetByte(wiar , mydatar , pos , wiar.Length);
				}
			}
			else
			{//先頭

				// With no existing record, abuf's first 2 + kh.len bytes are copied unchanged,
				// followed by the length and bytes of the GetIntByte encoding of kh.mb against
				// minpos.
				BufInfo kh = new BufInfo(abuf,2);
				byte[] midar = ByteFunc.GetIntByte(kh.mb , minpos);
				mydatar = new byte[kh.len + 2 + 4 + midar.Length];
				int pos = 0;
				ByteFunc.SetByte(abuf , mydatar , pos , 2 + kh.len);
				pos += 2 + kh.len;

				ByteFunc.SetInt(midar.Length , mydatar ,pos);
				pos += 4;

				ByteFunc.SetByte(midar , mydatar , pos , midar.Length);
			}
			return mydatar;
		}

		/// <summary>
		/// Places record hbuf, whose key is dat, into m_dar. It is appended when dat sorts last,
		/// inserted at the gap GetHsKeyNo reports, or merged through AddDat into the record with
		/// the same key. New type 2 records get minpos stamped by SetMinPos before they are stored.
		/// Returns the index, which can be passed as obno for the next larger key.
		/// </summary>
		public int AddBufRec(byte[] dat, byte[] hbuf,int minpos, int obno , int maincount )//比較する内容
		{
			int no = -1;

			int aa = GetHsKeyNo(dat , obno ,ref no);

			if(aa == -1)
			{//無し
				if(hbuf[0] == 2)
				{
					hbuf = ByteFunc.SetMinPos(hbuf , minpos );
				}
				aa = m_dar.Add(hbuf);
			}
			else if(aa == -2)
			{//なし＆飛び
				if(hbuf[0] == 2)
				{
					hbuf = ByteFunc.SetMinPos(hbuf , minpos );
				}
				m_dar.Insert(no , hbuf);
				aa = no;
			}
			else if(aa > -1)
			{//あり
				byte[] odat = (byte[]) m_dar.Get(aa);

				byte[] mydatar = AddDat(odat ,hbuf , minpos , maincount);
				if(mydatar != null)
				{
					m_dar.Set(aa,mydatar);
				}
			}

			return aa;
		}

		//削除のみ
		public void DeleteKeyBlockData(string dn , string skey,
			byte[] datdat,
			int mpos ,
			Encoding enc
			)//比較する内容)
		{
			//全てを１発で読む
			string datdatfn = dn + "\\key" + skey + "\\" + "dat-" + no + ".dat";

			//読む
			FileStream fs = new FileStream(datdatfn , FileMode.Open , FileAccess.Read);
			byte[] datbuf = new byte[fs.Length];
			fs.Read(datbuf,0,(int)fs.Length);
			fs.Close();

			//塊
			FileStream ofs = new FileStream(datdatfn + "$$" , 
				FileMode.Create  , FileAccess.ReadWrite);

			//データ読み出しポインタ
			int ptr = 0;
			// ptr2 marks where the current record began, so an unaffected record can be copied
			// verbatim from there once its length is known.
			int ptr2 = 0;//最後にutptr2
			
			ptr = 0;
			while(ptr < datbuf.Length)
			{
				BufData buf = new BufData();

				//一塊ブロック読み出し
				buf.type = ByteFunc.SubByte(datbuf,ptr);//塊の種類
				ptr ++;


				//キーの登録
				int buflen = ByteFunc.SubShort(datbuf,ptr);//文字列の長さ
				ptr += 2;

				//データの要素を取得
				buf.key = ByteFunc.SubByte(datbuf,ptr,buflen);
				ptr += buflen;

				// The key is compared before the type branch, so every branch decides from mctemp
				// whether the record is affected.
				int mctemp = Compare(datdat ,buf.key ,buflen);


				if(buf.type == 0)
				{
					buf.cnt = ByteFunc.SubInt(datbuf,ptr);
					ptr += 4;


					// A type 0 record holds one position and is dropped only when both key and
					// position match; 7 + buflen is 1 type byte, 2 length bytes, the key and the
					// 4-byte position.
					if( mctemp != 0 || buf.cnt != mpos)
					{//対象では無いので次のバッファに移動
						ofs.Write(datbuf,ptr2,(7 + buflen));
					}
				}
				else if(buf.type == 1)
				{
					buf.cnt = ByteFunc.SubInt(datbuf,ptr);
					ptr += 4;
					//byte配列の数
					buf.mbuf = ByteFunc.SubByte(datbuf,ptr,buf.cnt * 4);
					ptr += buf.cnt * 4;
					
					if( mctemp != 0 )
					{//対象では無いので次のバッファに移動
						ofs.Write(datbuf,ptr2,(7 + buflen + buf.cnt* 4));
					}
					else
					{
						// Positions other than mpos are compacted into nbuf, and if none remain
						// the record is not written. Example: positions 5, 9, 5 with mpos 5 leave
						// only 9, giving a record of 7 + buflen + 4 bytes.
						int ncnt = 0;
						byte[] nbuf = new byte[buf.cnt * 4];
						for(int j = 0 ; j < buf.cnt ; j ++)
						{
							int v = ByteFunc.SubInt(buf.mbuf , j * 4);
							if(v != mpos)
							{
								ByteFunc.SetInt(v , nbuf , ncnt * 4);
								ncnt ++;
							}
						}
						if(ncnt > 0)
						{
							byte[] m_buf = new byte[7 + buflen + ncnt * 4];
							ByteFunc.SetByte((byte)buf.type,m_buf,0);
							ByteFunc.SetShort(buflen,m_buf,1);
							ByteFunc.SetByte(buf.key,m_buf,3,buflen);
							ByteFunc.SetInt(ncnt ,m_buf,3 + buflen);
							ByteFunc.SetByte(nbuf , m_buf,7 + buflen , ncnt * 4);
							ofs.Write(m_buf ,0 , m_buf.Length);
						}
					}
				}
				else if(buf.type == 2)
				{
					buf.minpos = ByteFunc.SubInt(datbuf,ptr);
					ptr += 4;
					buf.cnt = ByteFunc.SubInt(datbuf,ptr);
					ptr += 4;
					//byte配列の長さ
					buf.mbuf = ByteFunc.SubByte(datbuf,ptr,buf.cnt);
					ptr += buf.cnt;

					if( mctemp != 0)
					{//対象では無いので次のバッファに移動
						// 11 + buflen adds the extra 4-byte minpos field to the type 2 header.
						ofs.Write(datbuf,ptr2,(11 + buflen + buf.cnt));
					}
					else
					{
						//データ取得
						ArrayList dar = ByteFunc.GetIntArrayEx(buf.mbuf , buf.minpos,mpos);

						buf.mbuf = ByteFunc.GetIntByte(dar,buf.minpos);
						buf.cnt = buf.mbuf.Length;

						int m_len = 11 + buflen + buf.cnt;
						byte[] m_buf = new byte[m_len];
						ByteFunc.SetByte((byte)buf.type,m_buf,0);
						ByteFunc.SetShort(buflen,m_buf,1);
						ByteFunc.SetByte(buf.key,m_buf,3,buflen);
						ByteFunc.SetInt(buf.minpos ,m_buf,3 + buflen);
						ByteFunc.SetInt(buf.cnt   ,m_buf,7 + buflen);
						ByteFunc.SetByte(buf.mbuf , m_buf,11 + buflen , buf.cnt);
						ofs.Write(m_buf ,0 , m_buf.Length);//アドレスの保存
					
					}
				}
				else if(buf.type == 3)
				{
					//バイナリインデックス
					//先頭
					buf.cnt = ByteFunc.SubInt(datbuf,ptr);
					ptr += 4;
					//byte配列の先頭
					buf.mbuf = ByteFunc.SubByte(datbuf,ptr,buf.cnt);
					ptr += buf.cnt;

					if( mctemp != 0 )
					{//対象では無いので次のバッファに移動
						ofs.Write(datbuf,ptr2,(7 + buflen + buf.cnt));
					}
					else
					{
						// Type 3 positions are decoded in full, filtered like type 1 and
						// re-encoded with GetIntByteByte, so the stored length field follows the
						// new encoding.
						ArrayList dar = ByteFunc.GetIntArray(buf.mbuf);
						int ncnt = 0;
						byte[] nbuf = new byte[dar.Count * 4];
						for(int j = 0 ; j < dar.Count ; j ++)
						{
							int v = (int)dar[j];
							if(v != mpos)
							{
								ByteFunc.SetInt(v , nbuf , ncnt * 4);
								ncnt ++;
							}
						}
						if(ncnt > 0)
						{
							byte[] wiar = ByteFunc.GetIntByteByte(ByteFunc.SubByte(nbuf , 0 , ncnt * 4));
							byte[] m_buf = new byte[7 + buflen + wiar.Length];
							ByteFunc.SetByte((byte)buf.type,m_buf,0);
							ByteFunc.SetShort(buflen,m_buf,1);
							ByteFunc.SetByte(buf.key,m_buf,3,buflen);
							ByteFunc.SetInt(wiar.Length ,m_buf,3 + buflen);
							ByteFunc.SetByte(wiar , m_buf,7 + buflen , wiar.Length);
							ofs.Write(m_buf ,0 , m_buf.Length);
						}
					}

				}
				//現在のポインタに書く
				ptr2 = ptr;
			}
			ofs.Close();

			//ファイル入れ替え
			File.Delete(datdatfn);
			// The original file is deleted first, then the $$ file is renamed into its place.
			File.Move(datdatfn + "$$" , datdatfn);
		}
		//読与
		public BlockData ReadKeyBlockData(string dn , string skey, Encoding enc)//比較する内容)
		{
			//全てを１発で読む
			string datdatfn =  dn + "\\key" + skey + "\\" + "dat-" + no + ".dat";

			//読む
			FileStream fs = new FileStream(datdatfn , FileMode.Open , FileAccess.Read);
			byte[] datbuf = new byte[fs.Length];
			fs.Read(datbuf,0,(int)fs.Length);
			fs.Close();

			//データの保存
			BlockData mbd = new BlockData(this.m_type);

			//データ読み出しポインタ
			int ptr = 0;
			
			ptr = 0;
			while(ptr < datbuf.Length)
			{
				// cnt ends up as the single position for type 0, the element count for type 1 and
				// the encoded byte length for types 2 and 3; mbuf stays null for type 0.
				BufData buf = new BufData();

				//一塊ブロック読み出し
				buf.type = ByteFunc.SubByte(datbuf,ptr);//塊の種類
				ptr ++;


				//キーの登録
				int buflen = ByteFunc.SubShort(datbuf,ptr);//文字列の長さ
				ptr += 2;


				//データの要素を取得
				buf.key = ByteFunc.SubByte(datbuf,ptr,buflen);
				ptr += buflen;

				if(buf.type == 0)
				{
					buf.cnt = ByteFunc.SubInt(datbuf,ptr);
					ptr += 4;
				}
				else if(buf.type == 1)
				{
					buf.cnt = ByteFunc.SubInt(datbuf,ptr);
					ptr += 4;
					//byte配列の数
					buf.mbuf = ByteFunc.SubByte(datbuf,ptr,buf.cnt * 4);
					ptr += buf.cnt * 4;
				}
				else if(buf.type == 2)
				{
					buf.minpos = ByteFunc.SubInt(datbuf,ptr);
					ptr += 4;

					buf.cnt = ByteFunc.SubInt(datbuf,ptr);
					ptr += 4;
					//byte配列の長さ
					buf.mbuf = ByteFunc.SubByte(datbuf,ptr,buf.cnt);
					ptr += buf.cnt;
				}
				else if(buf.type == 3)
				{
					//バイナリインデックス
					//先頭
					buf.cnt = ByteFunc.SubInt(datbuf,ptr);
					ptr += 4;
					//byte配列の先頭
					buf.mbuf = ByteFunc.SubByte(datbuf,ptr,buf.cnt);
					ptr += buf.cnt;
				}

				mbd.kar.Add(buf);
			}
			return mbd;
		}

		/// <summary>
		/// For each record selected by flg, sets the bit of every stored position in the bitmap
		/// map, testing with bm_qus first so bits already set are left alone. flg 0 selects every
		/// record. flg 1 selects a key, decoded with enc, that equals dat, and stops after that
		/// record. flg 2 selects by reg.miRegcmp and stops at once at the first key for which it
		/// returns a positive value.
		/// </summary>
		public void ReadKeyMPos(string dn , string skey ,ByteFunc bf
			, System.IO.MemoryStream map , int flg , string dat , Encoding enc , Regcmp reg)
		{
			//全てを１発で読む
			string datdatfn = dn + "\\key" + skey + "\\" + "dat-" + no + ".dat";

			//読む
			FileStream fs = new FileStream(datdatfn , FileMode.Open , FileAccess.Read);
			byte[] datbuf = new byte[fs.Length];
			fs.Read(datbuf,0,(int)fs.Length);
			fs.Close();

			int i;
			int ptr = 0;
			
			ptr = 0;
			while(ptr < datbuf.Length)
			{
				//一塊ブロック読み出し
				int	type = ByteFunc.SubByte(datbuf,ptr);//塊の種類
				ptr ++;

				//キーの登録
				int buflen = ByteFunc.SubShort(datbuf,ptr);//文字列の長さ
				ptr += 2;

				int iret = 0;
				if(flg == 0)
				{
					//以下の処理は不要だけど、処理の共有
					//無条件で該当
					ptr += buflen;
					iret = 1;
				}
				else if(flg == 1)
				{//完全一致
					string ss = ByteFunc.SubString(datbuf,ptr,buflen , enc);
					ptr += buflen;
					if(ss == dat)
					{//対象
						iret = 1;
					}
				}
				else if(flg == 2)
				{//正規表現
					string ss = ByteFunc.SubString(datbuf,ptr,buflen , enc);
					ptr += buflen;
					int c = reg.miRegcmp(dat , ss);
					if(c == 0)
					{//対象
						iret = 1;
					}
					else if(c > 0)
					{//一気に処理
						return ;
					}
				}
				// Each type branch advances ptr past its data even when the record is not
				// selected, so the next header is read from the right offset.
				if(type == 0)
				{
					if(iret == 1)
					{
						int maddr = ByteFunc.SubInt(datbuf,ptr);				
						ptr += 4;
						if(bf.bm_qus(map , maddr) == 0)
						{
							bf.bm_set(map ,maddr);
						}
					}
					else
					{
						ptr += 4;
					}
				}
				else if(type == 1)
				{
					int mlen = ByteFunc.SubInt(datbuf,ptr);
					ptr += 4;

					if(iret == 1)
					{
						for(i = 0 ; i < mlen ; i ++)
						{
							int maddr = ByteFunc.SubInt(datbuf,ptr);				
							ptr += 4;
							if(bf.bm_qus(map , maddr) == 0)
							{
								bf.bm_set(map ,maddr);
							}
						}
					}
					else
					{
						ptr += 4 * mlen;
					}
				}
				else if(type == 2)
				{
					int minpos = ByteFunc.SubInt(datbuf,ptr);
					ptr += 4;
					int mlen = ByteFunc.SubInt(datbuf,ptr);
					ptr += 4;
					if(iret == 1)
					{
						//byte配列の長さ
						byte[] mabuf = ByteFunc.SubByte(datbuf,ptr,mlen);
						ptr += mlen;

						// Type 2 positions are decoded with the stored minpos, whereas type 3
						// bytes are decoded without one.
						ArrayList dar = ByteFunc.GetIntArray(mabuf , minpos);
						for(i = 0 ; i < dar.Count ; i ++)
						{
							int maddr = (int)dar[i];				
							if(bf.bm_qus(map , maddr) == 0)
							{
								bf.bm_set(map ,maddr);
							}
						}
					}
					else
					{
						ptr += mlen;
					}
				}
				else if(type == 3)
				{
					//バイナリインデックス
					//先頭
					int mlen = ByteFunc.SubInt(datbuf,ptr);
					ptr += 4;
					if(iret == 1)
					{
						//byte配列の先頭
						byte[] mabuf = ByteFunc.SubByte(datbuf,ptr,mlen);
						ptr += mlen;

						ArrayList dar = ByteFunc.GetIntArray(mabuf);
						for(i = 0 ; i < dar.Count ; i ++)
						{
							int maddr = (int)dar[i];				
							if(bf.bm_qus(map , maddr) == 0)
							{
								bf.bm_set(map ,maddr);
							}
						}
					}
					else
					{
						ptr += mlen;
					}

				}
				if(iret == 1 && flg == 1)
				{//一致の場合終了
					return ;
				}
			}

		}

		//読む対象の情報だけを抽出する
		public void ReadKeyList(string dn , string skey ,ByteFunc bf 
			, int flg , string dat , Encoding enc , Regcmp reg)
		{
			//全てを１発で読む
			string datdatfn =  dn + "\\key" + skey + "\\" + "dat-" + no + ".dat";

			//読む
			FileStream fs = new FileStream(datdatfn , FileMode.Open , FileAccess.Read);
			byte[] datbuf = new byte[fs.Length];
			fs.Read(datbuf,0,(int)fs.Length);
			fs.Close();

			int i;
			int ptr = 0;
			
			ptr = 0;
			// Walks records with the same flg selection and early returns as ReadKeyMPos, decoding
			// the positions of selected records into locals only.
			while(ptr < datbuf.Length)
			{
				//一塊ブロック読み出し
				int	type = ByteFunc.SubByte(datbuf,ptr);//塊の種類
				ptr ++;

				//キーの登録
				int buflen = ByteFunc.SubShort(datbuf,ptr);//文字列の長さ
				ptr += 2;

				int iret = 0;
				if(flg == 0)
				{
					//以下の処理は不要だけど、処理の共有
					//無条件で該当
					ptr += buflen;
					iret = 1;
				}
				else if(flg == 1)
				{//完全一致
					string ss = ByteFunc.SubString(datbuf,ptr,buflen , enc);
					ptr += buflen;
					if(ss == dat)
					{//対象
						iret = 1;
					}
				}
				else if(flg == 2)
				{//正規表現
					string ss = ByteFunc.SubString(datbuf,ptr,buflen , enc);
					ptr += buflen;
					int c = reg.miRegcmp(dat , ss);
					if(c == 0)
					{//対象
						iret = 1;
					}
					else if(c > 0)
					{//一気に処理
						return ;
					}
				}
				if(type == 0)
				{
					if(iret == 1)
					{
						int maddr = ByteFunc.SubInt(datbuf,ptr);				
						ptr += 4;
					}
					else
					{
						ptr += 4;
					}
				}
				else if(type == 1)
				{
					int mlen = ByteFunc.SubInt(datbuf,ptr);
					ptr += 4;

					if(iret == 1)
					{
						for(i = 0 ; i < mlen ; i ++)
						{
							int maddr = ByteFunc.SubInt(datbuf,ptr);				
							ptr += 4;
						}
					}
					else
					{
						ptr += 4 * mlen;
					}
				}
				else if(type == 2)
				{
					int minpos = ByteFunc.SubInt(datbuf,ptr);
					ptr += 4;
					int mlen = ByteFunc.SubInt(datbuf,ptr);
					ptr += 4;
					if(iret == 1)
					{
						//byte配列の長さ
						byte[] mabuf = ByteFunc.SubByte(datbuf,ptr,mlen);
						ptr += mlen;

						ArrayList dar = ByteFunc.GetIntArray(mabuf , minpos);
						for(i = 0 ; i < dar.Count ; i ++)
						{
							int maddr = (int)dar[i];				
						}
					}
					else
					{
						ptr += mlen;
					}
				}
				else if(type == 3)
				{
					//バイナリインデックス
					//先頭
					int mlen = ByteFunc.SubInt(datbuf,ptr);
					ptr += 4;
					if(iret == 1)
					{
						//byte配列の先頭
						byte[] mabuf = ByteFunc.SubByte(datbuf,ptr,mlen);
						ptr += mlen;

						ArrayList dar = ByteFunc.GetIntArray(mabuf);
						for(i = 0 ; i < dar.Count ; i ++)
						{
							int maddr = (int)dar[i];				
						}
					}
					else
					{
						ptr += mlen;
					}

				}
				if(iret == 1 && flg == 1)
				{//一致の場合終了
					return ;
				}
			}

		}

		//途中経過を保存する

//    -     keyの下にdat-xxx.datで全て
//	type == 0 	データレコード
//		byte 	type == 0
//		short 	keyの文字列長
//		byte[]  keyの値
//		int 	mpos
//	type == 1 	データレコード
//		byte 	type == 1
//		short 	keyの文字列長
//		byte[]  keyの値
//		int		配列の数	cnt
//		int[] 	mpos	cnt
//	type == 2 	型２データレコード
//		byte 	type == 2
//		short 	keyの文字列長
//		byte[]  keyの値
//		int		minpos
//		int 	length
//		byte[] 	mpos(minpos)差分分			
//	type == 3	型３データレコード
//		byte 	type == 3
//		short 	keyの文字列長
//		byte[]  keyの値
//		int		length
//		byte[] 	mpos[]全数分
//
//
		public void SaveTmp(string dn , string skey , int m_minpos , int m_maincount)//最小のabno 配列の上限抑制
		{
			// Pending records are merged only when dat-{no}.dat exists; with pending records but
			// no such file, nothing happens.
			if(m_addar.Count > 0)
			{//レコードが含まれている
				string fn =  dn + "\\key" + skey + "\\" + "dat-" + no + ".dat";
				//先頭から吐き出されているファイルが有る
				if(File.Exists(fn))
				{
					FileStream xsfs = new FileStream(fn , 
						FileMode.Open , FileAccess.Read);
					byte[] hbuf = new byte[(int)xsfs.Length];
					xsfs.Read(hbuf,0,(int)xsfs.Length);
					xsfs.Close();

					// Each record of the existing file is sliced out whole, with its length
					// derived from its type, and appended to m_dar in file order, which GetHsKeyNo
					// searches as sorted.
					int ptr = 0;
					while(ptr < hbuf.Length)
					{
						int ss = ptr;

						int ytype = ByteFunc.SubByte(hbuf,ptr);//塊の種類
						ptr ++;
						int ytlen = ByteFunc.SubShort(hbuf,ptr);//文字列の長さ
						ptr += 2;

						ptr += ytlen;
						if(ytype == 0)
						{
							ptr += 4;
						}
						else if(ytype == 1)
						{
							int wcount = ByteFunc.SubInt(hbuf,ptr);
							ptr += 4;

							ptr += wcount * 4;
						}
						else if(ytype == 2)
						{
							int min = ByteFunc.SubInt(hbuf,ptr);
							ptr += 4;

							int wlen = ByteFunc.SubInt(hbuf,ptr);
							ptr += 4;

							ptr += wlen;
						}
						else if(ytype == 3)
						{
							int wlen = ByteFunc.SubInt(hbuf,ptr);
							ptr += 4;

							ptr += wlen;
						}
						byte[] kk = ByteFunc.SubByte(hbuf,ss,ptr - ss);
						m_dar.Add(kk);												
					}
					
					int dno = -1;

					//最初のvalueとinkeyのみ
					int top = 0;			
					// top carries the last index found into the next GetHsKeyNo call, so m_addar
					// is walked as ascending keys. Because top starts at 0 rather than -1, even
					// the first search uses the near-left probe.
					for(int i = 0 ; i < m_addar.Count ; i ++)
					{
						byte[] atbuf = (byte[]) m_addar[i];

						int aatlen = ByteFunc.SubShort(atbuf,1);//レコードの長さ
						// The pending record's key is taken from byte 3 for its stored length, the
						// same offset Compare reads.
						byte[] aatdat = ByteFunc.SubByte(atbuf,3,aatlen);
						int aaa = GetHsKeyNo(aatdat  , top , ref dno);//なし＆飛び

						if(aaa == -1)
						{//無し
							if(atbuf[0] == 2)
							{
								atbuf = ByteFunc.SetMinPos(atbuf , m_minpos );
							}
							top = m_dar.Add(atbuf);
						}
						else if(aaa == -2)
						{//なし＆飛び
							if(atbuf[0] == 2)
							{
								atbuf = ByteFunc.SetMinPos(atbuf , m_minpos );
							}
							m_dar.Insert(dno , atbuf);
							top = dno;
						}
						else if(aaa > -1)
						{//あり
							byte[] odat = (byte[]) m_dar.Get(aaa);//追加する値
							byte[] mydatar = AddDat(odat ,atbuf , m_minpos , m_maincount);
							if(mydatar != null)
							{
								m_dar.Set(aaa,mydatar);
							}
							top = aaa;
						}

					}
					//データの保存
					//見つかったものを使う
					CalcUtil.DivCount ddc = new DivCount(m_dar.Count , 3000);
					maxbuf = new byte[ddc.dv][];

					int fcou = 0;
					byte[] saveabuf = null;
					for(int ii = 0 ; ii < m_dar.Count ; )
					{
						string w_fn = dn + "\\key" + skey + "\\" + "tmp-" + no + "-" + fcou + ".dat";
						xsfs = new FileStream(w_fn , 
							FileMode.Create  , FileAccess.ReadWrite);

						for(int i2 = 0 ; i2 < ddc.inc ; i2 ++)
						{
							if(ii+i2 < m_dar.Count)
							{
								saveabuf = (byte[]) m_dar.Get(ii + i2);
								xsfs.Write(saveabuf,0,saveabuf.Length);
							}
						}
						// After the inner loop, saveabuf is the chunk's last record, and its key
						// becomes maxbuf[fcou].
						int mlen = ByteFunc.SubShort(saveabuf,1);//文字列の長さ
						byte[] mkey = ByteFunc.SubByte(saveabuf,3,mlen);

						maxbuf[fcou] = mkey;

						xsfs.Close();
						fcou ++;
						ii += ddc.inc;
					}
					// Both lists are emptied and the dat file is removed, so the block's records
					// now live only in the tmp files.
					m_addar.Clear();
					m_dar.Clear();
					File.Delete(fn);

				}
			}
			else
			{
				// With nothing pending, the dat file is renamed unchanged to tmp-{no}-0.dat, and
				// buf becomes its single maxbuf key.
				string oldfn =  dn + "\\key" + skey + "\\" + "dat-" + no + ".dat";
				string fn = dn + "\\key" + skey + "\\" + "tmp-" + no + "-" + 0  + ".dat";
				File.Move(oldfn, fn);
				maxbuf = new byte[1][];
				maxbuf[0] = buf;
			}

		}
	}


	//一塊のデータの保管場所
	public class BufData
	{
		/// <summary>
		/// Record type 0 to 3, or -1 until read.
		/// </summary>
		public int type= -1;//レコードの種類

		public byte[] key;
		
		
		/// <summary>
		/// Set only for type 2 records.
		/// </summary>
		public int minpos = -1;//基点
		/// <summary>
		/// For type 0 this is the single position, for type 1 the number of 4-byte positions, and
		/// for types 2 and 3 the byte length of mbuf.
		/// </summary>
		public int cnt = -1;//レコードの数
		public byte[] mbuf;//バイト配列

		public BufData()
		{
		}
	}
}
