/*
 * Collects int values in a shared list and returns them sorted ascending, packed four bytes per
 * value into one array.
 */
using System;
using System.Collections;
using quaneTro;

namespace valroVex {
  // ArrayListのソート関連Ｃｌａｓｓ

  public class ArFunc {
    public ArrayList m_ar = new ArrayList();

    public ArFunc() {
    } // Constractor


    /// <summary>
    /// int値のArrayListをソートして、byte[]に格納して戻す
    /// </summary>
    public byte[] GetIntBytes() {
      byte[] ret = null;
      // An empty list returns null; three values give a 12-byte array with value i at offset i *
      // 4, and the list itself stays sorted afterwards.
      if (m_ar.Count > 0) {
        m_ar.Sort();
        ret = new byte[m_ar.Count * 4];
        for (int i = 0; i < m_ar.Count; i++) {
          ByteFunc.SetInt((int)m_ar[i], ret, i * 4);
        }
      }
      return ret;
    }
  } // Class ArFunc
}
