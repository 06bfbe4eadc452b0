/*
 * Evaluates a logical expression over numbered operands but leaves the actual combining to
 * subscribers of CalcAnd, CalcOr and CalcNot. Callers register operands with SetObject, set the
 * expression through the constructor or SetRonri, then call GoCalc. Terms are integer keys into
 * ht, '*' or '&' means AND, '+' means OR, a leading 'n' means NOT, and parentheses group.
 * CalcKenItem resolves groups recursively and splits the rest into AND chains joined by '+'.
 * CalcKenItemSub folds each chain, and every intermediate result is written into ht under keys
 * above maxno.
 */
using System;
using System.Collections;

namespace quaneTro
{

    public class myCalcRonri
    {
        public delegate void myCalcRonriCalcAnd(object obj1, object obj2);
        private myCalcRonri.myCalcRonriCalcAnd myCalcRonri_CalcAndEvent;
        /// <summary>
        /// add and remove retry CompareExchange until no other thread has changed the delegate
        /// between the read and the swap, so concurrent subscriptions are not lost.
        /// </summary>
        public event myCalcRonri.myCalcRonriCalcAnd CalcAnd
        {
            add
            {
                myCalcRonri.myCalcRonriCalcAnd myCalcRonriCalcAnd = this.myCalcRonri_CalcAndEvent;
                myCalcRonri.myCalcRonriCalcAnd myCalcRonriCalcAnd2;
                do
                {
                    myCalcRonriCalcAnd2 = myCalcRonriCalcAnd;
                    myCalcRonriCalcAnd = System.Threading.Interlocked.CompareExchange<myCalcRonri.myCalcRonriCalcAnd>(ref this.myCalcRonri_CalcAndEvent, (myCalcRonriCalcAnd2 + value), myCalcRonriCalcAnd);
                }
                while (myCalcRonriCalcAnd != myCalcRonriCalcAnd2);
            }
            remove
            {
                myCalcRonri.myCalcRonriCalcAnd myCalcRonriCalcAnd = this.myCalcRonri_CalcAndEvent;
                myCalcRonri.myCalcRonriCalcAnd myCalcRonriCalcAnd2;
                do
                {
                    myCalcRonriCalcAnd2 = myCalcRonriCalcAnd;
                    myCalcRonriCalcAnd = System.Threading.Interlocked.CompareExchange<myCalcRonri.myCalcRonriCalcAnd>(ref this.myCalcRonri_CalcAndEvent, (myCalcRonriCalcAnd2 - value), myCalcRonriCalcAnd);
                }
                while (myCalcRonriCalcAnd != myCalcRonriCalcAnd2);
            }
        }
        public delegate void myCalcRonriCalcOr(object obj1, object obj2);
        private myCalcRonri.myCalcRonriCalcAnd myCalcRonri_CalcOrEvent;
        public event myCalcRonri.myCalcRonriCalcAnd CalcOr
        {
            add
            {
                myCalcRonri.myCalcRonriCalcAnd myCalcRonriCalcAnd = this.myCalcRonri_CalcOrEvent;
                myCalcRonri.myCalcRonriCalcAnd myCalcRonriCalcAnd2;
                do
                {
                    myCalcRonriCalcAnd2 = myCalcRonriCalcAnd;
                    myCalcRonriCalcAnd = System.Threading.Interlocked.CompareExchange<myCalcRonri.myCalcRonriCalcAnd>(ref this.myCalcRonri_CalcOrEvent, (myCalcRonriCalcAnd2 + value), myCalcRonriCalcAnd);
                }
                while (myCalcRonriCalcAnd != myCalcRonriCalcAnd2);
            }
            remove
            {
                myCalcRonri.myCalcRonriCalcAnd myCalcRonriCalcAnd = this.myCalcRonri_CalcOrEvent;
                myCalcRonri.myCalcRonriCalcAnd myCalcRonriCalcAnd2;
                do
                {
                    myCalcRonriCalcAnd2 = myCalcRonriCalcAnd;
                    myCalcRonriCalcAnd = System.Threading.Interlocked.CompareExchange<myCalcRonri.myCalcRonriCalcAnd>(ref this.myCalcRonri_CalcOrEvent, (myCalcRonriCalcAnd2 - value), myCalcRonriCalcAnd);
                }
                while (myCalcRonriCalcAnd != myCalcRonriCalcAnd2);
            }
        }
        /// <summary>
        /// Not handlers also receive Total exactly as it is, which is null unless a caller has
        /// assigned it.
        /// </summary>
        public delegate void myCalcRonriCalcNot(object obj1, int[] total);
        private myCalcRonri.myCalcRonriCalcNot myCalcRonri_CalcNotEvent;
        public event myCalcRonri.myCalcRonriCalcNot CalcNot
        {
            add
            {
                myCalcRonri.myCalcRonriCalcNot myCalcRonriCalcNot = this.myCalcRonri_CalcNotEvent;
                myCalcRonri.myCalcRonriCalcNot myCalcRonriCalcNot2;
                do
                {
                    myCalcRonriCalcNot2 = myCalcRonriCalcNot;
                    myCalcRonriCalcNot = System.Threading.Interlocked.CompareExchange<myCalcRonri.myCalcRonriCalcNot>(ref this.myCalcRonri_CalcNotEvent, (myCalcRonriCalcNot2 + value), myCalcRonriCalcNot);
                }
                while (myCalcRonriCalcNot != myCalcRonriCalcNot2);
            }
            remove
            {
                myCalcRonri.myCalcRonriCalcNot myCalcRonriCalcNot = this.myCalcRonri_CalcNotEvent;
                myCalcRonri.myCalcRonriCalcNot myCalcRonriCalcNot2;
                do
                {
                    myCalcRonriCalcNot2 = myCalcRonriCalcNot;
                    myCalcRonriCalcNot = System.Threading.Interlocked.CompareExchange<myCalcRonri.myCalcRonriCalcNot>(ref this.myCalcRonri_CalcNotEvent, (myCalcRonriCalcNot2 - value), myCalcRonriCalcNot);
                }
                while (myCalcRonriCalcNot != myCalcRonriCalcNot2);
            }
        }
        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        private void myCalcRonri_CalcAnd(object obj1, object obj2)
        {
            if (this.myCalcRonri_CalcAndEvent != null)
            {
                this.myCalcRonri_CalcAndEvent(obj1, obj2);
            }
        }
        private void myCalcRonri_CalcOr(object obj1, object obj2)
        {
            if (this.myCalcRonri_CalcOrEvent != null)
            {
                this.myCalcRonri_CalcOrEvent(obj1, obj2);
            }
        }
        private void myCalcRonri_CalcNot(object obj1)
        {
            if (this.myCalcRonri_CalcNotEvent != null)
            {
                this.myCalcRonri_CalcNotEvent(obj1, this.Total);
            }
        }
        public string Ronri = "";
        /// <summary>
        /// Operand table keyed by int; GoCalc also stores intermediate results here, so after a run
        /// it holds keys above maxno as well.
        /// </summary>
        public Hashtable ht = new Hashtable();
        public ArrayList Sikis = new ArrayList();
        /// <summary>
        /// Highest key given to SetObject; GoCalc starts its temporary keys at maxno+1 so that they
        /// never overwrite a registered operand.
        /// </summary>
        public int maxno = -1;
        public int[] Total = null;
        public myCalcRonri()
        {
        }
        public myCalcRonri(string ronri)
        {
            this.Ronri = ronri;
        }
        /// <summary>
        /// Replaces ht with a new table, so operands must be registered again after this call.
        /// </summary>
        public void SetRonri(string ronri)
        {
            this.Ronri = ronri;
            this.ht = new Hashtable();
            this.Sikis.Clear();
            this.maxno = -1;
        }
        /// <summary>
        /// A term such as 'x' makes Convert.ToInt32 throw FormatException; an unregistered key
        /// yields null, because Hashtable returns null for absent keys.
        /// </summary>
        private object GetPPKenItem(string msg, Hashtable pp, ref bool not)
        {
            if (msg.StartsWith("n"))
            {
                not = true;
                msg = msg.Substring(1);
            }
            else
            {
                not = false;
            }
            int num = System.Convert.ToInt32(msg);
            return pp[num];
        }
        /// <summary>
        /// Folds a chain that uses one operator: '*' when flg is 0, '+' when flg is 1. num is the
        /// operator seen so far (-1 none, 1 AND, 2 OR). The first term becomes obj, each later term
        /// obj2, and the handler is called with (obj, obj2). obj is returned, so the result is
        /// whatever the handler left in it. Example: '3*n4*5' gives NOT(pp[4]), AND(pp[3],pp[4]),
        /// AND(pp[3],pp[5]) and returns pp[3].
        /// </summary>
        private object CalcKenItemSub(string ronri, Hashtable pp, int np, int flg)
        {
            object obj = null;
            object obj2 = null;
            string msg;
            string b = "*";
            if (flg == 1)
            {
                b = "+";
            }
            int num = -1;
            int i = 0;

