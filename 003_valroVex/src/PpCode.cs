/*
 * Converts code page 932 (Shift_JIS) text into integer character codes one character per call,
 * converts such codes back to text, and folds several codes into one number. A caller builds the
 * object from a string or byte array, may set a flag mask with SetPropaty, then calls ToPCode
 * repeatedly until pos becomes -1. Each call advances pos, sets type to the class of the character
 * read, and may set kmakecode from the previous and current characters of the same class. mpcode,
 * mpcode1 and mpcode2 carry that previous character between calls, so one instance must be read in
 * text order. FromPCode reverses the byte arithmetic, and MakeJPCode combines codes in a chosen
 * radix modulo zbase.
 */
using System.Text;

namespace valroVex
{
	public class PpCode
	{
		// エンコーダ
		public Encoding enc = Encoding.GetEncoding( 932 );

		// 入力文字列
		public byte[] incode;
		/// <summary>
		/// Index of the next byte ToPCode reads; -1 means nothing is left, either because the input
		/// was empty at construction or because the last byte has been consumed.
		/// </summary>
		public int pos;
		/// <summary>
		/// Class of the last character: -1 skipped or control, -2 newline, -3 inside a '&lt;' ...
		/// '&gt;' span, 0 single-byte, 1 other double-byte, 2 half-width kana byte, 3 and 4 the two
		/// paired double-byte ranges.
		/// </summary>
		public int type = -1;
		/// <summary>
		/// 1 or 2 when a half-width kana byte is followed by 0xDE or 0xDF, which ToPCode consumes
		/// with it; reset to 0 at the start of each call.
		/// </summary>
		public int dakuten = 0;
		// プロパティ
		private int kknum = 0;
		public int m_npropaty = 0;
		/// <summary>
		/// Previous code in each paired class (kana range, 378–460 range, alphanumeric range); -1
		/// means there is none, so no kmakecode is made for the next character of that class.
		/// </summary>
		public int mpcode  = -1;
		public int mpcode1 = -1;
		public int mpcode2 = -1;
		/// <summary>
		/// Pair code from the last ToPCode call, or -1 when the character did not follow another of
		/// its class.
		/// </summary>
		public int kmakecode = -1;

		/// <summary>
		/// Modulus for makehash and makeinvhash, so their results for non-negative digits fall in
		/// 0..22899.
		/// </summary>
		private int zbase = 22900;

		// 40クロに対応する属性
		public int NAKAGURO  = 1;	// 方向選択の中黒を無視
		public int YOUON     = 2;	// 拗音と促音を区別しない。
		public int CYOUON    = 4;	// 訂正記号を無視する。
		public int BAIKAKU   = 8;	// 倍角文字と半角カタカナを区別しない
		public int OOMOJI    = 16;	// 大文字と小文字を区別しない。
		
		public PpCode()
		{
			pos = -1;
		}
		public PpCode(byte[] rb)
		{
			incode = rb;
			// An empty array gives pos -1; otherwise reading starts at index 0.
			pos = (rb != null && rb.Length == 0) ? -1 : 0;
		}
		public PpCode(string msg)
		{
			incode = enc.GetBytes(msg);
			pos = (incode.Length == 0) ? -1 : 0;
		}

		// プロパティを設定
		public void SetPropaty( int setflg )
		{
			// Replaces the whole mask; it applies from the next ToPCode call on.
			m_npropaty = setflg;
		}

		// 1 byte コードか
		public bool IsEisuu( int scode )
		{
			// Ranges are in ToPCode's code space, not raw bytes: byte 0x30 gives 16 and byte 0x41
			// gives 33. The last three ranges are double-byte codes that CnvBaikaku and
			// GetSameCode reach from the first three by adding or subtracting 283 or 315.
			if ( scode >= 16 && scode <= 25 ) return true;
			if ( scode >= 33 && scode <= 58 ) return true;
			if ( scode >= 299 && scode <= 308 ) return true;
			if ( scode >= 65 && scode <= 90 ) return true;
			if ( scode >= 316 && scode <= 341 ) return true;
			if ( scode >= 348 && scode <= 373 ) return true;
			return false;
		}
		
