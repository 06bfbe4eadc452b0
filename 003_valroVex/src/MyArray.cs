/*
 * Keeps values in a doubly linked list of MyRec nodes with head and tail pointers, a count, and a
 * cursor (a node and its index) that every positional lookup walks from, so sequential or nearby
 * access costs few steps. Add, AddFirst and the insert methods link nodes and move the cursor, and
 * GetFirst or GetTop followed by repeated GetNext iterates without index lookups. Once SetInc
 * picks a key type, IncAdd keeps the list sorted by searching with FindAddBuf and then appending
 * or inserting. DivArray splits the tail off into a second list.
 */
using System;
using System.Text;
using quaneTro;
using System.Windows.Forms;

namespace valroVex
{
    // primitive list functions userd memory efficiently (first item and last access address caching)
    public class MyArray
    {
        /// <summary>
        /// Head and tail of the chain; Clear, and removing the only node, set both back to null.
        /// </summary>
        public MyRec m_topRec = null;
        public MyRec m_lastRec = null;

        public int Count;
        /// <summary>
        /// Cursor index paired with m_lastaccessRec, where -1 means no position yet; GetRec depends
        /// on the two staying in step, so methods that move one also set the other.
        /// </summary>
        public int m_lastaccessNo = -1;
        private MyRec m_lastaccessRec = null;
        private Encoding m_enc = null;
        private int m_inctype = -1;     // -1:not defined 0:string 1:widestring 2: filename 10: int


        public MyArray()
        {
        }

        public void Clear()
        {
            m_topRec=null;
            m_lastRec=null;
            Count=0;
            m_lastaccessRec=null;
            m_lastaccessNo=-1;
        }

        public int GetCount()
        {
            return Count;
        }

        /// <summary>
        /// Follows nRec links from the given node until one has none and returns that node; the
        /// given node must not be null.
        /// </summary>
        private MyRec GetLastRec(MyRec nRec)
        {
            for (; ; )
			{
				if(nRec.nRec==null)
				{
					return nRec;
				}
				nRec=nRec.nRec;
			}
        }
       
        /// <summary>
        /// Puts the cursor on the head, so a following GetNext returns the second value.
        /// </summary>
        public void MoveTopCurrentRec()
        {
            m_lastaccessNo = 0;
            m_lastaccessRec = m_topRec;
        }
        /// <summary>
        /// Appends at the tail, sets the back link, and leaves the cursor on the new node at index
        /// Count-1; returns the new count, not an index.
        /// </summary>
        public int Add(object obj)
		{
			if(m_topRec==null)
			{
				m_topRec =new MyRec();
				m_topRec.Val=obj;
				m_topRec.nRec=null;
                m_topRec.bRec=null;
				m_lastRec=m_topRec;
			}
			else
			{
				m_lastRec.nRec =new MyRec();
				m_lastRec.nRec.Val=obj;
                m_lastRec.nRec.bRec = m_lastRec;
				m_lastRec=m_lastRec.nRec;
			}
            Count++;
            m_lastaccessNo = Count - 1;
            m_lastaccessRec = m_lastRec;

			return Count;
		}
        /// <summary>
        /// Prepends a node that becomes index 0; every earlier index shifts by one, so the cursor
        /// is moved to the head rather than kept.
        /// </summary>
        public int AddFirst(object obj)
        {
            if (m_topRec == null)
            {
                m_topRec = new MyRec();
                m_topRec.Val = obj;
                m_topRec.nRec = null;
                m_topRec.bRec = null;
                m_lastRec = m_topRec;
            }
            else
            {
                m_topRec.bRec = new MyRec();
                m_topRec.bRec.Val = obj;
                m_topRec.bRec.nRec = m_topRec;
                m_topRec = m_topRec.bRec;
            }
            Count++;

            m_lastaccessNo = 0;
            m_lastaccessRec = m_topRec;

            return Count;
        }

