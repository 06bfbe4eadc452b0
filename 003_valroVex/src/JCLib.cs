/*
 * Parses one packed byte record, reading fields in sequence from offset 0: a type byte, a two-byte
 * length and that many data bytes. flg sets how far parsing goes: below 0 only the type is read, 0
 * adds the length, 1 adds the data, and above 1 adds the extra fields for types 0 to 3.
 */
using quaneTro;

namespace valroVex {
	public class BufInfo
	{
		public	int type		= -1;			// 0:連記 1:連記 id:ビットデータ
		public	int len;						// カレントレンジのlength
		public	byte	[]dat;					// カレントレンジのdata
		public	int mpos		= -1;			// アルファ取得位置
		public	byte	[]mb;					// ビットデータ
		public	int minpos		= -1;			// デリミタ1 取得位置

		public BufInfo(byte [] buf, int flg)
		{
			int p=0;
			type		= ByteFunc.SubByte(buf, p);		p +=1;			// カレントレンジを取得する
			if (flg>-1)
			{
				len		= ByteFunc.SubShort(buf, p);	p +=2;
			}
			if (flg>0)
			{
				dat		= ByteFunc.SubByte(buf, p, len);p+=len;
			}
			if (flg>1)
			{
				if(type==0)
				{	
					mpos	= ByteFunc.SubInt(buf, p);		p+=4;			// フリーワードの取得
				}
				else if(type==1)
				{
					// Here the count is in four-byte units, e.g. bitlen 3 reads 12 bytes.
					int bitlen				= ByteFunc.SubInt(buf, p);		p+=4;
					mb						= ByteFunc.SubByte(buf, p, ((bitlen*4)));p+=(bitlen*4);		// ビット情報の取得
				}
				else if(type==2)
				{
					minpos	= ByteFunc.SubInt(buf, p);		p+=4 ;			// デリミタ1-2の場所を取得
					int bibu_datasu			= ByteFunc.SubInt(buf, p);		p+=4;
					mb						= ByteFunc.SubByte(buf, p, bibu_datasu);p+=bibu_datasu;		// ビット情報の取得
				}
				else if(type==3)
				{
					int bitlen				= ByteFunc.SubInt(buf, p);		p+=4;
					mb						= ByteFunc.SubByte(buf, p, bitlen);p+=bitlen;		// ビット情報の取得
				}
			}
		}
	}
}