		// 同一グループのコードに変換
		public int GetSameCode( int scode, int flg )
		{
			// Any flg other than 0 or 2, such as the 1 ToPCode passes for type 4, returns scode
			// unchanged.
			int gcode = scode;
			if ( flg == 0 ) // 読み
			{
				// Branches are tried in ascending order, so each covers the range from the
				// previous bound up to its own; everything below 474 becomes 472, and 558 and
				// above is returned unchanged.
				if ( scode < 474 )
				{
					gcode = 472; // 1, 1', 1''を同一視
				}
				else if ( scode < 476 )
				{
					gcode = 473; // 2, 2'を同一視
				}
				else if ( scode < 478 )
				{
					gcode = 474; // 3, 3'を同一視
				}
				else if ( scode < 480 )
				{
					gcode = 475; // 4, 4'を同一視
				}
				else if ( scode < 482 )
				{
					gcode = 476; // 5, 5'を同一視
				}
				else if ( scode < 506 )
				{
					// Codes 482..505 become 477..500; for example 500 gives 495.
					gcode = scode-5; // 6 - 8', 6''を同一視
				}
				else if ( scode < 508 )
				{
					gcode = 501; // 8, 9を同一視
				}
				else if ( scode < 538 )
				{
					// Codes 508..537 become 502..531.
					gcode = scode - 6; // B - Tを同一視
				}
				else if ( scode < 540 )
				{
					gcode = 532; // 1a, 1bを同一視
				}
				else if ( scode < 542 )
				{
					gcode = 533; // 2a, 2bを同一視
				}
				else if ( scode < 544 )
				{
					gcode = 534; // 3a, 3bを同一視
				}
				else if ( scode < 549 )
				{
					gcode = scode - 9; // 4a - 8b, 4cを同一視
				}
				else if ( scode < 551 )
				{
					gcode = 540; // 休符を同一視
				}
				else if ( scode < 552 )
				{
					gcode = 473; // ス を同一視
				}
				else if ( scode < 553 )
				{
					gcode = 475; // ル を同一視
				}
				else if ( scode < 556 )
				{
					gcode = scode-12; // n, n'及びr, r', r''を同一視
				}
				else if ( scode < 557 )
				{
					gcode = 477; // w
				}
				else if ( scode < 558 )
				{
					gcode = 483; // ヲ,ヲ'
				}
			} else if ( flg == 2 ) // コメント
			{ // 全て大文字に
				// Digits fold onto 16..25 and every letter range onto 33..58; for example 348
				// minus 315 gives 33.
				if ( scode >= 299 && scode <= 308 ) gcode -= 283; // 数字
				else if ( scode >= 65 && scode <= 90 ) gcode -= 32; // 英大
				else if ( scode >= 316 && scode <= 341 ) gcode -= 283; // 英小
				else if ( scode >= 348 && scode <= 373 ) gcode -= 315; // 英倍角大
			}
			/*
			 * ここで読み、及び、コメントの置換をすることも出来る。
			 */
			return gcode;
		}
		
