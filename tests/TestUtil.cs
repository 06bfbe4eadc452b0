using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace Tests
{
	// helpers the test classes share
	internal static class TestUtil
	{
		/// <summary>
		/// Only instance members are reached; Get and Call do not find a static field or method.
		/// </summary>
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
		static Encoding sj = Encoding.GetEncoding(932);

		// a new empty folder in the temp folder, named prefix + a GUID
		internal static string NewDir(string prefix)
		{
			// The "N" format gives 32 hex digits without hyphens, so each call makes a new folder.
			string dn = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dn);
			return dn;
		}

		// an instance field, public or not
		internal static object Get(object o, string name)
		{
			// GetField returns null for an unknown name, and GetValue then throws.
			return o.GetType().GetField(name, Any).GetValue(o);
		}

		// an instance method, public or not (event handlers: pass sender and e)
		internal static void Call(object o, string name, params object[] args)
		{
			// A name with more than one overload makes GetMethod throw AmbiguousMatchException.
			// args must match the parameters in count and type.
			o.GetType().GetMethod(name, Any).Invoke(o, args);
		}

		// calriRio.Program's static fields (m_util, m_xmlclass, m_ipdlclass, m_form)
		static FieldInfo ProgramField(string name)
		{
			// The type is looked up by name in the assembly of calriRio.Form1. GetField(name)
			// without flags finds public fields only.
			return typeof(calriRio.Form1).Assembly.GetType("calriRio.Program").GetField(name);
		}

		internal static object GetProgram(string name)
		{
			return ProgramField(name).GetValue(null);
		}

		internal static void SetProgram(string name, object val)
		{
			ProgramField(name).SetValue(null, val);
		}

		// a Shift-JIS text file, its folder made first
		internal static void Write(string fn, string s)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(fn));
			File.WriteAllText(fn, s, sj);
		}

		// an XML file (Shift-JIS) saved through XmlDocument
		internal static void WriteXml(string fn, string body)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?>" + body);
			// Save writes in the encoding named by the declaration, here Shift_JIS.
			doc.Save(fn);
		}

		// dn/serviceenv.xml with one channel; extra goes before <channels>, type (if not null) into the channel;
		// saved through XmlDocument, or else written as one Shift-JIS line
		internal static void WriteServiceEnv(string dn, string extra, int port, string db, string name, string type, bool xmldoc)
		{
			// The values are joined in without escaping, so none of them may hold "<" or "&".
			string body = "<serviceenv>" + extra + "<channels><channel><port>" + port + "</port><db>" + db + "</db><name>" + name
				+ "</name><title>自社コード</title>" + (type != null ? "<type>" + type + "</type>" : "") + "</channel></channels></serviceenv>";
			string fn = Path.Combine(dn, "serviceenv.xml");
			if (xmldoc)
			{
				WriteXml(fn, body);
			}
			else
			{
				File.WriteAllText(fn, "<?xml version=\"1.0\" encoding=\"Shift_JIS\"?>" + body, sj);
			}
		}

		// the open forms of type T, in the order Application.OpenForms holds them
		internal static List<T> OpenForms<T>() where T : Form
		{
			List<T> fs = new List<T>();
			foreach (Form f in Application.OpenForms)
			{
				if (f is T) fs.Add((T)f);
			}
			return fs;
		}
	}
}
