using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using System.Drawing;

namespace JrProxy{
	public partial class JrPlugForm{
		/// <summary> 
		/// 必需的设计器变量。
		/// </summary>
		private IContainer components = null;

		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		/// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null)){
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows 窗体设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要
		/// 使用代码编辑器修改此方法的内容。
		/// </summary>
		private void InitializeComponent(){
            this.Notice = new System.Windows.Forms.Label();
            this.lb_account = new System.Windows.Forms.Label();
            this.txt_Account = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // Notice
            // 
            this.Notice.AutoSize = true;
            this.Notice.Location = new System.Drawing.Point(40, 30);
            this.Notice.Name = "Notice";
            this.Notice.Size = new System.Drawing.Size(539, 12);
            this.Notice.TabIndex = 0;
            this.Notice.Text = "欢迎使用巨人游戏充值,本程序用于充值巨人网络旗下的<征途>系列,<万王之王3>,<巨人>等网络游戏.";
            // 
            // lb_account
            // 
            this.lb_account.AutoSize = true;
            this.lb_account.Location = new System.Drawing.Point(40, 80);
            this.lb_account.Name = "lb_account";
            this.lb_account.Size = new System.Drawing.Size(119, 12);
            this.lb_account.TabIndex = 1;
            this.lb_account.Text = "请输入要充值的帐号:";
            // 
            // txt_Account
            // 
            this.txt_Account.Location = new System.Drawing.Point(190, 77);
            this.txt_Account.Name = "txt_Account";
            this.txt_Account.Size = new System.Drawing.Size(305, 21);
            this.txt_Account.TabIndex = 2;
            // 
            // JrPlugForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(623, 273);
            this.Controls.Add(this.txt_Account);
            this.Controls.Add(this.lb_account);
            this.Controls.Add(this.Notice);
            this.Name = "JrPlugForm";
            this.Text = "JrPlusForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		#endregion
        private Label Notice;
        private Label lb_account;
        private TextBox txt_Account;		
	}
} 