		// 半角から倍角
		public int CnvBaikaku( int pcode )
		{
			int baikaku = pcode;
			// Shifts single-byte digits and letters by 283 into the double-byte ranges, so 33
			// becomes 316; 26 and 59..64 stay unchanged.
			if ( pcode >= 16 && pcode < 26 )
				baikaku = pcode + 283; // 半角数字から倍角数字
			else if ( pcode >= 33 && pcode < 59 )
				baikaku = pcode + 283; // 半角英大から倍角英大
			else if ( pcode >= 65 && pcode < 91 )
				baikaku = pcode + 283; // 半角英小から倍角英小

			return baikaku;
		}
		public int CnvBaikaku( int pcode, int dakuten )
		{
			int baikaku = pcode;

			// Maps half-width kana codes 946..1001, which ToPCode produces as byte plus 0x30C,
			// onto double-byte codes; unlisted codes pass through.
			switch ( pcode )
			{
				case (946): // サ
					baikaku = 553;break; // サ（▽）
				case (947): // ス
					baikaku = 472;break; // ス（▽）
				case (948): // セ
					baikaku = 474;break; // セ（▽）
				case (949): // ソ
					baikaku = 476;break; // ソ（▽）
				case (950): // タ
					baikaku = 478;break; // タ（▽）
				case (951): // チ
					baikaku = 480;break; // チ（▽）
				case (957): // ル
					baikaku = 473;break; // ル（▽）
				case (958): // レ
					baikaku = 475;break; // レ（▽）
				case (959): // ロ
					baikaku = 477;break; // ロ（▽）
				case (960): // ワ
					baikaku = 479;break; // ワ（▽）
				case (961): // ヲ
					baikaku = 481;break; // ヲ（▽）
				case (952): // テ
					baikaku = 538;break; // テ（▽）
				case (953): // ト
					baikaku = 540;break; // ト（▽）
				case (954): // ナ
					baikaku = 542;break; // ナ（▽）
				case (955): // イ
					baikaku = 506;break; // イ（▽）
				case (956): // ウ
					baikaku = 123;break; // シ
				case (962): // ヲ゜
					baikaku = 482;break; // ヲ（◎）
				case (963): // タ゜
					baikaku = 484;break; // タ（◎）
				case (964): // チ゜
					baikaku = 486;break; // チ（◎）
				case (965): // テ゜
					baikaku = 488;break; // テ（◎）
				case (966): // ト゜
					baikaku = 490;break; // ト（◎）
				case (967): // フ゜
					baikaku = 492;break; // フ（◎）
				case (968): // ヘ゜
					baikaku = 494;break; // ヘ（◎）
				case (969): // ホ゜
					baikaku = 496;break; // ホ（◎）	
				case (970): // ハ゜
					baikaku = 498;break; // ハ（◎）
				case (971): // ヒ゜
					baikaku = 500;break; // ヒ（◎）
				case (972): // フ゜
					baikaku = 502;break; // フ（◎）
				case (973): // ヘ゜
					baikaku = 504;break; // ヘ（◎）
				case (974): // ホ゜
					baikaku = 507;break; // ホ（◎）
				case (975): // サ゛
					baikaku = 509;break; // サ（遠）
				case (976): // ス゛
					baikaku = 511;break; // ス（遠）
				case (977): // セ゛
					baikaku = 513;break; // セ（遠）
				case (978): // ソ゛
					baikaku = 514;break; // ソ（遠）
				case (979): // ハ゛
					baikaku = 515;break; // ハ（遠）
				case (980): // ヒ゛
					baikaku = 516;break; // ヒ（遠）
				case (981): // フ゛
					baikaku = 517;break; // フ（遠）
				case (982): // ヘ゛
					baikaku = 518;break; // ヘ（遠）
				case (983): // ホ゛
					baikaku = 521;break; // ホ（遠）
				case (984): // ハ゛
					baikaku = 524;break; // ハ（遠゜）
				case (985): // ヒ゛
					baikaku = 527;break; // ヒ（遠゜）
				case (986): // フ゛
					baikaku = 530;break; // フ（遠゜）
				case (987): // ヘ゛
					baikaku = 533;break; // ヘ（遠゜）
				case (988): // ホ゛
					baikaku = 534;break; // ホ（遠゜）
				case (989): // カ゛
					baikaku = 535;break; // カ（遠）
				case (990): // キ゛
					baikaku = 536;break; // キ（遠）
				case (991): // ク゛
					baikaku = 537;break; // ク（遠）
				case (992): // ケ゛
					baikaku = 539;break; // ケ（遠）
				case (993): // コ゛
					baikaku = 541;break; // コ（遠）
				case (994): // カ゛
					baikaku = 543;break; // カ（遠）
				case (995): // キ゛
					baikaku = 544;break; // キ（遠）
				case (996): // ク゛
					baikaku = 545;break; // ク（遠）
				case (997): // ケ゛
					baikaku = 546;break; // ケ（遠）
				case (998): // コ゛
					baikaku = 547;break; // コ（遠）
				case (999): // キ゛
					baikaku = 548;break; // キ（遠゜）
				case (1000): // ヲ゛
					baikaku = 550;break; // ヲ（遠）
				case (1001): // カ゛
					baikaku = 554;break; // カ（遠）
				default:
					break;
			}
			
			// The mark offset is added even to unlisted codes; for example 950 with dakuten 1
			// gives 478 + 1 = 479.
			if ( dakuten == 1 )
				baikaku += 1;
			else if ( dakuten == 2 )
				baikaku += 2;

			return baikaku;
		}

