/*
 * A borderless form that stores the game account as a Base64 string of "account=<text>" in the
 * system default encoding. SetDefaultValue reads that format back into the field, and
 * SerialUserEnterInfo writes it.
 */
using System.Windows.Forms;
using System.Web;
using System.Text.RegularExpressions;
using System;

namespace JrProxy{
	public partial class JrPlugForm:Form{
		public JrPlugForm(){
			InitializeComponent();
			this.FormBorderStyle = FormBorderStyle.None;
		}

		/// <summary>
		/// 设置默认值
		/// </summary>
		/// <param name="paramData">db64string</param>
		public void SetDefaultValue(string paramData){
			byte[] full = Convert.FromBase64String(paramData);
			string fullEnterInfo = System.Text.Encoding.Default.GetString(full);
			// For example, "account=abc" fills the field with "abc". The match stops at a line
			// break, and if there is no match the field is set to an empty string.
			txt_Account.Text = Regex.Match(fullEnterInfo, @"account=(?<account>.*)").Groups["account"].Value;
		}

		public string SerialUserEnterInfo(){
			string fullEnterInfo = string.Format("account={0}", txt_Account.Text);
			byte[] full = System.Text.Encoding.Default.GetBytes(fullEnterInfo);
			return Convert.ToBase64String(full);
		}
	}
}
