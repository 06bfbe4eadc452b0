/*
 * Holds a SHDocVw InternetExplorer field; OpenLantevio returns true, and CloseLantevio has an
 * empty body.
 */
using Microsoft.VisualBasic;
using Microsoft.Win32;


using mshtml;
using SHDocVw;

using quaneTro;


namespace calriRio
{
    public class LANTEVIOClass
    {
        public SHDocVw.InternetExplorer m_ie;
        

        public LANTEVIOClass()
        {
        }

        public bool OpenLantevio()
        {

            return true;
        }

        public void CloseLantevio()
        {
        }
    }
}