		// バイト列をPPCの値に
		public int ToPCode() 
		{
			// Saved so that a character dropped below (space, marks under CYOUON or NAKAGURO)
			// restores the previous-character memory and pairing continues across it.
			int xpcode = mpcode;
			int xpcode1 = mpcode1;
			int xpcode2 = mpcode2;
			int pcode = -1;
			dakuten = 0;

			kmakecode = -1;

			// Control bytes return -1 except newline, which returns -2; type keeps -3 inside a
			// span.
			if ( incode[pos] < 0x20 )
			{
				if ( incode[pos] == 10 ) // 改行
				{
					pcode = -2;
					if ( type != -3 ) type = -2;
				} else {
					if ( type != -3 ) type = -1;
				}
				pos++;
			} else if ( incode[pos] < 0x80 ) { // 半角
				// Single-byte code is byte minus 0x20, so a space gives 0 and is dropped below.
				pcode = incode[pos] - 0x20;

				// "<" と">" の組は、取り出さない。
				if ( incode[pos] == 0x3c )
				{
					// '<' and '>' still return their codes 28 and 30; the -3 type, or -1 on the
					// closing '>' that returns depth to 0, is what marks them.
					if ( kknum == 0 ) type = -3;
					kknum++;
				} else if ( incode[pos] == 0x3e ) {
					kknum--;
					if ( kknum == 0 ) type = -1;
				} else if ( type != -3 )
				{
					if ( IsEisuu( pcode ) == true ) {       // 英数の場合
						type = 0;
						if ( mpcode2 != -1 )
							kmakecode = ( GetSameCode( mpcode2, 2 ) - 1 ) * 64 + ( GetSameCode( pcode, 2 ) - 1 ) + 22900 - 4100;
						mpcode2 = pcode;
					} else {
						type = 0;
                        mpcode  = -1;
						mpcode1 = -1;
						mpcode2 = -1;
					}
				}
				pos++;
			} else if ( incode[pos] < 0x85 ) { // 全角スラッシュ「／」から波ダッシュ「〜」まで区切りと思て取り出す
				if ( incode[pos+1] < 0x7f ) {
					// Trail bytes below 0x7F subtract 0x40 and the rest 0x41, skipping 0x7F so
					// trail positions run 0..187; 0x81 0x40 yields 96, which is dropped below like
					// code 0.
					pcode = (incode[pos] - 0x81)*188 + incode[pos+1] - 0x40 + 96;
				} else {
					pcode = (incode[pos] - 0x81)*188 + incode[pos+1] - 0x41 + 96;
				}
				if ( type != -3 )
				{
				if ( IsEisuu( pcode ) == true ) { // 倍角英数の場合
					type = 1;
					if ( mpcode2 != -1 ) kmakecode = ( GetSameCode(mpcode2,2)-1 )*64 + ( GetSameCode(pcode,2)-1 ) + 22900 - 4100;
					mpcode2 = pcode;
				} else if ( pcode > 470 && pcode < 558 ) { // サ行以降の倍角カナの場合
					type = 3;
					// Pair (474, 500): GetSameCode gives 473 and 495, so (1)*73 + 23 + 8200 =
					// 8296.
					if ( mpcode != -1 ) kmakecode = ( GetSameCode(mpcode,0)-472 )*73 + ( GetSameCode(pcode,0)-472 ) + 8200;
					mpcode = pcode;
				} else if ( pcode > 377 && pcode < 461 ) { // 英大小の場合
					type = 4;
					// GetSameCode with flg 1 returns its input, so this is a plain radix-72 pair
					// offset by 13600.
					if ( mpcode1 != -1 ) kmakecode = ( GetSameCode(mpcode1,1)-378 )*72 + ( GetSameCode(pcode,1)-378 ) + 13600;
					mpcode1 = pcode;
				} else {
					type = 1;
					mpcode = -1;
					mpcode1 = -1;
					mpcode2 = -1;
				}
				}
				pos += 2;
			} else if ( incode[pos] < 0x88 ) { // 「≠」から始まる時
				if ( incode[pos+1] < 0x7f ) {
					// The offset 96 is kept here but the lead base moves to 0x83, so 0x85 0x40
					// gives 2*188 + 96 = 472.
					pcode = (incode[pos] - 0x83)*188 + incode[pos+1] - 0x40 + 96;
				} else {
					pcode = (incode[pos] - 0x83)*188 + incode[pos+1] - 0x41 + 96;
				}
				if ( type != -3 )
				{
					type = 1;
					mpcode = -1;
					mpcode1 = -1;
					mpcode2 = -1;
				}
				pos += 2;
			} else if ( incode[pos] < 0x98 ) { // 「＊」から始まって、マからはじまらない時
				if ( incode[pos+1] < 0x7f ) {
					// No +96 from this lead on, so 0x88 0x40 gives 5*188 = 940.
					pcode = (incode[pos] - 0x83)*188 + incode[pos+1] - 0x40;
				} else {
					pcode = (incode[pos] - 0x83)*188 + incode[pos+1] - 0x41;
				}
				if ( type != -3 )
				{
					type = 1;
					mpcode = -1;
					mpcode1 = -1;
					mpcode2 = -1;
				}
				pos += 2;
			} else if ( incode[pos] < 0x99 ) { // マ以降の倍角カナ
				if ( incode[pos+1] < 0x7f ) {
					pcode = (incode[pos] - 0x83)*188 + incode[pos+1] - 0x40;
				} else if ( incode[pos+1] < 0x9F ) {
					pcode = (incode[pos] - 0x83)*188 + incode[pos+1] - 0x41;
				} else {
					// Under lead 0x98, trail bytes 0x9F and up take a further 0x20 off.
					pcode = (incode[pos] - 0x83)*188 + incode[pos+1] - 0x41 - 0x20;
				}
				if ( type != -3 )
				{
					type = 1;
					mpcode = -1;
					mpcode1 = -1;
					mpcode2 = -1;
				}
				pos += 2;
			} else if ( incode[pos] < 0xa0 ) { // 反転「９」以降
				if ( incode[pos+1] < 0x7f ) {
					pcode = (incode[pos] - 0x83)*188 + incode[pos+1] - 0x40 - 0x20;
				} else {
					pcode = (incode[pos] - 0x83)*188 + incode[pos+1] - 0x41 - 0x20;
				}
				if ( type != -3 )
				{
					type = 1;
					mpcode = -1;
					mpcode1 = -1;
					mpcode2 = -1;
				}
				pos += 2;
			} else if ( incode[pos] < 0xe0 ) { // 100%フォント
                // Half-width byte plus 0x30C; only this branch checks the bound before looking at
                // the next byte for a sound mark.
                pcode = incode[pos] + 0x30c;
				if ( type != -3 ) 
				{
					type = 2;
					mpcode = -1;
					mpcode1 = -1;
					mpcode2 = -1;
				}
				if ( pos+1 < incode.Length )
				{
					if ( incode[pos+1] == 0xde ) // "゛"付きカナ
					{
						dakuten = 1;
						pos += 1;
					} else if ( incode[pos+1] == 0xdf ) { // "゜"付きカナ
						dakuten = 2;
						pos += 1;
					}
				}
				pos ++;
			} else if ( incode[pos] < 0xeb ) { // 特殊文字か、県名フォントの小文字（あいうえお...）以降
				if ( incode[pos+1] < 0x7f ) {
					// 0xE0 0x40 gives 29*188 - 32 = 5420, which FromPCode maps back to 0xE0 0x40.
					pcode = (incode[pos] - 0xc3)*188 + incode[pos+1] - 0x40 - 0x20;
				} else {
					pcode = (incode[pos] - 0xc3)*188 + incode[pos+1] - 0x41 - 0x20;
				}
				if ( type != -3 )
				{
					type = 1;
					mpcode = -1;
					mpcode1 = -1;
					mpcode2 = -1;
				}
				pos += 2;
			} else if ( incode[pos] < 0xef ) { // 図形か47都道府県フォントのまるしい都～
				if ( incode[pos+1] < 0x7f ) {
					pcode = (incode[pos] - 0xc5)*188 + incode[pos+1] - 0x40 - 120;
				} else {
					pcode = (incode[pos] - 0xc5)*188 + incode[pos+1] - 0x41 - 120;
				}
				if ( type != -3 )
				{
					type = 1;
					mpcode = -1;
					mpcode1 = -1;
					mpcode2 = -1;
				}
				pos += 2;
			} else { // 47都道府県フォントの県名
				if ( incode[pos+1] < 0x7f ) {
					pcode = (incode[pos] - 0xd0)*188 + incode[pos+1] - 0x40 - 120;
				} else {
					pcode = (incode[pos] - 0xd0)*188 + incode[pos+1] - 0x41 - 120;
				}
				if ( type != -3 )
				{
					type = 1;
					mpcode = -1;
					mpcode1 = -1;
					mpcode2 = -1;
				}
				pos += 2;
			}

			// Marks end of input so the caller's loop stops.
			if ( pos == incode.Length ) pos = -1;


			// 空白と次の行の区切りを無視する。
			if ( pcode == 0 || pcode == 96 )
			{
				if ( type != -3 )
				{
					type = -1;
					mpcode = xpcode;
					mpcode1 = xpcode1;
					mpcode2 = xpcode2;
					pcode = -1;
				}
			}
				
			/*
			 * プロパティの変換
			 */
			if ( (m_npropaty & NAKAGURO) == NAKAGURO )		// 中黒を無視
			{
				// This first check only sets type -1 and keeps pcode; code 101 is removed fully
				// further down.
				if ( pcode == 940 ||  pcode == 945 || pcode == 101 )	//  中黒
				{
					type = -1;
				}
			}
			// Letters 65..90 and 348..373 move down by 32; the four listed codes become 13 with
			// type 0, which CYOUON then drops if it is also set.
			if ( (m_npropaty & OOMOJI) == OOMOJI )			// 大文字として取り出す
			{
				if ( pcode > 64 && pcode < 91 ) pcode -= 32;
				else if ( pcode > 347 && pcode < 374 ) pcode -= 32;
				else if ( pcode == 123 || pcode == 124 || pcode == 125 || pcode == 156 )
				{
					pcode = 13;			// ○
					type = 0;
				}
			}
			// Runs after OOMOJI, so a lowercase single-byte letter goes 65 → 33 → 316. Converted
			// half-width kana are reclassed as type 4 and stored in mpcode.
			if ( (m_npropaty & BAIKAKU) == BAIKAKU )		// 倍角文字と半角カタカナを区別しない
			{
				if ( type == 2 )
				{
					mpcode = pcode = CnvBaikaku( pcode, dakuten );
					type = 4;
				} else if ( type == 0 )
				{
					mpcode = pcode = CnvBaikaku( pcode );
				}
			}
			// Runs after BAIKAKU, so converted half-width kana are folded too: 950 with no mark
			// gives 478 then 479. Codes 556 and 557 become 482 and 488.
			if ( (m_npropaty & YOUON) == YOUON )			// 幼音と促音を区別しない
			{
				switch ( pcode )
				{
					case 472:
					case 474:
					case 476:
					case 478:
					case 480:
					case 506:
						mpcode = pcode = pcode + 1; break;
					case 538:
						mpcode = pcode = pcode + 1; break;
					case 540:
						mpcode = pcode = pcode + 1; break;
					case 542:
						mpcode = pcode = pcode + 1; break;
					case 549:
						mpcode = pcode = pcode + 1; break;
					case 556:
						mpcode = pcode = pcode - 74; break;
					case 557:
						mpcode = pcode = pcode - 69; break;
				}
			}
			if ( (m_npropaty & CYOUON) == CYOUON )			// 訂正を無視
			{
				// Drops these codes entirely and restores the saved memory, as for spaces.
				if ( pcode == 13 || pcode == 123 || pcode == 124 || pcode == 125 || pcode == 156 )
				{
					type = -1;
					mpcode = xpcode;
					mpcode1 = xpcode1;
					mpcode2 = xpcode2;
					pcode = -1;
				}
			}
			if ( (m_npropaty & NAKAGURO) == NAKAGURO && pcode == 101 )		// 中黒
			{
				type = -1;
				mpcode = xpcode;
				mpcode1 = xpcode1;
				mpcode2 = xpcode2;
				pcode = -1;
			}

			// Returns -1 for dropped or control characters, -2 for newline, otherwise the code.
			return pcode;
		}

