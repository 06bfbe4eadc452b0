using System;
using System.Windows.Forms;

namespace lorveVik
{
    public static class Program
    {
        public static quaneTro.Profile m_util = new quaneTro.Profile("lorveVik");
        public static XmlClass m_xmlclass = new XmlClass();
        public static Form1 m_form;

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main(string[] argc)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            m_form = new Form1(argc);
            Application.Run(m_form);
        }
    }
}
