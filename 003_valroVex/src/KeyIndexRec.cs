/*
 * Pairs a byte array with a list of positions that starts empty.
 */
using System.Collections;
using quaneTro;


namespace valroVex
{
    public class KeyIndexRec
    {
        public byte[] m_dat = null;
        public ArrayList m_poss = new ArrayList();

    }
}
