/*
 * Groups a buffer with its length, a cd number, a level and a code.
 */
namespace valroVex
{
    public class LoadPcodeInfo
    {
        public byte[] m_buf = null;
        public int m_blen;
        public int m_cdno = -1;
        public int m_lvl = -1;
        public int m_pcode = -1;


    }
}
