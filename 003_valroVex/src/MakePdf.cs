/*
 * Builds a PDF from layout records through one PdfFile instance. Open creates the document and its
 * font. StartPage and EndPage bracket each page, and between them a SetPdfLayout method draws
 * frames, images and text. Close returns the finished bytes. Before drawing, text is converted
 * from Shift-JIS to EUC with the shared StringUtil. Every y coordinate is shifted down by the
 * layout index times sInfo.m_LayHeight, so several layouts stack on one page.
 */
using System;
using quaneTro;

namespace valroVex {

  ///	<summary>
  ///	ＪＣＬｉｂで使用するＰＤＦ関係の操作ルーチン。
  ///	Revision No   : $Revision: 1 $
  ///	Last Change On: $Date: 04/02/26 19:51 $
  ///	</summary>	
  public class MakePdf {
    public PdfFile pdf = null;
    /// <summary>
    /// Font handle from CreatePdfFont, passed to every text draw; it is -1 until Open runs.
    /// </summary>
    public int font = -1;
    public StringUtil m_su = new StringUtil();

    public MakePdf() {
    } // Constractor

    /// <summary>
    /// Derives a ten-letter code from the input. Ten accumulators start at their index j, and each
    /// adds every character code times j + 2. Each total modulo 26 then picks a letter. For input
    /// "a" (97), slot 0 becomes 0 + 97 * 2 = 194, and 194 % 26 = 12 gives "M". The same input
    /// always gives the same code.
    /// </summary>
    private string MakeAppCode(string ss) {
      string[] san = {"A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N",
                             "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z"};
      int i, j;
      int[] tar = new int[10];
      for (i = 0; i < tar.Length; i++) {
        tar[i] = i;
      }

      char[] ca = ss.ToCharArray();
      for (i = 0; i < ca.Length; i++) {
        for (j = 0; j < tar.Length; j++) {
          tar[j] = tar[j] + ca[i] * (j + 2);
        }
      }

      string ret = "";
      for (i = 0; i < tar.Length; i++) {
        ret += san[tar[i] % 26];
      }
      return ret;
    }

    public bool Open(string pfont) {
      // A fresh hyphen-free GUID and the code derived from it are passed together to the PdfFile
      // constructor, so each document gets its own pair.
      string aguid = System.Guid.NewGuid().ToString("N");
      string appcode = MakeAppCode(aguid);
      pdf = new PdfFile(aguid, appcode);

      pdf.SetPage(595, 842);
      pdf.createPDF();
      pdf.SetPdfInfo("Patent", "Patent Document", "Title", "PatJust", "Obvalio");

      // Only this exact font name selects the first font; any other value gets the second.
      if (pfont == "ＭＳ 明朝") {
        font = pdf.CreatePdfFont("Ryumin-Light", 0, "EUC-H");
      } else {
        font = pdf.CreatePdfFont("GothicBBB-Medium", 0, "EUC-H");
      }

      pdf.nodan = 1;

      // Returns true in every case; errors from PdfFile are not caught here.
      return true;
    }

    public void StartPage() {
      pdf.BeginPdfPage(2100, 2970);
    }


