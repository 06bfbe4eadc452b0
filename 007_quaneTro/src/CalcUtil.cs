/*
 * Evaluates arithmetic expressions held as strings and returns the result as a double's string
 * form. mCalc first evaluates each bracketed group recursively and splices the result back into
 * the text. It then splits the flat text on + and - and hands each term to mCalcSub, which applies
 * *, / and % strictly left to right. DivCount is a separate helper that halves a count until it is
 * below twice a limit, tracking the matching power-of-two divisor.
 */
using System;


namespace quaneTro
{
    public class CalcUtil
    {
        /// <summary>
        /// There is no precedence inside a term. tnao holds the operator read before the current
        /// operand: 0 loads the first number, 1 multiplies, 2 divides, and 3 divides and then
        /// floors. Example: "7%2*3" gives 7, then floor(7/2)=3, then 9.
        /// </summary>
        public string mCalcSub(string siki)
        {
            string ret = "";
            int idx;
            int ptr;

            double wd = 0;
            int tnao = 0;


            for (ptr = 0; ptr != -1;)
            {
                idx = siki.IndexOfAny("*/%".ToCharArray(), ptr);
                if (idx == -1)
                {
                    ret = siki.Substring(ptr);
                    ptr = -1;
                }
                else
                {
                    ret = siki.Substring(ptr, idx - ptr);
                    ptr = idx + 1;
                }
                if (tnao == 0)
                {
                    wd = Convert.ToDouble(ret);
                }
                else if (tnao == 1)
                {
                    wd = wd * Convert.ToDouble(ret);
                }
                else if (tnao == 2)
                {
                    wd = wd / Convert.ToDouble(ret);
                }
                else if (tnao == 3)
                {
                    wd = wd / Convert.ToDouble(ret);
                    wd = Math.Floor(wd);
                }

                // The operator found here applies to the next operand, so it is recorded only
                // after the current operand has been used.
                if (idx != -1)
                {
                    if (siki[idx] == '*')
                    {
                        tnao = 1;
                    }
                    else if (siki[idx] == '/')
                    {
                        tnao = 2;
                    }
                    else if (siki[idx] == '%')
                    {
                        tnao = 3;
                    }
                }
            }
            return wd.ToString();

        }

        /// <summary>
        /// Bracket groups are replaced by their recursively computed value before the +/- pass.
        /// Example: "3-(-2)" becomes "3--2", which the sign logic below turns into 3+2=5.
        /// </summary>
        public string mCalc(string siki)
        {
            string ret = "";
            int idx;
            int ptr;

            int flg=0 ;
            int eidx;
            string ktmp="";

            while (flg == 0)
            {
                idx = siki.IndexOf("(", 0);
                
                if  (idx > -1)
                {
                    
                    // GetTojiKakko is used as giving the index of the matching closing bracket.
                    // Replace swaps every identical copy of the group at once.
                    eidx = StringUtil.GetTojiKakko(siki, idx+1);
                    ktmp = siki.Substring(idx + 1, eidx - idx-1);
                    ret = mCalc(ktmp);

                    siki = siki.Replace("(" +  ktmp + ")", ret );

                }
                else
                {
                    flg = 1;
                }
            }
            double wd = 0;
            
            int tnao = 0;
            for (ptr = 0; ptr != -1; )
            {
                idx = siki.IndexOfAny("+-".ToCharArray(), ptr);
                // A sign directly after *, / or % belongs to the following number, as in "2*-3".
                // The search moves past it so the sign stays inside the term for mCalcSub.
                while (idx > 0 && "*/%".IndexOf(siki[idx - 1]) > -1)
                {
                    idx = siki.IndexOfAny("+-".ToCharArray(), idx + 1);
                }
                if (idx > -1)
                {
                    ktmp = siki.Substring(ptr, idx - ptr);

                    // An empty term comes from a leading sign or two signs in a row. It adds
                    // nothing, but the sign after it still updates tnao.
                    if (ktmp == "")
                    {
                        ret = "";
                    }
                    else
                    {
                        ret = mCalcSub(ktmp);
                    }

                    ptr = idx + 1;


                }
                else
                {
                    ktmp = siki.Substring(ptr);
                    if (ktmp == "")
                    {
                        ret = "";
                    }
                    else
                    {
                        ret = mCalcSub(ktmp);
                    }
                    ptr = -1;
                }
                if (ret != "")
                {
                    if (tnao == 0)
                    {
                        wd = Convert.ToDouble(ret);
                    }
                    else if (tnao == 1)
                    {
                        wd += Convert.ToDouble(ret);
                    }
                    else  if (tnao == 2)
                    {
                        wd -= Convert.ToDouble(ret);
                    }

                    tnao = -1;

                }

                // Signs combine: '+' keeps a pending minus and '-' flips it. So "5--3" reads the
                // first '-' as subtract and the second flips it to add, giving 8. A leading '-'
                // leaves wd at 0 and subtracts the first term.
                if (idx != -1)
                {
                    if (siki[idx] == '+')
                    {
                        if (tnao != 2)
                        {
                            tnao = 1;
                        }
                    }
                    else
                    {
                        if (tnao == 2)
                        {
                            tnao = 1;
                        }
                        else
                        {
                            tnao = 2;
                        }
                    }
                }
            }
            return wd.ToString();
        }
        public class DivCount
        {
            /// <summary>
            /// Halves inc (rounding up) and doubles dv until inc is below twice max, so inc*dv
            /// stays at least count. Example: count 1000, max 300: 1000 is not below 600, so inc
            /// becomes 500 and dv 2; 500 &lt; 600 stops.
            /// </summary>
            public DivCount(int count,int max)
            {
                inc = count;
                int flg = 0;

				while (flg == 0)
				{
                    if (inc < max * 2)
					{
						flg = 1;
					}
					else
					{
						inc = (inc + 1) / 2 ;
						dv *= 2 ;
					}
				}
            
            }
            public int inc = 0;
            public int dv = 1;		// 割る数　絵の所
            public int dno = -1;
        }
    }
}
