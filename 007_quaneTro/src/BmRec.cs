/*
 * Describes a run of consecutive numbers as a start m_no and an end m_to, with m_to -1 meaning the
 * run is the single number m_no.
 */
namespace quaneTro
{
    /**************************************************************************/
    /*!Vヘッダ
    ' BmRec.cs    Ver1.0.3 C#.net
    '
    ' （Bmrecレコード取り扱いクラス（固定長用テーブル））
    */
    public class BmRec
    {
        public int m_no = -1; // 始点
        public int m_to = -1; // 終点

        public BmRec(int no)
        {
            m_no = no;
        }

        /// <summary>
        /// Returns the number right after the run: start 5 with no end gives 6, and start 5 to 9
        /// gives 10.
        /// </summary>
        public int GetNext()
        {
            if (m_to == -1)
            {
                return m_no + 1;
            }
            else
            {
                return m_to + 1;
            }
        }

        public void SetTo(int no)
        {
            m_to = no;
        }

        public string GetString(StringUtil su)
        {
            if (m_to == -1)
            {
                return su.ToNumString62(m_no);
            }
            else
            {
                return su.ToNumString62(m_no) + "-" + su.ToNumString62(m_to);
            }
        }
    }
}