    /// <summary>
    /// Draws every record in sInfo.m_mis. Record i is placed i layout heights below the first, and
    /// gets a frame when m_drawbox is set.
    /// </summary>
    public void SetPdfLayout(SyourokuInfo sInfo, byte[] gaiji, byte[] gindex) {
      int i, j;
      SyourokuInfo.SyourokuDoc sd;
      SyourokuInfo.SyourokuItem item;
      int cw;

      for (i = 0; i < sInfo.m_mis.Count; i++) {
        sd = (SyourokuInfo.SyourokuDoc)sInfo.m_mis[i];
        if (sInfo.m_drawbox) {
          pdf.ShowPdfDrawBox(100, 150 + i * sInfo.m_LayHeight, 1900, sInfo.m_LayHeight, 1);
        }
        for (j = 0; j < sd.m_items.Count; j++) {
          item = (SyourokuInfo.SyourokuItem)sd.m_items[j];
          if (item.type == "Image") {
            cw = item.w;
            // Caps the image width so that w : h does not exceed fs : gkan. With w 400, h 100, fs
            // 2 and gkan 1, 400 > 200, so cw becomes 100 * 2 / 1 = 200.
            if ((item.w * item.gkan) > (item.fs * item.h)) {
              cw = item.h * item.fs / item.gkan;
            }

            if (item.Image != null) {
              // Type 6 takes the JPEG path: its size is read first, and nothing is drawn if
              // GetJPEGSize returns nonzero. sa[1] and sa[0] take the places that Pw and Ph have
              // in the other image call, and a zero in sa[2] turns on the mask argument.
              if (item.ImageType == 6) {
                int[] sa = new int[6];
                int mask = 0;
                if (pdf.GetJPEGSize(item.Image, sa) == 0) {
                  if (sa[2] == 0) {
                    mask = 1;
                  }
                  pdf.ShowPdfJpegBox(item.Image, sa[1], sa[0], item.Image.Length, item.x, item.y + i * sInfo.m_LayHeight, cw, item.h, mask);
                }
              } else {
                pdf.ShowPdfImageBox(item.Image, item.Pw, item.Ph, item.Image.Length, item.x, item.y + i * sInfo.m_LayHeight, cw, item.h, 0);
              }
            }
          } else {
            byte[] sa = m_su.ConvJab(item.Text, m_su.CJ_SJIS_EUC);
            // Single-line items pass h - gkan and h where multi-line items pass fs and fs + gkan,
            // so a single line is sized from its box height.
            if (item.multline == false) {
              pdf.DrawLayPdf(font, sa, 0, 0, 0, item.x, item.y + i * sInfo.m_LayHeight, item.w, item.h, item.h - item.gkan, item.h, 0, item.gkan, pdf.DLT_NOTCR, gaiji, gindex, -1);
            } else {
              pdf.DrawLayPdf(font, sa, 0, 0, 0, item.x, item.y + i * sInfo.m_LayHeight, item.w, item.h, item.fs, item.fs + item.gkan, 0, item.gkan, pdf.DLT_NOTCR, gaiji, gindex, -1);
            }
          }
        }
      }

    }


    /// <summary>
    /// Draws one given item list as layout number layno instead of walking all records; a null list
    /// still gets the optional frame.
    /// </summary>
    public void SetPdfLayout(SyourokuInfo sInfo, System.Collections.ArrayList items, int layno, byte[] gaiji, byte[] gindex) {
      int j;

      if (sInfo.m_drawbox) {
        pdf.ShowPdfDrawBox(100, 150 + layno * sInfo.m_LayHeight, 1900, sInfo.m_LayHeight, 1);
      }

      if (items != null) {
        for (j = 0; j < items.Count; j++) {
          SyourokuInfo.SyourokuItem item = (SyourokuInfo.SyourokuItem)items[j];
          if (item.type == "Image") {
            int cw = item.w;
            if ((item.w * item.gkan) > (item.fs * item.h)) {
              cw = item.h * item.fs / item.gkan;
            }

            if (item.Image != null) {
              if (item.ImageType == 6) {
                int[] sa = new int[6];
                int mask = 0;
                if (pdf.GetJPEGSize(item.Image, sa) == 0) {
                  if (sa[2] == 0) {
                    mask = 1;
                  }
                  pdf.ShowPdfJpegBox(item.Image, sa[1], sa[0], item.Image.Length, item.x, item.y + layno * sInfo.m_LayHeight, cw, item.h, mask);
                }
              } else {
                pdf.ShowPdfImageBox(item.Image, item.Pw, item.Ph, item.Image.Length, item.x, item.y + layno * sInfo.m_LayHeight, cw, item.h, 0);
              }
            }
          } else {
            byte[] sa = m_su.ConvJab(item.Text, m_su.CJ_SJIS_EUC);
            if (item.multline == false) {
              pdf.DrawLayPdf(font, sa, 0, 0, 0, item.x, item.y + layno * sInfo.m_LayHeight, item.w, item.h, item.h - item.gkan, item.h, 0, item.gkan, pdf.DLT_NOTCR, gaiji, gindex, -1);
            } else {
              pdf.DrawLayPdf(font, sa, 0, 0, 0, item.x, item.y + layno * sInfo.m_LayHeight, item.w, item.h, item.fs, item.fs + item.gkan, 0, item.gkan, pdf.DLT_NOTCR, gaiji, gindex, -1);
            }
          }
        } // j = 0 ~ sItems
      }
    }