		public string FromPCode( int pcode )
		{
			string dmsg = "";
			byte[] rb = null;
			// Codes below 96 become one byte, code + 0x20, reversing the single-byte branch of
			// ToPCode.
			if ( pcode < 96 )		// 半角記号（英数を含む64文字）
			{
				rb = new byte[1];
				rb[0] = (byte)(pcode + 0x20);
			} else {
				// Inverse of lead 0x81 with offset 96: 284 gives n 1, m 0, so bytes 0x82 0x40.
				// Positions under 63 map to 0x40..0x7E and the rest skip 0x7F.
				if ( pcode < 848 )	// 32 - 127, 33 - 381, 1 - 219
				{
					rb = new byte[2];
					int n = (pcode-96)/188;
					int m = (pcode-96)%188;
					rb[0] = (byte)(0x81+n);
					if ( m < 63 )
					{
						rb[1] = (byte)(0x40+m);
					} else {
						rb[1] = (byte)(0x41+m);
					}
				} else if ( pcode < 940 )
				{
					rb = new byte[2];
					int n = (pcode-96)/188;
					int m = (pcode-96)%188;
					rb[0] = (byte)(0x83+n);
					if ( m < 63 )
					{
						rb[1] = (byte)(0x40+m);
					} else {
						rb[1] = (byte)(0x41+m);
					}
				} else if ( pcode < 1004 ) // 半角カタカナ (121 - 184)
				{
				rb = new byte[1];
                rb[0] = (byte)(pcode - 0x30c);
				} else if ( pcode < 4010 ) // 倍角 33-58, 65-90, 347-372
				{
					rb = new byte[2];
					int n = pcode/188;
					int m = pcode%188;
					rb[0] = (byte)(0x83+n);
					if ( m < 63 )
					{
						rb[1] = (byte)(0x40+m);
					} else {
						rb[1] = (byte)(0x41+m);
					}
				} else if ( pcode < 5420 ) // 倍角 ひらがな,カタカナ等 (48 - 127, 33 - 381, 1 - 20)
				{
					rb = new byte[2];
					int n = (pcode+32)/188;
					int m = (pcode+32)%188;
					rb[0] = (byte)(0x83+n);
					if ( m < 63 )
					{
						rb[1] = (byte)(0x40+m);
					} else {
						rb[1] = (byte)(0x41+m);
					}
				} else if ( pcode < 7400 ) // 倍角 記号（あ、い、ABC・・・）(48 - 127, 33 - 381, 1 - 43)
				{
					rb = new byte[2];
					int n = (pcode+32)/188;
					int m = (pcode+32)%188;
					rb[0] = (byte)(0xc3+n);
					if ( m < 63 )
					{
						rb[1] = (byte)(0x40+m);
					} else {
						rb[1] = (byte)(0x41+m);
					}
				} else if ( pcode < 7762 ) // 47フォント（県名）(120 - 187, 33 - 381, 1 - 10)
				{
					rb = new byte[2];
					int n = (pcode+120)/188;
					int m = (pcode+120)%188;
					rb[0] = (byte)(0xc5+n);
					if ( m < 63 )
					{
						rb[1] = (byte)(0x40+m);
					} else {
						rb[1] = (byte)(0x41+m);
					}
				} else if ( pcode < 8200 ) // 47フォント（都道府県名）(120 - 187, 33 - 381, 1 - 41)
				{
					rb = new byte[2];
					int n = (pcode+120)/188;
					int m = (pcode+120)%188;
					rb[0] = (byte)(0xd0+n);
					if ( m < 63 )
					{
						rb[1] = (byte)(0x40+m);
					} else {
						rb[1] = (byte)(0x41+m);
					}
				} else {
					dmsg = "";
					return dmsg;
				}
			}

			if ( rb != null )
			{
				dmsg = enc.GetString ( rb );
			}

			return dmsg;
		}

