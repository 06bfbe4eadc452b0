using System;
using System.Windows.Forms;

namespace calriRio
{
	static class Program
	{
		public static lantevioUtil m_util;          //プロフィール
		public static XmlClass m_xmlclass;          //ＪＣｏｄｅサーバ
		public static IPDLClass m_ipdlclass;        //ＩＰＤＬ
		public static Form1 m_form;                 //メインフォーム

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			m_util = new lantevioUtil("calriRio");
			m_xmlclass = new XmlClass();
			m_ipdlclass = new IPDLClass();
			m_form = new Form1();
			Application.Run(m_form);
		}
	}
}
