using System;
using System.Windows.Forms;

namespace calriRio
{
    // Ｉｐｄｌサブ一覧（受信ＳＤＩの文献を番号照会した一覧。一覧と同じく表示・ダウンロードする）
    public class IpdlSubList : IpdlList
    {
        public IpdlSubList()
        {
            this.Name = "IpdlSubList";
            this.Text = "Ｉｐｄｌサブ一覧";
        }
    }
}
