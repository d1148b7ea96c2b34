/*
 * Hosts the single account text box that the plug-in embeds, and converts its content to and from
 * the Base64 "account=<text>" string that the host and PlugInterface pass around. Both directions
 * use Encoding.Default, so encoding and decoding agree only under the same system code page.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace WYChargePlug
{
    public partial class WYChargeForm : Form
    {
        public WYChargeForm()
        {
            InitializeComponent();

            this.FormBorderStyle = FormBorderStyle.None;
        }

        public void SetDefaultValue(string paramData)
        {
            /* 解码 */
            byte[] b = Convert.FromBase64String(paramData);
            string paramValue = Encoding.Default.GetString(b);
            /* 解析 */
            this.txtAccountCharge.Text = Regex.Match(paramValue, @"account=(?<account>.*)").Groups["account"].Value;
        }

        public string SerialUserEnterInfo()
        {
            String strParam = String.Format("account={0}", this.txtAccountCharge.Text);
            /* 编码 */
            return Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(strParam));
        }
    }
}
