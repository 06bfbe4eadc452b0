using System;

namespace quaneTro
{
    public class MakePdf
    {
        /// <summary>
        /// PDFファイルクラス
        /// </summary>
        public PdfFile pdf = null;

        /// <summary>
        /// フォント
        /// </summary>
        public int font = -1;

        /// <summary>
        /// 文字変換
        /// </summary>
        public StringUtil m_su = new StringUtil();
        
        /// <summary>
        /// アプリケーション認証文字列の取得
        /// </summary>
        /// <param name="ss">元の認証文字列</param>
        /// <returns></returns>
        string MakeAppCode(string ss)
        {
            String[] cy = new String[26];
            cy[0] = "A"; cy[1] = "B"; cy[2] = "C"; cy[3] = "D"; cy[4] = "E";
            cy[5] = "F"; cy[6] = "G"; cy[7] = "H"; cy[8] = "I"; cy[9] = "J";
            cy[10] = "K"; cy[11] = "L"; cy[12] = "M"; cy[13] = "N"; cy[14] = "O";
            cy[15] = "P"; cy[16] = "Q"; cy[17] = "R"; cy[18] = "S"; cy[19] = "T";
            cy[20] = "U"; cy[21] = "V"; cy[22] = "W"; cy[23] = "X"; cy[24] = "Y";
            cy[25] = "Z";


            int ix, ii;
            int[] hig = new int[10];
            for (ix = 0; ix < hig.Length; ix++)
                hig[ix] = ix;

            char[] ccc = ss.ToCharArray();
            for (ix=0;ix<ccc.Length;ix++)
            {
                for (ii=0;ii<hig.Length;ii++)
                {
                    hig[ii] = hig[ii] + ccc[ix]*(ii+2);
                }
            }
            String cstr = "";
            for (ix = 0; ix < hig.Length; ix++)
            {
                cstr = cstr + cy[hig[ix]%26];
            }
            return cstr;
        }

        /// <summary>
        /// PDFファイルを開く
        /// </summary>
        /// <param name="pfont">字体</param>
        /// <returns>true 成功</returns>
        public bool Open(string pfont)
        {
            string applicationName = System.Guid.NewGuid().ToString("N");

            string appcode = MakeAppCode(applicationName);

            pdf = new PdfFile(applicationName, appcode);
            pdf.SetPage(595, 842);


            pdf.createPDF();

            pdf.SetPdfInfo("Patent", "Patent Document", "Title", "PatJust", "Obvalio");

            if (pfont == "ＭＳ 明朝")
            {
                font = pdf.CreatePdfFont("Ryumin-Light", 0, "EUC-H");
            }
            else
            {
                font = pdf.CreatePdfFont("GothicBBB-Medium", 0, "EUC-H");
            }
            pdf.nodan = 1;

            return true;

        }

        /// <summary>
        /// ページ開始
        /// </summary>
        public void StartPage()
        {
            pdf.BeginPdfPage(2100, 2970);
        }

