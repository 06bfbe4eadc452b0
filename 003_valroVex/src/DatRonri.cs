/*
 * Turns a search string into a logic expression over numbered operands. The constructor normalises
 * the text and turns operators into tab (or) and newline (and) marks, then walks it one character
 * at a time. Ordinary characters collect in kss; each operator or parenthesis calls AddKenDat.
 * AddKenDat moves the pending operand into rpar, writes its number into ronri and then writes the
 * operator. For example, "a and (b or c)" yields ronri "0*(1+2)" and rpar [a, b, c].
 */
using System;
using System.Collections;

namespace valroVex
{
	public class DatRonri
	{
        /// <summary>
        /// Expression built from operand numbers, with "+" for or, "*" for and, and the parentheses
        /// kept as they are.
        /// </summary>
        public string ronri = "";
        /// <summary>
        /// Operand texts in order of appearance, so the number N in ronri refers to rpar[N].
        /// </summary>
        public ArrayList rpar = new ArrayList();
        /// <summary>
        /// Characters of the operand still being read, and not yet numbered.
        /// </summary>
        private string kss = "";
		public int m_error;
        /// <summary>
        /// Next operand number, which also equals the number of operands stored so far.
        /// </summary>
        public int kno = 0;
        /// <summary>
        /// Flushes any pending operand before it emits the symbol, so an operand's number always
        /// comes before the operator that ends it. Any other character, such as the '\0' sent at
        /// the end, only flushes. An empty kss adds nothing, so "(" right after an operator creates
        /// no operand.
        /// </summary>
        public void AddKenDat(char ss)
        {
            if (kss != "")
            {
                rpar.Add(kss);
                ronri += kno.ToString();
                kno++;
                kss = "";
            }
            if (ss == '\t')
                ronri += "+";
            else if (ss == '\n')
                ronri += "*";
            else if (ss == '(')
                ronri += "(";
            else if (ss == ')')
                ronri += ")";
        }

        /// <summary>
        /// Each pass turns pairs of spaces into one, so a run shrinks step by step until none is
        /// left. For example, five spaces become three, then two, then one.
        /// </summary>
        public String RemoveDoubleBlank(string dat)
        {
            int eflg = 0;
            while (eflg == 0)
            {
                if (dat.IndexOf("  ") > -1)
                {
                    dat = dat.Replace("  ", " ");
                }
                else
                {
                    eflg = 1;
                }
            }
            return dat;
        }

		public DatRonri( string dat)
		{
            dat = RemoveDoubleBlank(dat);
            // When "and" or "or" appear as words, only they separate operands and single spaces
            // stay inside operand text. Otherwise every single space counts as an or.
            if(dat.IndexOf(" and ") > -1 || dat.IndexOf(" or ") > -1)
            {
                dat = dat.Replace(" and ", "\n");
                dat = dat.Replace(" or ", "\t");
            }
            else
            {
                dat = dat.Replace(" ", "\t");
            }
			char[] cs = dat.ToCharArray();

            // The fields are reset before the parse, so ronri, rpar numbering and kno start from
            // zero.
            ronri = "";
            kss = "";
            kno = 0;

            for (int i = 0; i < cs.Length; i++)
            {
                if (cs[i] == '\t')
                {
                    AddKenDat(cs[i]);
                }
                else if (cs[i] == '\n')
                {
                    AddKenDat(cs[i]);
                }
                else if (cs[i] == '(')
                {
                    AddKenDat(cs[i]);
                }
                else if (cs[i] == ')')
                {
                    AddKenDat(cs[i]);
                }
                else
                {
                    kss = kss + cs[i];
                }
            }
            // A sentinel that only flushes the last operand, because the text usually ends without
            // an operator.
            AddKenDat('\0');
		}
	}
}