    /// <summary>
    /// オブジェクトタイプも画像タイプで表示する。
    /// </summary>
    public void SetPdfLayoutObject(SyourokuInfo sInfo, System.Collections.ArrayList items, int layno, byte[] gaiji, byte[] gindex) {
      int j;

      if (sInfo.m_drawbox) {
        pdf.ShowPdfDrawBox(100, 150 + layno * sInfo.m_LayHeight, 1900, sInfo.m_LayHeight, 1);
      }

      if (items != null) {
        for (j = 0; j < items.Count; j++) {
          SyourokuInfo.SyourokuItem item = (SyourokuInfo.SyourokuItem)items[j];
          if (item.type == "Image") {
            int cw = item.w;
            if ((item.w * item.gkan) > (item.fs * item.h)) {
              cw = item.h * item.fs / item.gkan;
            }

            if (item.Image != null) {
              if (item.ImageType == 6) {
                int[] sa = new int[6];
                int mask = 0;
                if (pdf.GetJPEGSize(item.Image, sa) == 0) {
                  if (sa[2] == 0) {
                    mask = 1;
                  }
                  pdf.ShowPdfJpegBox(item.Image, sa[1], sa[0], item.Image.Length, item.x, item.y + layno * sInfo.m_LayHeight, cw, item.h, mask);
                }
              } else {
                pdf.ShowPdfImageBox(item.Image, item.Pw, item.Ph, item.Image.Length, item.x, item.y + layno * sInfo.m_LayHeight, cw, item.h, 0);
              }
            }
          } else if (item.type == "Images") {
            // Each sub-image gets its title in a strip fs high at the top; the picture starts fs +
            // 2 lower, in the remaining height h - fs - 2.
            int k;
            for (k = 0; k < item.Images.Count; k++) {
              SyourokuInfo.SyourokuImageInfo ii = (SyourokuInfo.SyourokuImageInfo)item.Images[k];
              byte[] sa = m_su.ConvJab(ii.Title, m_su.CJ_SJIS_EUC);
              pdf.DrawLayPdf(font, sa, 0, 0, 0, ii.x, ii.y + layno * sInfo.m_LayHeight, ii.w, ii.fs, ii.fs, ii.fs, 0, 0, pdf.DLT_NOTCR, gaiji, gindex, -1);

              int yy1 = ii.y + ii.fs + 2;
              int ch1 = ii.h - ii.fs - 2;
              int cw1 = ii.w;
              // Keeps the picture's own Pw : Ph ratio. With w 300, ch1 100, Pw 400 and Ph 200, 300
              // * 200 = 60000 > 400 * 100 = 40000, so cw1 becomes 100 * 400 / 200 = 200.
              if ((ii.w * ii.Ph) > (ii.Pw * ch1)) {
                cw1 = ch1 * ii.Pw / ii.Ph;
              }

              if (ii.Image != null) {
                if (ii.ImageType == 6) {
                  int[] sa1 = new int[6];
                  int mask = 0;
                  if (pdf.GetJPEGSize(ii.Image, sa1) == 0) {
                    if (sa1[2] == 0) {
                      mask = 1;
                    }
                    pdf.ShowPdfJpegBox(ii.Image, sa1[1], sa1[0], ii.Image.Length, ii.x, yy1 + layno * sInfo.m_LayHeight, cw1, ch1, mask);
                  }
                } else {
                  pdf.ShowPdfImageBox(ii.Image, ii.Pw, ii.Ph, ii.Image.Length, ii.x, yy1 + layno * sInfo.m_LayHeight, cw1, ch1, 0);
                }
              }
            }
          } else {
            // Each line uses its own position and box, but the size values still come from the
            // parent item, as in the other overloads.
            System.Collections.ArrayList tns = item.GetLines();
            int i;

            for (i = 0; i < tns.Count; i++) {
              SyourokuInfo.SyourokuLineInfo li = (SyourokuInfo.SyourokuLineInfo)tns[i];
              byte[] sa = m_su.ConvJab(li.Text, m_su.CJ_SJIS_EUC);
              if (item.multline == false) {
                pdf.DrawLayPdf(font, sa, 0, 0, 0, li.x, li.y + layno * sInfo.m_LayHeight, li.w, li.h, item.h - item.gkan, item.h, 0, item.gkan, pdf.DLT_NOTCR, gaiji, gindex, -1);
              } else {
                pdf.DrawLayPdf(font, sa, 0, 0, 0, li.x, li.y + layno * sInfo.m_LayHeight, li.w, li.h, item.fs, item.fs + item.gkan, 0, item.gkan, pdf.DLT_NOTCR, gaiji, gindex, -1);
              }
            }
          }
        } // j = 0 ~ sItems
      }
    }

    public void EndPage() {
      pdf.EndPdfPage();
    }

    /// <summary>
    /// Returns the document bytes produced by makePDF, after the last EndPage.
    /// </summary>
    public byte[] Close() {
      byte[] ret = pdf.makePDF();
      return ret;
    }
  }
}
