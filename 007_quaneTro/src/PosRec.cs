/*
 * Parses one fixed-layout byte record into command fields and integer values. The 4-byte main
 * command maps to a type code, the next 6 bytes hold the subcommand, and integers follow from
 * offset 10. A caller-held curscmd string carries the subcommand from records to later ones, so
 * records must be parsed in their stream order.
 */
using System;
using System.Text;
using System.Xml;

namespace quaneTro
{
    public class PosRec
    {
        public string mcmd;
        public string scmd;
        public int type;
        public int rd;
        public int rd1;
        public int rd2;
        public int rd3;
        public int rd4;
        public int rd5;
        public XmlNode m_sNode=null;
        public int page=-1;

        public PosRec()
        {
            type = 0;
            rd = 0;
            rd1 = 0;
            rd2 = 0;            
        }

        /// <summary>
        /// Copies every field except page, which stays at -1 in the copy; m_sNode is the same
        /// XmlNode reference, not a new node.
        /// </summary>
        public PosRec Clone()
        {
            PosRec copy=new PosRec();
            copy.mcmd = mcmd;
            copy.scmd = scmd;
            copy.type = type;
            copy.rd = rd;
            copy.rd1 = rd1;
            copy.rd2 = rd2;
            copy.rd3 = rd3;
            copy.rd4 = rd4;
            copy.rd5 = rd5;
            copy.m_sNode = m_sNode;
            return copy;
        }
        
        public PosRec(byte[] buf, ref string curscmd)
        {
            // The command fields are space-padded to fixed widths, so trailing spaces are trimmed:
            // a 4-byte "DP  " becomes "DP" and matches type 2.
            char[] k = " ".ToCharArray();

            mcmd = Encoding.Default.GetString(buf, 0, 4);
            mcmd = mcmd.TrimEnd(k);
            if (mcmd == "SDO")
            {
                type = 1;
            }
            else if (mcmd == "DP")
            {
                type = 2;
            }
            else if (mcmd == "TXF")
            {
                type = 3;
            }
            else if (mcmd == "IMG")
            {
                type = 4;
            }
            else if (mcmd == "RTI")
            {
                type = 5;
            }
            else
            {
                type = 0;
            }

            scmd = Encoding.Default.GetString(buf, 4, 6);
            scmd = scmd.TrimEnd(k);
            // An SDO record (type 1) stores its subcommand for later records, and a TXF record
            // (type 3) replaces its own with that stored one.
            if (type == 1)
            {
                curscmd=scmd;
            }
            else if (type == 3)
            {
                scmd = curscmd;
            }
            // A 14-byte record holds only rd at offset 10. Any other length is read as six
            // integers at offsets 10, 14, 18, 22, 26 and 30.
            if (buf.Length == 14)
            {
                rd = ByteFunc.SubInt(buf, 10);
            }
            else
            {
                rd = ByteFunc.SubInt(buf, 10);
                rd1 = ByteFunc.SubInt(buf, 14);
                rd2 = ByteFunc.SubInt(buf, 18);
                rd3 = ByteFunc.SubInt(buf, 22);
                rd4 = ByteFunc.SubInt(buf, 26);
                rd5 = ByteFunc.SubInt(buf, 30);
            }


        }
    }
}