            while (i != -1)
            {
                int num2 = ronri.IndexOfAny(b.ToCharArray(), i);
                if (num2 > -1)
                {
                    // Skips the empty piece left by a leading or doubled operator; that operator
                    // is then not recorded.
                    if (num2 > i)
                    {
                        msg = ronri.Substring(i, num2 - i);
                        bool flag;
                        if (num == -1)
                        {
                            flag =false;
                            obj = this.GetPPKenItem(msg, pp,ref flag);

                            // NOT acts on the object returned from the table before that object is
                            // combined.
                            if (flag)
                            {
                                this.myCalcRonri_CalcNot(obj);
                            }
                        }
                        else
                        {
                            flag = false;
                            obj2 = this.GetPPKenItem(msg, pp, ref flag);
                            if (flag)
                            {
                                this.myCalcRonri_CalcNot(obj2);
                            }
                        }
                        // obj2 stays null until a second term is read, so the first term never
                        // triggers a combine; if obj is null, no combine happens at all.
                        if (obj2 != null)
                        {
                            if (num == 1)
                            {
                                if (obj != null)
                                {
                                    this.myCalcRonri_CalcAnd(obj, obj2);
                                }
                            }
                            else if (num == 2 && obj != null)
                            {
                                this.myCalcRonri_CalcOr(obj, obj2);
                            }
                        }
                        msg = ronri.Substring(num2, 1);
                        if (msg == "*")
                        {
                            num = 1;
                        }
                        else if (msg == "+")
                        {
                            num = 2;
                        }
                    }
                    i = num2 + 1;
                }
                else
                {
                    // Final term after the last operator, handled like the terms above.
                    if (i < ronri.Length)
                    {

                        msg = ronri.Substring(i);
                        bool flag;
                        if (num == -1)
                        {
                            flag = false;
                            obj = this.GetPPKenItem(msg, pp, ref flag);

                            if (flag)
                            {
                                this.myCalcRonri_CalcNot(obj);
                            }
                        }
                        else
                        {
                            flag = false;
                            obj2 = this.GetPPKenItem(msg, pp, ref flag);
                            if (flag)
                            {
                                this.myCalcRonri_CalcNot(obj2);
                            }
                        }

                        if (obj2 != null)
                        {
                            if (num == 1)
                            {
                                if (obj != null)
                                {
                                    this.myCalcRonri_CalcAnd(obj, obj2);
                                }
                            }
                            else if (num == 2 && obj != null)
                            {
                                this.myCalcRonri_CalcOr(obj, obj2);
                            }
                        }
                    }
                    // An empty or operator-only string leaves obj null, and null is returned.
                    i= -1;
                }
            }
            return obj;
        }
        /// <summary>
        /// Groups are resolved first. Splitting on '+' then evaluates AND chains before the final
        /// OR, so AND binds tighter. Example with maxno 2 and '1*2+n0': pp[3]=chain '1*2' (pp[1]),
        /// pp[4]=chain 'n0' (pp[0] after NOT), then pp[5]=OR over '3+4'. The result returned is the
        /// object registered as 1.
        /// </summary>
        private object CalcKenItem(string ronri, Hashtable pp, int np)
        {
            string str = "";
            int num = 0;
           
