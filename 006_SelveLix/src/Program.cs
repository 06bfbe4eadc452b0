/*
 * Builds two shared static objects, a quaneTro.Profile and a quaneTro.PatReki read from
 * PatDocReki.xml, then runs MainForm with the command-line arguments.
 */
using System;
using System.Windows.Forms; 

namespace velviLix
{
    static class Program
    {
        public static quaneTro.Profile m_pfile = new quaneTro.Profile(null,"velviLix", "PatlWindowInfo");
        /// <summary>
        /// The path is built from the working directory at startup.
        /// </summary>
        public static quaneTro.PatReki m_pr = new quaneTro.PatReki(System.IO.Directory.GetCurrentDirectory()+ "\\PatDocReki.xml");

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main(string[] argc)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(argc));
        }
    }
}
