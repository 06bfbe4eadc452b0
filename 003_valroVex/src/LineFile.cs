/*
 * Reads lines from a file, a byte array or a memory stream and decodes each line to a string with
 * the chosen encoding. A line may end in LF or in CR LF. An Open overload must be called before
 * ReadLine, and it sets the stream that Read and Seek forward to; the file stream is checked
 * first. ReadLine pulls fixed-size chunks into a reused buffer and keeps its place between calls.
 * When a line spans chunks, MargeLineBuf joins the pieces. Close only closes a file stream.
 */
using System.IO;
using System.Text;
using quaneTro;

namespace valroVex {
  /// <summary>
  ///	ＬｉｎｅＦｉｌｅ : テキストファイル、または、ｂｙｔｅ＠配列を１行ごとに
  /// 読みこんで、文字列として戻す。
  ///	Revision No   : $Revision: 1 $
  ///	Last Change On: $Date: 04/02/26 19:52 $
  /// </summary>
  public class LineFile {
    /// <summary>
    /// Chunk size; the buffer is allocated from it on the first ReadLine and every refill asks for
    /// this many bytes.
    /// </summary>
    public int bufsize = 2048;

    private Encoding enc;
    private FileStream fs = null;
    private MemoryStream ms = null;
    private byte[] buf = null;
    /// <summary>
    /// bufLen is the count of valid bytes in buf and bufPos the next unread one; when they are
    /// equal, ReadLine refills the buffer.
    /// </summary>
    private int bufLen = 0;
    private int bufPos = 0;

    /// <summary>
    /// Counts every byte scanned by ReadLine across all calls, newline bytes included.
    /// </summary>
    public int curPos = 0;
    public long Length = 0;


    public LineFile() {
    } // Constractor

    /// <summary>
    /// ファイルをOPENする
    /// </summary>
    public bool Open(string fname, Encoding lenc) {
      bool ret = true;

      // Only the file overload falls back to Shift-JIS on a null encoding; the byte-array and
      // stream overloads keep whatever is passed.
      if (lenc == null) {
        enc = Encoding.GetEncoding("SHIFT-JIS");
      } else {
        enc = lenc;
      }

      try {
        fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
        Length = fs.Length;
      } catch {
        ret = false;
      }
      return ret;
    }

    /// <summary>
    /// byte[]をOPENする
    /// </summary>
    public bool Open(byte[] tbuf, Encoding lenc) {
      bool ret = true;

      enc = lenc;
      try {
        ms = new MemoryStream(tbuf);
        Length = ms.Length;
      } catch {
        ret = false;
      }
      return ret;
    }

    /// <summary>
    /// MemoryStreamをOPENする
    /// </summary>
    public bool Open(MemoryStream lms, Encoding lenc) {
      bool ret = true;

      enc = lenc;
      try {
        // The caller's stream is used from its current position and is not closed by Close.
        ms = lms;
        Length = ms.Length;
      } catch {
        ret = false;
      }
      return ret;
    }

    public long Seek(long offset, System.IO.SeekOrigin origin) {
      long ret = -1;
      if (fs != null) {
        ret = fs.Seek(offset, origin);
      } else if (ms != null) {
        ret = ms.Seek(offset, origin);
      }
      return ret;
    }

    private int Read(byte[] buf, int len) {
      int ret = -1;
      if (fs != null) {
        ret = fs.Read(buf, 0, len);
      } else if (ms != null) {
        ret = ms.Read(buf, 0, len);
      }
      return ret;
    }

    /// <summary>
    /// byte[]の改行までの部分を作って戻す
    /// </summary>
    public byte[] MargeLineBuf(byte[] lbuf, byte[] buf, int pos, int len) {
      byte[] ret = null;
      int i;
      if (lbuf == null) {
        ret = new byte[len];
        for (i = 0; i < len; i++) {
          ret[i] = buf[pos + i];
        }
      } else {
        ret = new byte[lbuf.Length + len];
        for (i = 0; i < lbuf.Length; i++) {
          ret[i] = lbuf[i];
        }

        for (i = 0; i < len; i++) {
          ret[lbuf.Length + i] = buf[pos + i];
        }

      }
      return ret;
    }

    /// <summary>
    /// １行読んで戻す
    /// </summary>
    public string ReadLine() {
      byte[] lbuf = null;
      string ret = null;

      if (buf == null) {
        buf = new byte[bufsize];
      }

      int ex = 0;
      while (ex == 0) {
        if (bufLen == bufPos) {
          bufLen = Read(buf, bufsize);
          bufPos = 0;
        }

        // A zero-byte read means no data is left; any partial line gathered so far is returned
        // after the loop.
        if (bufLen == 0) {
          ex = 1;
        } else {
          int pos = bufPos;
          while (bufPos < bufLen) {
            curPos++;
            if (buf[bufPos] == '\n') {
              int len = bufPos - pos;
              // Drops the CR of a CR LF pair in the same chunk, so "ab" followed by CR LF yields
              // len 2.
              if (len > 0 && buf[bufPos - 1] == 13) {
                len--;
              }
              lbuf = MargeLineBuf(lbuf, buf, pos, len);
              bufPos++;

              ret = enc.GetString(lbuf);
              return (ret);
            }
            bufPos++;
          }

          // No newline was found in this chunk, so its remainder is kept in lbuf without a
          // trailing CR, and both counters are reset to force a refill.
          if (pos < bufPos) {
            if (buf[bufPos - 1] == 13) {
              lbuf = MargeLineBuf(lbuf, buf, pos, (bufPos - pos - 1));
            } else {
              lbuf = MargeLineBuf(lbuf, buf, pos, (bufPos - pos));
            }
            bufPos = 0;
            bufLen = 0;
          }

        }
      }

      // Null comes back only when no bytes remain; a last line without a newline is still
      // returned.
      if (lbuf != null) {
        ret = enc.GetString(lbuf);
      }

      return (ret);
    }

    public void Close() {
      if (fs != null) {
        fs.Close();
      }
    }
  }
}
