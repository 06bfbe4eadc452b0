namespace quaneTro
{
    /// <summary>
    /// Holds public fields with no checks. Numbers start at -1, strings empty, m_map and m_ar null
    /// until assigned. m_ar is an untyped ArrayList, so items need a cast.
    /// </summary>
    public class KenItem
    {
        /// <summary>
        /// 行数
        /// </summary>
        public int m_rno = -1;
        /// <summary>
        /// 列番号
        /// </summary>
        public int m_nao = -1;
        /// <summary>
        /// key
        /// </summary>
        public string m_key = "";
        /// <summary>
        /// keyname
        /// </summary>
        public string m_keyname = "";
        /// <summary>
        /// keytable
        /// </summary>
        public string m_keytable = "";
        /// <summary>
        /// テキスト文字列
        /// </summary>
        public string m_txt = "";
        /// <summary>
        /// ビットマップ
        /// </summary>
        public byte[] m_map = null;
        /// <summary>
        /// 添付ファイル
        /// </summary>
        public System.Collections.ArrayList m_ar = null;
        /// <summary>
        /// 全行数
        /// </summary>
        public int m_cnt = -1;
    }
}
