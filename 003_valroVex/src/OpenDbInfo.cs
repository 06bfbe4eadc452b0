/*
 * Holds the directory, file names and two handles for one opened database. A new instance starts
 * with empty strings, null handles and zdb at -1, so callers set only the parts they know.
 */
using cyviVo;

namespace valroVex
{
    public class OpenDbInfo
    {
        public string m_co; // データベースの配置されているディレクトリのフルパス
        public string m_table;  // データベース配置ファイルから取得したデータベースファイル名（通常はdb.xmlで同上）
        public string m_name;   // データベース名(テスト用に表示するぐらいにしか使わない)
        public string m_rtable; // JDB_Relationのデータベース名（通常はrel.xmlで同上）
        public string m_cdtable;    // データベース配置ファイルから取得したＣＤＢファイル名（通常はcdb.xmlで同上）
        public int zdb; // 暗号化されているとき
        public GXdb m_xdb;
        public brariMexDB m_gdb;

        public OpenDbInfo()
        {
            zdb = -1;
            m_co = "";
            m_table = "";
            m_rtable = "";
            m_cdtable = "";
            m_name = "";
            m_xdb = null;
            m_gdb = null;
        }
    }
}
