/*
 * Fronts a ZdbServer that holds several database objects, remote or local. It runs searches across
 * all of them and merges the results, and it forwards single-object requests to one object chosen
 * by number. OpenZdbServer must succeed first. Kensaku and JunKensaku create one worker per entry
 * in remotear. When m_local is 0 the workers run on separate threads, all joined before merging;
 * otherwise they run one after another. MargeMap joins bitmap results in server order, and ranked
 * results are pooled and sorted by value, highest first.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Threading;
using quaneTro;
using cyviVo;

namespace valroVex {

  /// <summary>
  /// JcLib関連で必要な、複数のZdb同時処理にかかわるソースアルゴリズム
  /// 現状、Kensaku, JunKensakuが実装され動作している。
  ///         Revision No   : $Revision: 7 $
  ///         Last Change On: $Date: 06/10/13 15:29 $
  /// </summary>
  public class ZdbClass {
    /// <summary>
    /// Created up front but usable only after OpenZdbServer succeeds; a failed open sets it to
    /// null.
    /// </summary>
    public ZdbServer m_zserver = new ZdbServer();

    public bool Local = false;
    public int ErrorNo = 0;

    public string m_dn = "";

    /// <summary>
    /// ZdbServerをOpenする
    /// </summary>
    public bool OpenZdbServer(string dir, string dn) {
      // Reads ZConnectInfo.xml in dn, joined with a backslash, to choose local or remote mode. If
      // the file is absent, a built-in document with local set to False is used, so the remote
      // Open is tried.
      m_dn = dn;

      XmlDocument xml;
      string fname;
      XmlNode nod;

      fname = dn + "\\ZConnectInfo.xml";
      xml = new XmlDocument();
      if (File.Exists(fname)) {
        xml.Load(fname);
      } else {
        xml.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><contactnumber/><contactpasswd/><local>False</local></top>");
      }
      nod = xml.SelectSingleNode("/top");
      Local = XmlUtil.GetInnerBool(nod, "local", false);

      if (!Local) {
        if (!m_zserver.Open(dn, "")) {
          // On failure the server object is dropped and ErrorNo becomes -1, so this instance
          // cannot be used for searches afterwards.
          m_zserver = null;
          ErrorNo = -1;
          return (false);
        }
      } else {
        if (!m_zserver.LocalOpen(dn, dir, "")) {
          m_zserver = null;
          ErrorNo = -1;
          return (false);
        }
      }
      return (true);
    }

    /// <summary>
    /// Joins each worker's bitmap into one map of cnt bits, placing each worker's zcount bits after
    /// those of the workers before it. The result has (cnt - 1) / 8 + 1 bytes, so cnt 20 gives 3
    /// bytes; cnt 0 or less returns null.
    /// </summary>
    public byte[] MargeMap(ArrayList thar, int cnt) {
      byte[] ret = null;

      if (cnt > 0) {
        ret = new byte[(cnt - 1) / 8 + 1];

        ByteFunc bf = new ByteFunc();
        int i, j, k;
        KensakuThread tg;
        int mod = 0;
        int adrs = 0;

        for (i = 0; i < thar.Count; i++) {
          tg = (KensakuThread)thar[i];
          if (tg.map != null) {
            // When the running bit offset is byte-aligned, the worker's bytes are copied whole.
            // Otherwise each of its zcount bits is tested with bm_qus and set with bm_set at adrs
            // + j. With zcounts 16 and 5, the second map starts at bit 16 and is still copied
            // whole, but a third would start at bit 21 and go bit by bit.
            mod = adrs % 8;
            if (mod == 0) {
              for (k = 0; k < tg.map.Length; k++) {
                ret[k + adrs / 8] = tg.map[k];
              }
            } else {
              for (j = 0; j < tg.zcount; j++) {
                if (bf.bm_qus(tg.map, j) == 1) {
                  bf.bm_set(ret, adrs + j);
                }
              }
            }
          }
          // The offset advances by zcount even when a worker returned no map, so that range stays
          // zero.
          adrs += tg.zcount;
        } // i = 0 ~ thar.count
      }
      return ret;
    }

    /// <summary>
    /// Zdbを検索します。
    /// </summary>
    public byte[] Kensaku(string key, string moji, int cnt) {
      byte[] ret = null;

      ArrayList thar = new ArrayList();
      KensakuThread tg;
      int k;

      // With m_local 0 each search runs on its own thread, and all are joined before merging; any
      // other value runs them in turn on the calling thread.
      if (m_zserver.m_local == 0) {
        for (k = 0; k < m_zserver.remotear.Count; k++) {
          tg = new KensakuThread();
          tg.remote = (ZRtObject)m_zserver.remotear[k];
          // When zdnar has entries, it is indexed in step with remotear: pair k gives the two
          // values passed to LocalSetIdxDn before that object's search.
          if (m_zserver.zdnar.Count > 0) {
            string[] zdn = (string[])m_zserver.zdnar[k];
            tg.remote.LocalSetIdxDn(zdn[0], zdn[1]);
          }
          tg.key = key;
          tg.moji = moji;
          tg.tH = new Thread(new ThreadStart(tg.GoThread));
          tg.tH.Start();
          thar.Add(tg);
        }

        for (k = 0; k < thar.Count; k++) {
          tg = (KensakuThread)thar[k];
          tg.tH.Join();
        }
      } else {
        for (k = 0; k < m_zserver.remotear.Count; k++) {
          tg = new KensakuThread();
          tg.remote = (ZRtObject)m_zserver.remotear[k];
          if (m_zserver.zdnar.Count > 0) {
            string[] zdn = (string[])m_zserver.zdnar[k];
            tg.remote.LocalSetIdxDn(zdn[0], zdn[1]);
          }
          tg.key = key;
          tg.moji = moji;
          tg.GoThread();
          thar.Add(tg);
        }
      }
      ret = MargeMap(thar, cnt);

      return ret;
    }

    /// <summary>
    /// Kensakuスレッド
    /// </summary>
    public class KensakuThread {
      public ZRtObject remote;
      public string key = "";
      public string moji = "";
      public int zcount = -1;
      public byte[] map;
      public Thread tH;

      public void GoThread() {
        zcount = remote.GetCopyCount();
        map = remote.Kensaku(key, moji);
      }
    } // Class KensakuThread

    /// <summary>
    /// JunKensakuスレッド
    /// </summary>
    public class JunKensakuThread {
      public ZRtObject remote;
      public string moji = "";
      public int zcount = -1;
      public int xab;
      public int xcl;
      public int ptotal;
      public int[] irate;
      public ArrayList ret;
      public Thread tH;

      public void GoThread() {
        ret = remote.JunKensaku(moji, xab, xcl, irate, ptotal);
      }
    } // Class JunKensakuThread

    /// <summary>
    /// JunItemInfoの比較用Classです。
    /// </summary>
    public class JunItemComparer : IComparer {
      public int Compare(object x, object y) {
        KZClass.JunItemInfo th, ta;

        th = (KZClass.JunItemInfo)x;
        ta = (KZClass.JunItemInfo)y;

        int ret = 0;
        if (th.value < ta.value) {
          ret = 1;
        } else if (th.value > ta.value) {
          ret = -1;
        }
        return ret;
      }
    } // Class JunItemComparer

    /// <summary>
    /// JunKensakuスレッドからの戻りarをつぎ合わせて、整列して
    /// JunNoの配列（２入り）に直して戻す関数です。
    /// </summary>
    public int[][] MakeJunNo(ArrayList jar) {
      int[][] ret = null;

      if (jar.Count > 0) {
        ret = new int[jar.Count][];
        for (int i = 0; i < jar.Count; i++) {
          KZClass.JunItemInfo ji = (KZClass.JunItemInfo)jar[i];
          ret[i] = new int[2];
          ret[i][0] = ji.no;
          ret[i][1] = (int)ji.value;
        }
      }
      return ret;
    }

    /// <summary>
    /// JunKensakuスレッドからの戻りarをつぎ合わせて、整列して
    /// </summary>
    public int[][] SortResult(ArrayList thar) {
      ArrayList tar = new ArrayList();
      int j, i;
      JunKensakuThread jt;
      KZClass.JunItemInfo jk;

      for (j = 0; j < thar.Count; j++) {
        jt = (JunKensakuThread)thar[j];
        for (i = 0; i < jt.ret.Count; i++) {
          jk = (KZClass.JunItemInfo)jt.ret[i];
          tar.Add(jk);
        }
      }
      JunItemComparer jic = new JunItemComparer();
      tar.Sort(jic);
      int[][] ret = MakeJunNo(tar);
      return ret;
    }

    /// <summary>
    /// ＪＣライブラリで入順度検索する
    /// </summary>
    public int[][] JunKensaku(string moji, int xab, int xcl, int[] irate, int ptotal, int cnt) {
      int[][] ret = null;
      ArrayList thar = new ArrayList();
      JunKensakuThread tg;
      int k;

      if (m_zserver.m_local == 0) {
        for (k = 0; k < m_zserver.remotear.Count; k++) {
          tg = new JunKensakuThread();
          tg.remote = (ZRtObject)m_zserver.remotear[k];
          if (m_zserver.zdnar.Count > 0) {
            string[] zdn = (string[])m_zserver.zdnar[k];
            tg.remote.LocalSetIdxDn(zdn[0], zdn[1]);
          }
          tg.moji = moji;
          tg.xab = xab;
          tg.xcl = xcl;
          tg.irate = irate;
          tg.ptotal = ptotal;
          tg.tH = new Thread(new ThreadStart(tg.GoThread));
          tg.tH.Start();
          thar.Add(tg);
        }

        for (k = 0; k < thar.Count; k++) {
          tg = (JunKensakuThread)thar[k];
          tg.tH.Join();
        }
      } else {
        for (k = 0; k < m_zserver.remotear.Count; k++) {
          tg = new JunKensakuThread();
          tg.remote = (ZRtObject)m_zserver.remotear[k];
          if (m_zserver.zdnar.Count > 0) {
            string[] zdn = (string[])m_zserver.zdnar[k];
            tg.remote.LocalSetIdxDn(zdn[0], zdn[1]);
          }
          tg.moji = moji;
          tg.xab = xab;
          tg.xcl = xcl;
          tg.irate = irate;
          tg.ptotal = ptotal;
          tg.GoThread();
          thar.Add(tg);
        }
      }

      ret = SortResult(thar);
      return ret;
    }

    public int GetZdbNo() {
      return m_zserver.m_tno;
    }

    /// <summary>
    /// Each method below picks one object, through GetMyObject with zno or GetMyObjectByNo with no,
    /// and forwards the call. If no object is found, it returns null, an empty string, or nothing.
    /// </summary>
    public void CopyGaiji(string cdinfo, byte[][] gaiji, int zno) {
      ZRtObject remote;

      remote = m_zserver.GetMyObject(zno);
      if (remote != null) {
        remote.CopyGaiji(cdinfo, gaiji);
      }
    }

    public void CopyPatDatas(string cdinfo, int pver, string ks, string file, int kstype, byte[] dat, int zno) {
      ZRtObject remote;

      remote = m_zserver.GetMyObject(zno);
      if (remote != null) {
        remote.CopyPatDatas(cdinfo, pver, ks, file, kstype, dat);
      }
    }

    public void CopyPatDatas(string cdinfo, int pver, string ks, string file, int kstype, int zno) {
      ZRtObject remote;

      remote = m_zserver.GetMyObject(zno);
      if (remote != null) {
        remote.CopyPatDatas(cdinfo, pver, ks, file, kstype);
      }
    }


    public void SetCopyCount(int cnt, int zno) {
      ZRtObject remote;

      remote = m_zserver.GetMyObject(zno);
      if (remote != null) {
        remote.SetCopyCount(cnt);
      }
    }

    /// <summary>
    /// Always passes 0 to the object and returns true, even when no object matches.
    /// </summary>
    public bool PatDbToh(int zno) {
      ZRtObject remote;

      remote = m_zserver.GetMyObject(zno);
      if (remote != null) {
        remote.PatDbToh(0);
      }
      return true;
    }

    public int[] GetPatDbToh(int zno) {
      int[] ret = null;
      ZRtObject remote;

      remote = m_zserver.GetMyObject(zno);
      if (remote != null) {
        ret = remote.GetPatDbToh();
      }
      return ret;
    }

    public byte[] GetSgmlByPage(int zno, string cdinfo, string ks, string file, string eban, int page) {
      byte[] ret = null;
      ZRtObject remote;

      remote = m_zserver.GetMyObject(zno);
      if (remote != null) {
        ret = remote.GetSgmlByPage(cdinfo, ks, file, eban, page);

      }
      return ret;
    }

    public string GetPageXml(int no, string cdinfo, string ks, string file, string eban, int pver, string[] sdo, int page, int fs, int fh, int gkan) {
      string ret = "";
      ZRtObject remote;

      remote = m_zserver.GetMyObjectByNo(no);
      if (remote != null) {
        ret = remote.GetPageXml(cdinfo, ks, file, eban, pver, sdo, page, fs, fh, gkan);
      }
      return ret;
    }

    public byte[] GetImageData(int no, string cdinfo, string ks, string file, int id, int bgflg) {
      byte[] ret = null;
      ZRtObject remote;

      remote = m_zserver.GetMyObjectByNo(no);
      if (remote != null) {
        ret = remote.GetImageData(cdinfo, ks, file, id, bgflg);
      }
      return ret;
    }

    public byte[] GetRawImageData(int no, string cdinfo, string ks, string file, int id) {
      byte[] ret = null;
      ZRtObject remote;

      remote = m_zserver.GetMyObjectByNo(no);
      if (remote != null) {
        ret = remote.GetRawImageData(cdinfo, ks, file, id);
      }
      return ret;
    }

    public byte[][] GetGaiji(int no, string cdinfo) {
      byte[][] ret = null;
      ZRtObject remote;

      remote = m_zserver.GetMyObjectByNo(no);
      if (remote != null) {
        ret = remote.GetGaiji(cdinfo);
      }
      return ret;
    }

    public string GetDrjImageNos(int no, string cdinfo, string ks, string file) {
      string ret = "";
      ZRtObject remote;

      remote = m_zserver.GetMyObjectByNo(no);
      if (remote != null) {
        ret = remote.GetDrjImageNos(cdinfo, ks, file);
      }
      return ret;
    }

    public string GetSdoXml(int no, string cdinfo, string ks, string file, string[] Sdo) {
      string ret = "";
      ZRtObject remote;

      remote = m_zserver.GetMyObjectByNo(no);
      if (remote != null) {
        ret = remote.GetSdoXml(cdinfo, ks, file, Sdo);
      }
      return ret;
    }

    public string GetZubanInfo(int zno, string cdinfo, string ks, string file) {
      string ret = "";
      ZRtObject remote;

      remote = m_zserver.GetMyObject(zno);
      if (remote != null) {
        ret = remote.GetZubanInfo(cdinfo, ks, file);
      }
      return ret;
    }

    public string GetSdoText(int zno, string cdinfo, string ks, string file, string[] sdo) {
      string ret = "";
      ZRtObject remote;

      remote = m_zserver.GetMyObject(zno);
      if (remote != null) {
        ret = remote.GetSdoText(cdinfo, ks, file, sdo);
      }
      return ret;
    }

    public string[] GetSdoTexts(int zno, string cdinfo, string ks, string file, string[] sdo) {
      string[] ret = null;
      ZRtObject remote;

      remote = m_zserver.GetMyObject(zno);
      if (remote != null) {
        ret = remote.GetSdoTexts(cdinfo, ks, file, sdo);
      }
      return ret;
    }

    /// <summary>
    /// GetPdfData:PDFデータを取得する
    /// </summary>
    public byte[] GetPdfData(int zno, string cdinfo, string ks, string file, int maxpage, string[] sdo) {
      byte[] ret = null;
      ZRtObject remote;

      remote = m_zserver.GetMyObject(zno);
      if (remote != null) {
        ret = remote.GetPdfData(cdinfo, ks, file, maxpage, sdo);
      }
      return ret;
    }

    /// <summary>
    /// GetLayoutData:レイアウトの情報を取得する
    /// </summary>
    public string GetLayoutData(int no, string cdinfo, string ks, string file, int ino, string nai) {
      string ret = "";
      ZRtObject remote;

      remote = m_zserver.GetMyObjectByNo(no);
      if (remote != null) {
        ret = remote.GetLayoutData(cdinfo, ks, file, ino, nai);
      }
      return ret;
    }

    /// <summary>
    /// GetSyourokuDoc:抄録の情報を取得する
    /// </summary>
    public string GetSyourokuDoc(int no, string cdinfo, string ks, string file, int ino, string nai) {
      string ret = "";
      ZRtObject remote;

      remote = m_zserver.GetMyObjectByNo(no);
      if (remote != null) {
        ret = remote.GetSyourokuDoc(cdinfo, ks, file, ino, nai);
      }
      return ret;
    }

    /// <summary>
    /// Asks every object in remotear, in list order, to build its copy list.
    /// </summary>
    public void MakeCopyList() {
      int k;
      ZRtObject remote;
      for (k = 0; k < m_zserver.remotear.Count; k++) {
        remote = (ZRtObject)m_zserver.remotear[k];
        remote.MakeCopyList();
      }
    }
  } // Class ZdbClass
}