		// プラス方向の逆ハッシュ make
		public int makehash( int pcode, int pcode1, int pcode2, int pcode3, int pcode4, int pcode5, int pcode6, int hssu, int hcnt ) 
		{
			// Reads the first hcnt of the seven codes as base-hssu digits, first most significant;
			// any negative digit returns -1. hcnt must be at most 7. Example: (3, 5), base 7, two
			// digits gives 3*7 + 5 = 26.
			int n = 0;
			int[] rb = new int[7];
			rb[0] = pcode;
			rb[1] = pcode1;
			rb[2] = pcode2;
			rb[3] = pcode3;
			rb[4] = pcode4;
			rb[5] = pcode5;
			rb[6] = pcode6;
		
			for ( int i = 0; i < hcnt; i++ )
			{
				if ( rb[i] > -1 )
					n = n * hssu + rb[i];
				else
					return -1;
			}
			return n % zbase;
		}

		// 逆ハッシュ再計算 make
		public int makeinvhash( int pcode, int pcode1, int pcode2, int pcode3, int pcode4, int pcode5, int pcode6, int hssu, int hcnt )
		{
			// Same as makehash but pcode is the least significant digit: (3, 5), base 7, two
			// digits gives 5*7 + 3 = 38. For hcnt outside 2..7 the array stays zero.
			int n = 0;
			int[] rb = new int[hcnt];
			if ( hcnt == 2 )
			{
				rb[1] = pcode;
				rb[0] = pcode1;
			} else if ( hcnt == 3 )
			{
				rb[2] = pcode;
				rb[1] = pcode1;
				rb[0] = pcode2;
			} else if ( hcnt == 4 )
			{
				rb[3] = pcode;
				rb[2] = pcode1;
				rb[1] = pcode2;
				rb[0] = pcode3;
			} else if ( hcnt == 5 )
			{
				rb[4] = pcode;
				rb[3] = pcode1;
				rb[2] = pcode2;
				rb[1] = pcode3;
				rb[0] = pcode4;
			} else if ( hcnt == 6 )
			{
				rb[5] = pcode;
				rb[4] = pcode1;
				rb[3] = pcode2;
				rb[2] = pcode3;
				rb[1] = pcode4;
				rb[0] = pcode5;
			} else if ( hcnt == 7 )
			{
				rb[6] = pcode;
				rb[5] = pcode1;
				rb[4] = pcode2;
				rb[3] = pcode3;
				rb[2] = pcode4;
				rb[1] = pcode5;
				rb[0] = pcode6;
			}
		
			for ( int i = 0; i < hcnt; i++ )
			{
				if ( rb[i] > -1 )
					n = n * hssu + rb[i];
				else
					return -1;
			}
			return n % zbase;
		}

