/*
 * Declares a block holding a number, a record and raw bytes.
 */
using quaneTro;

namespace valroVex
{
    public class KeyIndexBlock
    {
        public int m_bno = -1;
        public MyArray m_rec = null;
        public byte[] m_dat = null;

    }
}
