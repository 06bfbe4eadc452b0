/*
 * Evaluates arithmetic expressions given as strings and returns the result as a double's string
 * form. mCalc first collapses each parenthesised group by evaluating it recursively and
 * substituting the result, then splits the rest at + and - and hands each term to mCalcSub, which
 * folds *, / and % strictly left to right. DivCount is a separate helper that halves a count until
 * it fits under a limit.
 */
using System;

namespace valroVex
{
	public class CalcUtil
	{
		/// <summary>
		/// 文字列式の計算
		/// </summary>
		/// <param name="siki">文字列式</param>
		/// <returns>計算結果(double型の文字列)</returns>
		public string mCalcSub(string siki)
		{
			string strItem="";
			int cmp,targ,haitta;

			double dSum = 0;
			int nextSym = 0;

			cmp = 0;
			haitta = 0;
			while(haitta==0)
			{
				targ = siki.IndexOfAny(("*/%").ToCharArray(),cmp);
				// 掛け算/割り算/割り算余りが無いときは終了 
				if (targ == -1)
				{
					strItem = (string)siki.Substring(cmp);
					haitta = 1;
				}
				else // 掛け算/割り算/割り算余りがあったとき 
				{
					strItem = (string)siki.Substring(cmp, targ - cmp);
					cmp = targ + 1;
				}
				if (nextSym == 0)
					dSum = System.Convert.ToDouble(strItem);
				else if (nextSym == 1)
				{
					dSum = dSum * System.Convert.ToDouble(strItem); // 掛け算 
				}
				else if (nextSym == 2)
				{
					dSum = dSum / System.Convert.ToDouble(strItem); // 割り算 
				}
				else if (nextSym == 3)
				{
					dSum = dSum / System.Convert.ToDouble(strItem);
					dSum = Math.Floor(dSum);
				}
				// The operator found here applies to the next term, so it is recorded only after
				// the current term is folded in.
				if (targ != -1)
				{
					if (siki[targ] == '*')
						nextSym = 1;
					else if (siki[targ] == '/')
						nextSym = 2;
					else if (siki[targ] == '%')
						nextSym = 3;
				}
			}
			return dSum.ToString();
		}

		/// <summary>
		/// 式を計算
		/// </summary>
		/// <param name="siki">式</param>
		/// <returns>計算結果(double型の文字列)</returns>
		public string mCalc(string siki)
		{
			string item = "";
			int offset, cmp;
			string sItem = "";

			int chk = 0;
			while (chk == 0)
			{
				offset = siki.IndexOf("(", 0);
				// 「(」があったとき
				if (offset > -1)
				{
					// The returned value is used as the index of the matching ")" for the "(" at
					// offset.
					cmp = global::quaneTro.StringUtil.GetTojiKakko(siki, offset + 1);
					item = siki.Substring(offset + 1, cmp - offset - 1);
					sItem = mCalc(item); // 括弧内をさらに再帰呼び出し 
					// Replace swaps every identical "(item)" text at once, and the loop repeats
					// until no "(" remains.
					siki = siki.Replace("(" + item + ")", sItem);
				}
				else
				{
					chk = 1; // 括弧が無いときは、ループを抜ける
				}
			}

			double dSum = 0;
			int nextSym = 0;

			cmp = 0;
			chk = 0;
			while (chk == 0)
			{
				offset = siki.IndexOfAny(("+-").ToCharArray(),cmp);
				// A sign right after *, / or % belongs to the following number, so "3*-2" stays
				// one term for mCalcSub.
				while (offset > 0 && ("*/%").IndexOf(siki[offset - 1]) > -1)
					offset = siki.IndexOfAny(("+-").ToCharArray(), offset + 1);
				if (offset > -1)  // ある時 
				{ 
					item = siki.Substring(cmp, offset - cmp);
					// An empty term comes from a leading sign or from two signs in a row, and it
					// is not added to the sum.
					if (item == "")
					{ 
						sItem = ""; 
					}
					else
					{
						sItem = mCalcSub(item);
					}
					cmp = offset + 1;
				}
				else  // + はない時 
				{ 
					item = siki.Substring(cmp);
					if (item == "")
					{ 
						sItem = ""; 
					}
					else
					{
						sItem = mCalcSub(item);
					}
					chk = 1;
				}
				if (sItem != "")
				{
					if (nextSym == 0)
						dSum = System.Convert.ToDouble(sItem);
					else if (nextSym == 1)
						dSum = dSum + System.Convert.ToDouble(sItem);
					else if (nextSym == 2)
						dSum = dSum - System.Convert.ToDouble(sItem);
					// Once a term is added, the operator is cleared so that the next sign sets it
					// afresh.
					nextSym = -1; // 2回目以降は必要ない 
				}
				// Consecutive signs combine because empty terms leave nextSym untouched. For
				// example, "5--3" becomes 5 + 3 = 8, and a leading "-" turns the first term
				// negative.
				if (offset != -1)
				{
					if (siki[offset] == '+')
					{
						if (nextSym != 2)
							nextSym = 1;
					}
					else if (nextSym == 2)
					{
						nextSym = 1;
					}
					else
					{
						nextSym = 2;
					}
				}
			}
			return dSum.ToString();
		}

		public class DivCount
		{
			public int inc, dv = 1, dno = -1;
			/// <summary>
			/// Halves inc (rounding up) and doubles dv until inc &lt; max*2. For example, with
			/// count 10 and max 2, inc goes 10, 5, 3 and dv ends at 4.
			/// </summary>
			public DivCount(int count, int max)
			{
				inc = count;
				int chk = 0;
				while (chk == 0)
				{
					if (inc >= (max * 2))
					{
						inc = (inc + 1) / 2;
						dv = dv * 2;
					}
					else
						chk = 1;
				}
			}
		}
	}
}