		// 組み合わせハッシュ
		public int MakeJPCode( int pcode, int pcode1, int pcode2, int pcode3, int pcode4, int pcode5, int pcode6, int flg ) 
		{
			// Local value only; the kmakecode field is not changed. An unlisted flg returns -1.
			int kmakecode = -1;
			switch ( flg )
			{
				// flg == 0 の場合はプラス、-1の場合はマイナス方向のハッシュ
				case(0): // 逆ハッシュ作成（２文字）// プラス
					kmakecode = makehash(   pcode,  pcode1,  pcode2,  pcode3,  pcode4,  pcode5,  pcode6, 7, 2 );
					break;
				case(1): // 逆ハッシュ作成（２文字）// マイナス
					kmakecode = makehash(   pcode,  pcode1,  pcode2,  pcode3,  pcode4,  pcode5,  pcode6, 11, 2 );
					break;
				case(2): // 逆ハッシュ再計算（２文字）
					kmakecode = makeinvhash(  pcode,  pcode1,  pcode2,  pcode3,  pcode4,  pcode5,  pcode6, 17, 2 );
					break;
				case(3): // 逆ハッシュ再計算（３文字）
					kmakecode = makeinvhash(  pcode,  pcode1,  pcode2,  pcode3,  pcode4,  pcode5,  pcode6, 7, 3 );
					break;
				case(4): // 逆ハッシュ再計算（３文字）
					kmakecode = makeinvhash(  pcode,  pcode1,  pcode2,  pcode3,  pcode4,  pcode5,  pcode6, 13, 3 );
					break;
				case(5): // 逆ハッシュ再計算（３文字）
					kmakecode = makeinvhash(  pcode,  pcode1,  pcode2,  pcode3,  pcode4,  pcode5,  pcode6, 5, 3 );
					break;
				case(6): // 逆ハッシュ計算（２文字）
					kmakecode = makehash(   pcode,  pcode1,  pcode2,  pcode3,  pcode4,  pcode5,  pcode6, 3, 2 );
					break;
				case(7): // 逆ハッシュ計算（５文字）
					kmakecode = makehash(   pcode,  pcode1,  pcode2,  pcode3,  pcode4,  pcode5,  pcode6, 17, 5 );
					break;
				case(8): // 逆ハッシュ再計算（５文字）
					kmakecode = makeinvhash(  pcode,  pcode1,  pcode2,  pcode3,  pcode4,  pcode5,  pcode6, 7, 5 );
					break;
				case(9): // 逆ハッシュ再計算（５文字）
					kmakecode = makeinvhash(  pcode,  pcode1,  pcode2,  pcode3,  pcode4,  pcode5,  pcode6, 17, 5 );
					break;
				case(10): // 逆ハッシュハッシュ計算（３文字）
					kmakecode = makehash(   pcode,  pcode1,  pcode2,  pcode3,  pcode4,  pcode5,  pcode6, 7, 3 );
					break;
				case(11): // 逆ハッシュハッシュ計算（５文字）
					kmakecode = makehash(   pcode,  pcode1,  pcode2,  pcode3,  pcode4,  pcode5,  pcode6, 7, 5 );
					break;
				case(12): // 逆ハッシュ作成（２文字）
					kmakecode = makehash(   pcode,  pcode1,  pcode2,  pcode3,  pcode4,  pcode5,  pcode6, 37, 2 );
					break;
				case(13): // 逆ハッシュ作成（４文字）
					kmakecode = makehash(   pcode,  pcode1,  pcode2,  pcode3,  pcode4,  pcode5,  pcode6, 13, 4 );
					break;
				case(14): // 逆ハッシュ再計算（２文字）
					kmakecode = makeinvhash(  pcode,  pcode1,  pcode2,  pcode3,  pcode4,  pcode5,  pcode6, 13, 2 );
					break;
				case(15): // 逆ハッシュ再計算（３文字）
					kmakecode = makeinvhash(  pcode,  pcode1,  pcode2,  pcode3,  pcode4,  pcode5,  pcode6, 11, 3 );
					break;
				case(16): // 逆ハッシュ作成（４文字）
					// Uses every other argument, pcode, pcode2, pcode4 and pcode6, as four base-17
					// digits.
					kmakecode = makehash( pcode, pcode2, pcode4, pcode6,  -1,  -1,  -1, 17, 4 );
					break;
				case(17): // 逆ハッシュ再計算（２文字）
					// Only pcode and pcode2 count here, with pcode2 as the high digit.
					kmakecode = makeinvhash( pcode, pcode2, pcode4, pcode6,  -1,  -1,  -1, 17, 2 );
					break;
			}
			return kmakecode;
		}

		/*
		 *  40クロの属性のメモ ( 16進数で表現 )
		 * 
		 * NAKAGURO    = 0x00001
		 * YOUON       = 0x00002
		 * CYOUON      = 0x00004
		 * BAIKAKU     = 0x00008
		 * OOMOJI      = 0x00010
		 */
	}
}
