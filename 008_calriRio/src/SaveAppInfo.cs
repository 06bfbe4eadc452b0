using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using quaneTro;
using valroVex;

namespace calriRio
{
	/// <summary>
	/// 登録情報の表示と登録
	/// </summary>
	public partial class SaveAppInfo : Form
	{
		public int m_mode = 0;		//0:ローカル 1:サーバ

		private XmlClass.TohInfo m_ti = null;

		public SaveAppInfo()
		{
			InitializeComponent();
		}

		private void SaveAppInfo_Load(object sender, EventArgs e)
		{
			if (m_mode == 0)
			{
				zenvatroAppInfo ai = Program.m_form.m_ai;
				textBox1.Text = (ai.m_code != "") ? ai.m_code : "MPT01";
				textBox2.Text = ai.m_sn;
				textBox3.Text = ai.m_hk;
				textBox4.Text = ai.m_limit;
				label5.Text = GetResultText(ai);
			}
			else
			{
				m_ti = Program.m_xmlclass.GetTohInfo();
				if (m_ti == null)
				{
					label5.Text = "登録情報を取得できません。";
					button1.Enabled = false;
					return;
				}
				textBox1.Text = (m_ti.code != "") ? m_ti.code : "WIS01";
				textBox2.Text = m_ti.sn;
				textBox3.Text = m_ti.hk;
				textBox4.Text = m_ti.limit;
				// Server values are checked through the temporary AppInfo.xml.
				label5.Text = GetResultText(CheckAppInfo(textBox1.Text, m_ti.sn, m_ti.hk, m_ti.limit));
			}
		}

		public string GetResultText(zenvatroAppInfo ai)
		{
			if (ai.m_result == 0)
				return "登録済みです。";
			if (ai.m_result == 1)
				return "登録済みです（使用期限 " + ai.m_limit + "）。";
			if (ai.m_result == 2)
				return "使用期限が過ぎています。";
			return "登録されていません。";
		}

		//登録情報ファイルを作る
		public XmlDocument MakeAppInfoDoc(string code, string sn, string hk, string limit)
		{
			XmlDocument doc = new XmlDocument();
			// Save writes the file in the encoding this declaration names.
			doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><AppInfo/>");
			XmlNode appinfo = doc.SelectSingleNode("/AppInfo");
			XmlUtil.SetInnerText(appinfo, "name", "calriRio");
			XmlUtil.SetInnerText(appinfo, "code", code);
			XmlUtil.SetInnerText(appinfo, "sn", sn);
			XmlUtil.SetInnerText(appinfo, "hk", hk);
			XmlUtil.SetInnerText(appinfo, "limit", limit);
			return doc;
		}

		//入力した登録情報を zenvatroAppInfo で確かめる
		public zenvatroAppInfo CheckAppInfo(string code, string sn, string hk, string limit)
		{
			// A GUID folder per call keeps checks apart. The finally block deletes it even if
			// construction throws, so the returned object must not need the folder afterwards.
			string tdn = Path.Combine(Path.GetTempPath(), "calriRio-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(tdn);
			try
			{
				MakeAppInfoDoc(code, sn, hk, limit).Save(tdn + "\\AppInfo.xml");
				return new zenvatroAppInfo(code, tdn, 1);
			}
			finally
			{
				Directory.Delete(tdn, true);
			}
		}

		private void button1_Click(object sender, EventArgs e)
		{
			zenvatroAppInfo ai = CheckAppInfo(textBox1.Text, textBox2.Text, textBox3.Text, textBox4.Text);
			// Validated before anything is saved in either mode.
			if (ai.IsAppInfo() == false)
			{
				MessageBox.Show("登録情報が正しくありません。");
				return;
			}

			if (m_mode == 0)
			{
				// Must be saved before m_ai is rebuilt from m_cdn.
				MakeAppInfoDoc(textBox1.Text, textBox2.Text, textBox3.Text, textBox4.Text).Save(Program.m_form.m_cdn + "\\AppInfo.xml");
				Program.m_form.m_ai = new zenvatroAppInfo(textBox1.Text, Program.m_form.m_cdn, 1);
			}
			else
			{
				m_ti.code = textBox1.Text;
				m_ti.sn = textBox2.Text;
				m_ti.hk = textBox3.Text;
				m_ti.limit = textBox4.Text;
				// On failure, returns before m_sv_sn and m_sv_limit are updated.
				if (Program.m_xmlclass.SaveTohInfo(m_ti) == false)
				{
					MessageBox.Show("登録情報を保存できません。");
					return;
				}
				Program.m_form.m_sv_sn = m_ti.sn;
				Program.m_form.m_sv_limit = m_ti.limit;
			}
			label5.Text = GetResultText(ai);
			MessageBox.Show("登録しました。");
		}
	}
}