        /// <summary>
        /// Searches the list, assumed sorted ascending by the m_inctype key, for obj, which is an
        /// int for type 10 and a byte array otherwise. Returns the index of an equal element, -2
        /// with ino set to the index of the first larger element, or -1 when the list is empty or
        /// no element in the final window is larger.
        /// </summary>
        public int FindAddBuf(object obj, ref int ino)
        {
            byte[] b = null;
            byte[] b2 = null;

            int m_i = -1;
            int d_i = -1;

            if (Count == 0)
            {
                return -1;
            }
            if (m_inctype == 10)
            {
                d_i = (int)obj;
            }
            else
            {
                b2 = (byte[])obj;
            }

            int start = 0;
            int end = this.Count-1;
            int mid;
            bool narrowed = false;

            while (!narrowed)
            {
                if (end - start < 20)
                {
                    narrowed = true;
                }
                else
                {
                    // Midpoint rounded down to a multiple of ten, e.g. start 0 and end 99 give 49
                    // and then 40; narrowing stops once the window spans fewer than 20, e.g. start
                    // 80 and end 99.
                    mid = ((end - start) / 2 + start) / 10 * 10;
                    int e = 0;
                    if (m_inctype == 0)
                    {
                        // Type 0 elements are strings, encoded with m_enc on each probe so they
                        // compare as bytes against the already encoded key.
                        String ss = (String)Get(mid);
                        b = m_enc.GetBytes(ss);
                        e = ByteFunc.Compare(b2, b);
                    }
                    else if (m_inctype == 2)
                    {
                        // Type 2 elements are byte arrays; the value ByteFunc.SubShort reads at
                        // offset 1 is passed as the length, with the comparison starting at offset
                        // 3.
                        b = (byte[])Get(mid);
                        int len = ByteFunc.SubShort(b, 1);
                        e = ByteFunc.Compare(b2, b, 3, len);
                    }
                    else if (m_inctype == 10)
                    {
                        m_i = (int)Get(mid);
                        if (d_i < m_i)
                        {
                            e = -1;
                        }
                        else if (d_i > m_i)
                        {
                            e = 1;
                        }
                        else
                        {
                            e = 0;
                        }
                    }
                    if (e == 0)
                    {
                        return mid;
                    }
                    // The bounds move to mid itself, not one past it, so the inclusive linear scan
                    // below still checks the element at each bound.
                    if (e < 0)
                    {
                        end = mid;
                    }
                    else
                    {
                        start = mid;
                    }
                }
            }

            // Linear scan from start to end inclusive; the first element larger than the key is
            // the insertion point, because every element before it in the window compared smaller.
            for (int i = start; i < end + 1; i++)
            {
                int e = 0;
                if (m_inctype == 0)
                {
                    String ss = (String)Get(i);
                    b = m_enc.GetBytes(ss);
                    e = ByteFunc.Compare(b2, b);
                }
                else if (m_inctype == 2)
                {
                    b = (byte[])Get(i);
                    int len = ByteFunc.SubShort(b, 1);
                    e = ByteFunc.Compare(b2, b, 3, len);
                }
                else if (m_inctype == 10)
                {
                    m_i = (int)Get(i);
                    if (d_i < m_i)
                    {
                        e = -1;
                    }
                    else if (d_i > m_i)
                    {
                        e = 1;
                    }
                    else
                    {
                        e = 0;
                    }
                }
                if (e < 0)
                {
                    ino = i;
                    return -2;
                }
                if (e == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Must be called before IncAdd or FindAddBuf: it sets the key type they switch on and the
        /// Shift-JIS encoding that type 0 uses to turn strings into comparable bytes.
        /// </summary>
        public void SetInc(int type)
        {
            m_enc = Encoding.GetEncoding("SHIFT-JIS");
            m_inctype = type;
        }

        /// <summary>
        /// Sorted insert for types 0 and 10, with strings encoded first so FindAddBuf gets bytes. A
        /// -1 result appends and returns the new count, a -2 result inserts at ino and returns ino,
        /// and an equal element found returns its index without adding.
        /// </summary>
        public int IncAdd(object obj)
        {
            int no = 0;
            int ino = -1;

            if (m_inctype == 0)
            {
                byte[] bytes = m_enc.GetBytes((String)obj);
                no = FindAddBuf(bytes, ref ino);
            }
            else if (m_inctype == 10)
            {
                no = FindAddBuf(obj, ref ino);
            }

            if (no == -1)
            {
                no = Add(obj);
            }

            else if (no == -2)
            {
                Insert(ino, obj);
                no = ino;
            }
            return no;
        }

        /// <summary>
        /// Reads by position through GetRec, which moves the cursor to no; no must lie in 0 to
        /// Count-1.
        /// </summary>
        public object Get(int no)
        {
            MyRec gRec0 = GetRec(no, m_topRec);
			return (object)gRec0.Val;
        }
        /// <summary>
        /// Returns the head value and puts the cursor there, or null on an empty list; GetFirst
        /// behaves the same.
        /// </summary>
        public object GetTop()
        {
            if (m_topRec != null)
            {
                m_lastaccessRec = m_topRec;
                m_lastaccessNo = 0;
                return (object)m_topRec.Val;
            }
            return null;

        }
        public object GetLast()
        {
            if (m_lastRec != null)
            {
                m_lastaccessRec = m_lastRec;
                m_lastaccessNo = Count - 1;
                return (object)m_lastRec.Val;
            }
            return null;
        }

        public int GetLastAccessNo()
        {
            return m_lastaccessNo;
        }
        
        /// <summary>
        /// Reads at the cursor without moving it; GetSame does the same.
        /// </summary>
        public object GetLastAccess()
        {
            if (m_lastaccessRec != null)
            {
                return (object)m_lastaccessRec.Val;
            }
            return null;
        }
       
        public object GetFirst()
        {
            if (m_topRec != null)
            {
                m_lastaccessRec = m_topRec;
                m_lastaccessNo = 0;
                return (object)m_topRec.Val;
            }
            return null;
        }
        public MyRec GetFirstRec()
        {
            if (m_topRec != null)
            {
                m_lastaccessRec = m_topRec;
                m_lastaccessNo = 0;
                return m_topRec;
            }
            return null;
        }
       
        /// <summary>
        /// Advances the cursor one node and returns its value; at the tail, or with no cursor, it
        /// returns null and leaves the cursor where it is.
        /// </summary>
        public object GetNext()
        {
            if(m_lastaccessRec!=null)
            {
                if (m_lastaccessRec.nRec != null)
                {
                    m_lastaccessRec = m_lastaccessRec.nRec;
                    m_lastaccessNo++;
                    return (object)m_lastaccessRec.Val;
                }
                return null;
            }
            return null;
        }
        /// <summary>
        /// Steps like GetNext but returns the node itself, so a caller can read or replace Val in
        /// place.
        /// </summary>
        public MyRec GetNextRec()
        {
            if (m_lastaccessRec != null)
            {
                if (m_lastaccessRec.nRec != null)
                {
                    m_lastaccessRec = m_lastaccessRec.nRec;
                    m_lastaccessNo++;
                    return m_lastaccessRec;
                }
                return null;
            }
            return null;
        }
        public object GetSame()
        {
            if (m_lastaccessRec != null)
            {
                return (object)m_lastaccessRec.Val;
            }
            return null;
        }
        /// <summary>
        /// Replaces the value at no in place; the cursor ends on that node.
        /// </summary>
        public void Set(int no, object obj)
        {
            MyRec gRec = GetRec(no, m_topRec);
            if (gRec != null)
            {
                gRec.Val = obj;
            }
        }

        /// <summary>
        /// Walks from the cursor, not the head, forward by nRec or back by bRec and updating the
        /// cursor each step, so the cost is the distance from the last access; e.g. cursor at 5 and
        /// no 8 takes three nRec steps. A cursor index of -1 is treated as 0.
        /// </summary>
        private MyRec GetRec(int no, MyRec gRec)
        {
            if (m_lastaccessNo == -1)
            {
                m_lastaccessNo = 0;
            }
            int i, ii;

            if (no > m_lastaccessNo)
            {
                ii = no - m_lastaccessNo;
                for (i = 0; i < ii; i++)
                {
                    m_lastaccessRec = m_lastaccessRec.nRec;
                    m_lastaccessNo++;
                }
            }
            else
            {
                ii = m_lastaccessNo - no;
                for (i = 0; i < ii; i++)
                {
                    m_lastaccessRec = m_lastaccessRec.bRec;
                    m_lastaccessNo--;
                }
            }
            return m_lastaccessRec;
        }

        /// <summary>
        /// Links a new node before the one at no, so it takes index no while the old node and its
        /// followers shift up one; the cursor then points at index no, which is the new node.
        /// </summary>
        public void InsertBefore(int no, object obj)
		{
			MyRec  bRec=GetRec(no, m_topRec);
            if (bRec == null)
            {
                Add(obj);
                return;
            }
            MyRec cRec = new MyRec();
			cRec.Val=obj;
			cRec.nRec=bRec;
			cRec.bRec=bRec.bRec;
            bRec.bRec = cRec;

            // A new node without a predecessor becomes the head.
            if (cRec.bRec == null)
            {
                m_topRec = cRec;
            }
            else
            {
                cRec.bRec.nRec = cRec;
            }
            Count++;

			m_lastaccessNo=no;
			m_lastaccessRec=cRec;
		}
        /// <summary>
        /// Links a new node after index no, or after the cursor node when no is -2; a null target,
        /// including any other negative no, appends instead. The cursor is left alone, and its
        /// index stays valid because no node before it moves.
        /// </summary>
        public void InsertAfter(int no, object obj)
        {
            MyRec bRec=null;
            if (no > -1){
                bRec = GetRec(no, m_topRec);
            }
            else if (no == -2)
            {
                bRec = m_lastaccessRec;
            }
            if (bRec == null)
            {
                Add(obj);
                return;
            }
            MyRec cRec = new MyRec();
            cRec.Val = obj;
            cRec.bRec = bRec;
            cRec.nRec = bRec.nRec;
            bRec.nRec = cRec;

            // A new node without a successor becomes the tail.
            if (cRec.nRec == null)
            {
                m_lastRec = cRec;
            }
            else
            {
                cRec.nRec.bRec = cRec;
            }
            Count++;
        }

        /// <summary>
        /// Same linking as InsertBefore; IncAdd uses it to place a value at the insertion point
        /// FindAddBuf found.
        /// </summary>
        public void Insert(int no, object obj)
		{
			MyRec  bRec=GetRec(no, m_topRec);
            if (bRec == null)
            {
                Add(obj);
                return;
            }
            MyRec cRec = new MyRec();
			cRec.Val=obj;
			cRec.nRec=bRec;
			cRec.bRec=bRec.bRec;
            bRec.bRec = cRec;

			if(cRec.bRec==null)
			{
				m_topRec=cRec;
			}
			else
			{
				cRec.bRec.nRec=cRec;
			}
            Count++;

			m_lastaccessNo=no;
			m_lastaccessRec=cRec;
		}

		/// <summary>
		/// Unlinks the node at no, moving the head or tail when it sat at an end; because later
		/// indexes shift down, the cursor is reset to the head, which is null after removing the
		/// last remaining node.
		/// </summary>
		public void RemoveAt(int no)
		{
			MyRec  aRec=GetRec(no, m_topRec);

			MyRec  bRec=aRec.bRec;
			MyRec  nRec=aRec.nRec;
	
			if(bRec!=null)
			{
				bRec.nRec=nRec;
			}
			else
			{
				m_topRec=nRec;
			}
	
			if(nRec!=null)
			{
				nRec.bRec=bRec;
			}
			else
			{
				m_lastRec=bRec;
			}

			m_lastaccessRec=m_topRec;
			m_lastaccessNo=0;

			aRec=null;
            Count--;
		}

        /// <summary>
        /// Splits at index cnt: the nodes from cnt onward move to a new MyArray and this list keeps
        /// the first cnt, e.g. Count 10 and cnt 4 leave 4 here and 6 in the result. cnt must be
        /// from 1 to Count-1, since the node at cnt and its predecessor are both dereferenced. Both
        /// cursors are reset to their heads, and the new list has no key type set.
        /// </summary>
        public MyArray DivArray(int cnt)
        {
            MyArray a = new MyArray();

            MyRec gRec = GetRec(cnt, (MyRec)null);
            a.m_topRec = gRec;
            a.m_lastRec = this.m_lastRec;

            this.m_lastRec = gRec.bRec;
            this.m_lastRec.nRec = null;
            a.m_topRec.bRec = null;
            a.Count = this.Count - cnt;
            this.Count = cnt;

            this.m_lastaccessNo = 0;
            this.m_lastaccessRec = this.m_topRec;
            a.m_lastaccessNo = 0;
            a.m_lastaccessRec = a.m_topRec;

            return a;
        }

        /// <summary>
        /// Node holding one value with a forward link nRec and a back link bRec, where null marks
        /// either end; GetFirstRec and GetNextRec hand these out directly.
        /// </summary>
        public class MyRec
        {
            public object Val;
            public MyRec nRec;
            public MyRec bRec;
            public MyRec()
            {
            }
        }
    }

}