        /// <summary>
        /// PDFファイルレイアウト設計書を出力する
        /// </summary>
        /// <param name="sInfo">SyourokuInfo</param>
        /// <param name="gaiji">外字ファイル</param>
        /// <param name="gindex">外字インデックスリスト</param>
        public void SetPdfLayout(SyourokuInfo sInfo, byte[] gaiji, byte[] gindex)
        {
            int ix = 0;
            for (ix = 0; ix < sInfo.m_mis.Count; ix++)
            {
                SyourokuInfo.SyourokuDoc sdoc = (SyourokuInfo.SyourokuDoc)sInfo.m_mis[ix];

                if (sInfo.m_drawbox)
                {
                    pdf.ShowPdfDrawBox(100, 150 + ix * sInfo.m_LayHeight, 1900, sInfo.m_LayHeight, 1);
                }
                for (int ix1 = 0; ix1 < sdoc.m_items.Count; ix1++)
                {

                    SyourokuInfo.SyourokuItem sItem = (SyourokuInfo.SyourokuItem)sdoc.m_items[ix1];
                    if (sItem.type == "Image")
                    {
                        int nw = sItem.w;
                        if (sItem.w * sItem.gkan > sItem.fs * sItem.h)
                        {
                            nw = sItem.h * sItem.fs / sItem.gkan;
                        }
                        if (sItem.Image != null)
                        {
                            if (sItem.ImageType == 6)
                            {//jpeg
                                int[] jpegsize = new int[6];
                                int mask = 0;
                                if (pdf.GetJPEGSize(sItem.Image, jpegsize) == 0)
                                {
                                    if (jpegsize[2] == 0)
                                        mask = 1;
                                    pdf.ShowPdfJpegBox(sItem.Image,
                                        jpegsize[1],
                                        jpegsize[0],
                                        sItem.Image.Length,
                                        sItem.x,
                                        sItem.y + ix * sInfo.m_LayHeight,
                                        nw,
                                        sItem.h, mask);
                                }
                            }
                            else
                            {
                                pdf.ShowPdfImageBox(sItem.Image,
                                    sItem.Pw,
                                    sItem.Ph,
                                    sItem.Image.Length,
                                    sItem.x,
                                    sItem.y + ix * sInfo.m_LayHeight,
                                    nw,
                                    sItem.h, 0);
                            }
                        }

                        continue;
                    }
                    else
                    {
                        byte[] ba = m_su.ConvJab(sItem.Text, m_su.CJ_SJIS_EUC);
                        if (sItem.multline == false)
                        {

                            pdf.DrawLayPdf(font, ba, 0, 0, 0,
                                sItem.x,
                                sItem.y + ix * sInfo.m_LayHeight,
                                sItem.w,
                                sItem.h,
                                sItem.h - sItem.gkan,
                                sItem.h,
                                0,
                                sItem.gkan,
                                pdf.DLT_NOTCR, gaiji, gindex, -1);
                        }
                        else
                        {
                            pdf.DrawLayPdf(font, ba, 0, 0, 0,
                                sItem.x,
                                sItem.y + ix * sInfo.m_LayHeight,
                                sItem.w,
                                sItem.h,
                                sItem.fs,
                                sItem.fs + sItem.gkan,
                                0,
                                sItem.gkan,
                                pdf.DLT_NOTCR, gaiji, gindex, -1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// PDFファイルレイアウト設計書を出力する(旧)
        /// </summary>
        /// <param name="sInfo">SyourokuInfo</param>
        /// <param name="items">LayoutItems</param>
        /// <param name="layno">Lay番号</param>
        /// <param name="gaiji">外字ファイル</param>
        /// <param name="gindex">外字インデックスリスト</param>
        public void SetPdfLayout(SyourokuInfo sInfo, System.Collections.ArrayList items, int layno, byte[] gaiji, byte[] gindex)
        {
            if (sInfo.m_drawbox)
            {
                pdf.ShowPdfDrawBox(100, 150 + layno * sInfo.m_LayHeight, 1900, sInfo.m_LayHeight, 1);
            }

            if (items != null)
            {
                for (int ix1 = 0; ix1 < items.Count; ix1++)
                {

                    SyourokuInfo.SyourokuItem sItem = (SyourokuInfo.SyourokuItem)items[ix1];
                    if (sItem.type == "Image")
                    {
                        int nw = sItem.w;
                        if (sItem.w * sItem.gkan > sItem.fs * sItem.h)
                        {
                            nw = sItem.h * sItem.fs / sItem.gkan;
                        }
                        if (sItem.Image != null)
                        {
                            if (sItem.ImageType == 6)
                            {//jpeg
                                int[] jpegsize = new int[6];
                                int mask = 0;
                                if (pdf.GetJPEGSize(sItem.Image, jpegsize) == 0)
                                {
                                    if (jpegsize[2] == 0)
                                        mask = 1;
                                    pdf.ShowPdfJpegBox(sItem.Image,
                                        jpegsize[1],
                                        jpegsize[0],
                                        sItem.Image.Length,
                                        sItem.x,
                                        sItem.y + layno * sInfo.m_LayHeight,
                                        nw,
                                        sItem.h, mask);
                                }
                            }
                            else
                            {
                                pdf.ShowPdfImageBox(sItem.Image,
                                    sItem.Pw,
                                    sItem.Ph,
                                    sItem.Image.Length,
                                    sItem.x,
                                    sItem.y + layno * sInfo.m_LayHeight,
                                    nw,
                                    sItem.h, 0);
                            }
                        }

                        continue;
                    }
                    else
                    {
                        byte[] ba = m_su.ConvJab(sItem.Text, m_su.CJ_SJIS_EUC);
                        if (sItem.multline == false)
                        {

                            pdf.DrawLayPdf(font, ba, 0, 0, 0,
                                sItem.x,
                                sItem.y + layno * sInfo.m_LayHeight,
                                sItem.w,
                                sItem.h,
                                sItem.h - sItem.gkan,
                                sItem.h,
                                0,
                                sItem.gkan,
                                pdf.DLT_NOTCR, gaiji, gindex, -1);
                        }
                        else
                        {
                            pdf.DrawLayPdf(font, ba, 0, 0, 0,
                                sItem.x,
                                sItem.y + layno * sInfo.m_LayHeight,
                                sItem.w,
                                sItem.h,
                                sItem.fs,
                                sItem.fs + sItem.gkan,
                                0,
                                sItem.gkan,
                                pdf.DLT_NOTCR, gaiji, gindex, -1);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// PDFファイルレイアウト設計書を出力する(新)
        /// </summary>
        /// <param name="sInfo">SyourokuInfo</param>
        /// <param name="items">LayoutItems</param>
        /// <param name="layno">Lay番号</param>
        /// <param name="gaiji">外字ファイル</param>
        /// <param name="gindex">外字インデックスリスト</param>
        public void SetPdfLayoutObject(SyourokuInfo sInfo, System.Collections.ArrayList items, int layno, byte[] gaiji, byte[] gindex)
        {
            if (sInfo.m_drawbox)
            {
                pdf.ShowPdfDrawBox(100, 150 + layno * sInfo.m_LayHeight, 1900, sInfo.m_LayHeight, 1);
            }

            if (items != null)
            {
                for (int ix1 = 0; ix1 < items.Count; ix1++)
                {

                    SyourokuInfo.SyourokuItem sItem = (SyourokuInfo.SyourokuItem)items[ix1];
                    if (sItem.type == "Image")
                    {
                        int nw = sItem.w;
                        if (sItem.w * sItem.gkan > sItem.fs * sItem.h)
                        {
                            nw = sItem.h * sItem.fs / sItem.gkan;
                        }
                        if (sItem.Image != null)
                        {
                            if (sItem.ImageType == 6)
                            {//jpeg
                                int[] jpegsize = new int[6];
                                int mask = 0;
                                if (pdf.GetJPEGSize(sItem.Image, jpegsize) == 0)
                                {
                                    if (jpegsize[2] == 0)
                                        mask = 1;
                                    pdf.ShowPdfJpegBox(sItem.Image,
                                        jpegsize[1],
                                        jpegsize[0],
                                        sItem.Image.Length,
                                        sItem.x,
                                        sItem.y + layno * sInfo.m_LayHeight,
                                        nw,
                                        sItem.h, mask);
                                }
                            }
                            else
                            {
                                pdf.ShowPdfImageBox(sItem.Image,
                                    sItem.Pw,
                                    sItem.Ph,
                                    sItem.Image.Length,
                                    sItem.x,
                                    sItem.y + layno * sInfo.m_LayHeight,
                                    nw,
                                    sItem.h, 0);
                            }
                        }

                        continue;
                    }
                    else
                    {
                        if (sItem.type == "Images")
                        {
                            for (int ix = 0; ix < sItem.Images.Count; ix++)
                            {
                                SyourokuInfo.SyourokuImageInfo ii =
                                    (SyourokuInfo.SyourokuImageInfo)sItem.Images[ix];

                                byte[] ba = m_su.ConvJab(ii.Title, m_su.CJ_SJIS_EUC);
                                pdf.DrawLayPdf(font, ba, 0, 0, 0,
                                    ii.x,
                                    ii.y + layno * sInfo.m_LayHeight,
                                    ii.w,
                                    ii.fs,
                                    ii.fs,
                                    ii.fs,
                                    0,
                                    0,
                                    pdf.DLT_NOTCR, gaiji, gindex, -1);

                                int gy = ii.y + ii.fs + 2;
                                int gh = ii.h - ii.fs - 2;

                                int nw = ii.w;
                                if (ii.w * ii.Ph > ii.Pw * gh)
                                {
                                    nw = gh * ii.Pw / ii.Ph;
                                }
                                if (ii.Image != null)
                                {
                                    if (ii.ImageType == 6)
                                    {//jpeg
                                        int[] jpegsize = new int[6];
                                        int mask = 0;
                                        if (pdf.GetJPEGSize(ii.Image, jpegsize) == 0)
                                        {
                                            if (jpegsize[2] == 0)
                                                mask = 1;
                                            pdf.ShowPdfJpegBox(ii.Image,
                                                jpegsize[1],
                                                jpegsize[0],
                                                ii.Image.Length,
                                                ii.x,
                                                gy + layno * sInfo.m_LayHeight,
                                                nw,
                                                gh, mask);
                                        }
                                    }
                                    else
                                    {
                                        pdf.ShowPdfImageBox(ii.Image,
                                            ii.Pw,
                                            ii.Ph,
                                            ii.Image.Length,
                                            ii.x,
                                            gy + layno * sInfo.m_LayHeight,
                                            nw,
                                            gh, 0);
                                    }
                                }
                            }
                        }
                        else
                        {
                            System.Collections.ArrayList lines = sItem.GetLines();

                            for (int ix = 0; ix < lines.Count; ix++)
                            {
                                SyourokuInfo.SyourokuLineInfo lItem =
                                    (SyourokuInfo.SyourokuLineInfo)lines[ix];

                                byte[] ba = m_su.ConvJab(lItem.Text, m_su.CJ_SJIS_EUC);
                                if (sItem.multline == false)
                                {
                                    pdf.DrawLayPdf(font, ba, 0, 0, 0,
                                        lItem.x,
                                        lItem.y + layno * sInfo.m_LayHeight,
                                        lItem.w,
                                        lItem.h,
                                        sItem.h - sItem.gkan,
                                        sItem.h,
                                        0,
                                        sItem.gkan,
                                        pdf.DLT_NOTCR, gaiji, gindex, -1);
                                }
                                else
                                {
                                    pdf.DrawLayPdf(font, ba, 0, 0, 0,
                                        lItem.x,
                                        lItem.y + layno * sInfo.m_LayHeight,
                                        lItem.w,
                                        lItem.h,
                                        sItem.fs,
                                        sItem.fs + sItem.gkan,
                                        0,
                                        sItem.gkan,
                                        pdf.DLT_NOTCR, gaiji, gindex, -1);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// ページ終了
        /// </summary>
        public void EndPage()
        {
            pdf.EndPdfPage();
        }

        /// <summary>
        /// PDFファイルを保存するバイトを取得
        /// </summary>
        public byte[] Close()
        {
            byte[] bb = pdf.makePDF();

            return bb;

        }


    }
}
