namespace WYChargePlug
{
    partial class WYChargeForm
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.txtAccountCharge = new System.Windows.Forms.TextBox();
            this.lbAccountCharge = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txtAccountCharge
            // 
            this.txtAccountCharge.BackColor = System.Drawing.Color.White;
            this.txtAccountCharge.Location = new System.Drawing.Point(249, 66);
            this.txtAccountCharge.Name = "txtAccountCharge";
            this.txtAccountCharge.Size = new System.Drawing.Size(205, 21);
            this.txtAccountCharge.TabIndex = 9;
            // 
            // lbAccountCharge
            // 
            this.lbAccountCharge.AutoSize = true;
            this.lbAccountCharge.Location = new System.Drawing.Point(118, 71);
            this.lbAccountCharge.Margin = new System.Windows.Forms.Padding(3, 15, 3, 10);
            this.lbAccountCharge.Name = "lbAccountCharge";
            this.lbAccountCharge.Size = new System.Drawing.Size(125, 12);
            this.lbAccountCharge.TabIndex = 8;
            this.lbAccountCharge.Text = "请输入要充值的账号：";
            // 
            // WYChargeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 158);
            this.Controls.Add(this.txtAccountCharge);
            this.Controls.Add(this.lbAccountCharge);
            this.Name = "WYChargeForm";
            this.Text = "WYChargeForm1";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtAccountCharge;
        private System.Windows.Forms.Label lbAccountCharge;
    }
}
