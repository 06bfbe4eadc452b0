/*
 * Holds a begin and end position; the one-argument constructor leaves the end at -1.
 */
namespace valroVex
{
    public class KeyIndexPos
    {
        public int m_bpos = -1;
        public int m_epos = -1;

        public KeyIndexPos(int bpos)
        {
            m_bpos = bpos;
            m_epos = -1;
        }

        public KeyIndexPos(int bpos, int epos)
        {
            m_bpos = bpos;
            m_epos = epos;
        }
    }
}
