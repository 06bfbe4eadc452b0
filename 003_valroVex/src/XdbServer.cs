/*
 * Holds a list of connections to JCodeRtObject databases and sends calls to one of them by
 * position or by name. Open and SOpen fill the list in remote mode with .NET Remoting TCP proxies.
 * LocalOpen and Create fill it with objects in the same process that are set up from a directory
 * and a db name. m_local selects the mode, and Close releases entries only in local mode. Every
 * opener does nothing when the list already has entries, so the first set of connections stays
 * until Close clears it. Most write operations go to entry 0.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels;
using System.Xml;
using System.IO;
using quaneTro;

namespace valroVex
{
    public class XdbServer
    {
        /// <summary>
        /// RemoteInfo entries; their order sets the indexes that GetMyObject(int), ContactPort and
        /// UserJCodePort use.
        /// </summary>
        public ArrayList remotear = null;
        /// <summary>
        /// 0 means remote mode. LocalOpen sets it to 1, and Open then forwards to LocalOpen, and
        /// Close releases entries.
        /// </summary>
        public int m_local = 0;
        /// <summary>
        /// Read from config and used as an index into remotear, not as a network port; -1 until a
        /// config has been read.
        /// </summary>
        public int ContactPort = -1;
        public int UserJCodePort = -1;
        public string m_localdn = "";

        public class RemoteInfo
        {
            public JCodeRtObject remote = null;
            public string host = "";
            public string name = "";
            public string title = "";
        }
        
        public class SubRemoteInfo
        {
            public JCodeRtObject remote = null;
            public string co = "";
            public string table = "";
            public string name = "";
            public string host = "";
            public int port = -1;
        }
        
        public class CoInfo
        {
            public string key = "";
            public string name = "";
            public ArrayList tables = new ArrayList();
        }
        
        public class TableInfo
        {
            public string key = "";
            public string name = "";
        }
        
        public XdbServer()
        {
            remotear = new ArrayList();
        }

        /// <summary>
        /// Connects to one server given directly. It returns false in local mode or when any
        /// exception occurs, and true otherwise, even when the list was already filled.
        /// </summary>
        public bool SOpen(string host, string port, string name, string title, string appcode)
        {
            if (m_local == 0)
            {
                try
                {
                    if (remotear.Count == 0)
                    {
                        System.Collections.Hashtable props = new System.Collections.Hashtable();
                        // With port 0 the channel picks a free local port instead of listening on
                        // a fixed one.
                        props["port"] = (int)0;
                        props["name"] = "";
                        props["secure"] = (bool)true;
                        BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
                        TcpChannel myClientChannel = new TcpChannel(props, null, provider);
                        ChannelServices.RegisterChannel(myClientChannel, false);

                        // GetObject only builds a proxy. The GetPatDbName call below is the first
                        // real round trip, so an unreachable server throws there and SOpen returns
                        // false.
                        JCodeRtObject remote = (JCodeRtObject)Activator.GetObject(typeof(JCodeRtObject), "tcp://" + host + ":" + port.ToString() + "/JCodeRtObject");
                        if (remote != null)
                        {
                            RemoteInfo ri = new RemoteInfo();
                            ri.remote = remote;
                            ri.host = host;
                            ri.name = name;
                            ri.title = title;
                            ri.remote.GetPatDbName();
                            remotear.Add(ri);
                        }
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the server list from xdn and adds one proxy for each dbs entry that has both a
        /// host and a port. Only SocketException is caught here, so XML or file errors reach the
        /// caller.
        /// </summary>
        public bool Open(string xdn, string appcode)
        {
            if (m_local == 0)
            {
                try
                {
                    if (remotear.Count == 0)
                    {
                        System.Collections.Hashtable props = new System.Collections.Hashtable();
                        props["port"] = (int)0;
                        props["name"] = "";
                        props["secure"] = (bool)true;
                        BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
                        TcpChannel myClientChannel = new TcpChannel(props, null, provider);
                        ChannelServices.RegisterChannel(myClientChannel, false);
                        // A config file named for this machine takes priority over the shared
                        // connectserver.xml.
                        string confn = xdn + "\\connectserver-" + Environment.MachineName + ".xml";
                        if (!File.Exists(confn))
                        {
                            confn = xdn + "\\connectserver.xml";
                        }
                     
                        if (File.Exists(confn))
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(confn);
                            XmlNode dbsnode = doc.SelectSingleNode("/top/dbs");
                            for (int i = 0; i < dbsnode.ChildNodes.Count; i++)
                            {
                                string host = XmlUtil.GetInnerText(dbsnode.ChildNodes[i], "host", "");
                                int port = XmlUtil.GetInnerInt(dbsnode.ChildNodes[i], "port", -1);
                                string name = XmlUtil.GetInnerText(dbsnode.ChildNodes[i], "name", "");
                                string title = XmlUtil.GetInnerText(dbsnode.ChildNodes[i], "title", "");
                                if (host != "" && port != -1)
                                {
                                    JCodeRtObject remote = (JCodeRtObject)Activator.GetObject(typeof(JCodeRtObject), "tcp://" + host + ":" + port.ToString() + "/JCodeRtObject");
                                    if (remote != null)
                                    {
                                        RemoteInfo ri = new RemoteInfo();
                                        ri.remote = remote;
                                        ri.host = host;
                                        ri.name = name;
                                        ri.title = title;
                                        // Touches the server now, so a connection failure ends
                                        // Open before the entry is added.
                                        ri.remote.GetPatDbName();
                                        remotear.Add(ri);
                                    }
                                }
                            }
                            dbsnode = doc.SelectSingleNode("/top");
                            ContactPort = XmlUtil.GetInnerInt(dbsnode, "ContactPort", 0);
                            UserJCodePort = XmlUtil.GetInnerInt(dbsnode, "UserJCodePort", 0);
                        }
                    }
                    return true;
                }

                catch (System.Net.Sockets.SocketException)
                {
                    return false;
                }
            }
            else
            {
                return LocalOpen(m_localdn, "DB", "DB", appcode);
            }
        }

        /// <summary>
        /// Maps a channel port to its db name through serviceenv.xml in cdn. It returns "" when the
        /// file or a matching channel is missing.
        /// </summary>
        public string GetDbByPort(string cdn, int port)
        {
            string ret = "";
            string confn = cdn + "\\serviceenv.xml";
            if (File.Exists(confn))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(confn);
                XmlNode node = doc.SelectSingleNode("/serviceenv/channels/channel[port='" + port.ToString() + "']/db");
                if (node != null)
                {
                    ret = node.InnerText;
                }
            }
            return ret;
        }

        /// <summary>
        /// Sets local mode first, so Close will later uninitialise whatever this adds. It returns
        /// true in every case, even when no config exists and the list stays empty.
        /// </summary>
        public bool LocalOpen(string xdn, string name, string title, string appcode)
        {
            m_local = 1;

            if (remotear.Count == 0)
            {
                string confn = xdn + "\\connectserver.xml";
                if (File.Exists(confn))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(confn);
                    XmlNode dbsnode = doc.SelectSingleNode("/top/dbs");
                    for (int i = 0; i < dbsnode.ChildNodes.Count; i++)
                    {
                        string host = XmlUtil.GetInnerText(dbsnode.ChildNodes[i], "host", "");
                        int port = XmlUtil.GetInnerInt(dbsnode.ChildNodes[i], "port", -1);
                        name = XmlUtil.GetInnerText(dbsnode.ChildNodes[i], "name", "");
                        title = XmlUtil.GetInnerText(dbsnode.ChildNodes[i], "title", "");
                        // The db name is looked up per entry. An entry without a matching channel
                        // gets "" and is still initialised.
                        string db = GetDbByPort(xdn, port);
                        if (host != "" && port != -1)
                        {
                            RemoteInfo ri = new RemoteInfo();
                            ri.remote = new JCodeRtObject();
                            ri.remote.InitDir(xdn, port, appcode);
                            ri.remote.InitXdb(db);
                            ri.host = host;
                            ri.name = name;
                            ri.title = title;
                            remotear.Add(ri);
                        }
                    }
                    dbsnode = doc.SelectSingleNode("/top");
                    ContactPort = XmlUtil.GetInnerInt(dbsnode, "ContactPort", 0);
                    UserJCodePort = XmlUtil.GetInnerInt(dbsnode, "UserJCodePort", 0);
                }
                else
                {
                    // Fallback when there is no connectserver.xml: only the first channel in
                    // serviceenv.xml is used, with port 29345 when none is given. The name and
                    // title come from the parameters.
                    confn = xdn + "\\serviceenv.xml";
                    if (File.Exists(confn))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(confn);
                        XmlNode chnnode = doc.SelectSingleNode("/serviceenv/channels/channel");
                        if (chnnode != null)
                        {
                            int port = XmlUtil.GetInnerInt(chnnode, "port", 29345);
                            string db = XmlUtil.GetInnerText(chnnode, "db", "");
                            if (db != "")
                            {
                                RemoteInfo ri = new RemoteInfo();
                                ri.remote = new JCodeRtObject();
                                ri.remote.InitDir(xdn, port, appcode);
                                ri.remote.InitXdb(db);
                                ri.host = "localhost";
                                ri.name = name;
                                ri.title = title;
                                remotear.Add(ri);
                            }
                        }
                    }
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Only entries made in the same process are uninitialised and dropped. Remote proxies stay
        /// in the list.
        /// </summary>
        public void Close()
        {
            if (m_local == 1)
            {
                for (int i = 0; i < remotear.Count; i++)
                {
                    RemoteInfo ri = (RemoteInfo)remotear[i];
                    ri.remote.UnInitXdb();
                }
                remotear.Clear();
            }
        }

        /// <summary>
        /// Adds one entry in the same process when the list is empty. It does not set m_local, so
        /// Close releases it only if local mode is set by other means.
        /// </summary>
        public bool Create(string xdn, string db, int port, string host, string name, string title, string appcode)
        {
            if (remotear.Count == 0)
            {
                RemoteInfo ri = new RemoteInfo();
                ri.remote = new JCodeRtObject();
                ri.remote.InitDir(xdn, port, appcode);
                ri.remote.InitXdb(db);
                ri.host = host;
                ri.name = name;
                ri.title = title;
                remotear.Add(ri);
            }
            return true;
        }

        /// <summary>
        /// Returns -1 when nothing is connected or any exception is thrown, and otherwise the value
        /// that entry 0 reports.
        /// </summary>
        public int IsInitDb()
        {
            int ret  = -1;
            try
            {
                if (remotear.Count > 0)
                {
                    RemoteInfo ri = (RemoteInfo)remotear[0];
                    ret = ri.remote.IsInitDb();
                }
            }
            catch (System.Net.Sockets.SocketException)
            {
            }
            catch (System.Exception)
            {
            }
            return ret;
        }

        public bool InitDb(string dn)
        {
            bool ret = false;
            if (remotear.Count > 0)
            {
                RemoteInfo ri = (RemoteInfo)remotear[0];
                ret = ri.remote.InitDb(dn);
            }
            return ret;
        }

        /// <summary>
        /// Returns the index of the first entry whose GetCos list matches co under
        /// StringUtil.IsAttrs. It falls back to 0 when none matches, and returns -1 if a call
        /// throws, which makes GetMyObject return null.
        /// </summary>
        public int GetRemoteNoByCo(string co)
        {
            int ret = 0;
            try
            {
                for (int i = 0; i < remotear.Count; i++)
                {
                    RemoteInfo ri = (RemoteInfo)remotear[i];
                    string[] ks = ri.remote.GetCos();
                    if (StringUtil.IsAttrs(ks, co))
                    {
                        return i;
                    }
                }
            }
            catch
            {
                ret = -1;
            }
            return ret;
        }
        
        public string[][] GetPathInfo(string co, string table, string outkeys)
        {
            string[][] ret = null;
            JCodeRtObject rt = GetMyObject(GetRemoteNoByCo(co));
            if (rt != null)
            {
                ret = rt.GetPathInfo(co, table, outkeys);
            }
            return ret;
        }

        public string[][] UpdateTable(string co, string table, string[] dat, string conmsg)
        {
            string[][] ret = null;
            JCodeRtObject rt = GetMyObject(0);
            if (rt != null)
            {
                ret = rt.UpdateTable(co, table, dat, conmsg);
            }
            return ret;
        }

        /// <summary>
        /// Always null, so AddCo returns false while the list is empty.
        /// </summary>
        public JCodeRtObject AddRemote()
        {
            return null;
        }

        public bool AddCo(string co, string title)
        {
            bool ret = false;
            JCodeRtObject rt = GetMyObject(0);
            if (rt == null)
            {
                rt = AddRemote();
            }
            if (rt != null)
            {
                ret = rt.AddCo(co, title);
            }
            return ret;
        }

        public bool AddTable(string co, string table, string title, string[] dbdat)
        {
            bool ret = false;
            JCodeRtObject rt = GetMyObject(0);
            if (rt != null)
            {
                ret = rt.AddTable(co, table, title, dbdat);
            }
            return ret;
        }

        public RemoteInfo GetRemoteInfo(int no)
        {
            // Only the upper bound is checked.
            if (no < remotear.Count)
            {
                RemoteInfo ri = (RemoteInfo)remotear[no];
                return ri;
            }
            return null;
        }

        /// <summary>
        /// Matches on the configured name, and the first match wins.
        /// </summary>
        public JCodeRtObject GetMyObject(string pdb)
        {
            for (int i = 0; i < remotear.Count; i++)
            {
                RemoteInfo ri = (RemoteInfo)remotear[i];
                if (ri.name == pdb)
                {
                    return ri.remote;
                }
            }
            return null;
        }

        public JCodeRtObject GetMyObject(int no)
        {
            if (no >= 0 && no < remotear.Count)
            {
                RemoteInfo ri = (RemoteInfo)remotear[no];
                return ri.remote;
            }
            return null;
        }

        public JCodeRtObject GetContactObject()
        {
            // Before a config has been read ContactPort is -1 and null is returned. An index past
            // the list also gives null.
            if (ContactPort != -1 && ContactPort < remotear.Count)
            {
                RemoteInfo ri = (RemoteInfo)remotear[ContactPort];
                return ri.remote;
            }
            return null;
        }

        public JCodeRtObject GetUserJCodeObject()
        {
            if (UserJCodePort != -1 && UserJCodePort < remotear.Count)
            {
                RemoteInfo ri = (RemoteInfo)remotear[UserJCodePort];
                return ri.remote;
            }
            return null;
        }
    }
}