            while (num == 0)
            {
                // Searches from 0 each time because the group just handled has been replaced by
                // its slot number.
                int num2 = ronri.IndexOf("(", 0);
                if (num2 > -1)
                {
                    // The result of StringUtil.GetTojiKakko, called with the index after '(', is
                    // used as the index of the closing parenthesis.
                    int tojiKakko = StringUtil.GetTojiKakko(ronri, num2 + 1);
                    str = ronri.Substring(num2 + 1, tojiKakko - num2 - 1);
                    // The group is evaluated from the same slot; later slots it used may be
                    // overwritten, since only pp[np] is referenced afterwards.
                    pp[np] = this.CalcKenItem(str, pp, np);
                    // Every identical group text is replaced by the slot number, so '(1+2)*3' with
                    // np 4 becomes '4*3'.
                    ronri = ronri.Replace("(" + str + ")", np.ToString());
                    np++;
                }
                else
                {
                    num = 1;
                }
            }
            str = "";
            int i = 0;
            while (i != -1)
            {
                int num2 = ronri.IndexOfAny("+".ToCharArray(), i);
                if (num2 > -1)
                {
                    if (num2 > i)
                    {
                        string ronri2 = ronri.Substring(i, num2 - i);
                        pp[np] = this.CalcKenItemSub(ronri2, pp, np, 0);

                        // str collects chain slot numbers joined by '+', such as '3+4', for the
                        // final OR pass.
                        str += np.ToString();
                        str += ronri.Substring(num2, 1);
                        np++;
                    }
                    i = num2 + 1;
                }
                else
                {
                    if (i < ronri.Length)
                    {
                        string ronri2 = ronri.Substring(i);
                        pp[np] = this.CalcKenItemSub(ronri2, pp, np, 0);
                        str += np.ToString();
                        np++;
                    }
                    i = -1;
                }
            }
            // The OR pass over the chain slots yields the final object, which is also stored at
            // pp[np].
            pp[np] = this.CalcKenItemSub(str, pp, np, 1);
            return pp[np];
        }
        public void SetObject(int no, object obj)
        {
            if (no > this.maxno)
            {
                this.maxno = no;
            }
            this.ht[no] = obj;
        }
        /// <summary>
        /// The '&amp;' to '*' rewrite is saved into Ronri; slots start at 0 when nothing has been
        /// registered.
        /// </summary>
        public object GoCalc()
        {
            this.Ronri = this.Ronri.Replace("&", "*");
            return this.CalcKenItem(this.Ronri, this.ht, this.maxno + 1);
        }
    }
}
