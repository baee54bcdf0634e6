/*
 * Takes a registration code, writes it as the RegCode value under HKEY_LOCAL_MACHINE, and then
 * asks isUserReg whether the program now counts as registered.
 */
using System;
using System.Windows.Forms;
using SystemInfoClass;
using SystemRegistryActionClass;

namespace CpuUsageAPI
{
	/// <summary>
	/// 注册: saves a registration code under SOFTWARE\IISGost and says whether it is accepted
	/// </summary>
	public class RegistryForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Button button1;
		MyRegistr mr = new MyRegistr("SOFTWARE\\IISGost");
		isUserReg isReg = new isUserReg();

		public RegistryForm()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(53, 12);
			this.label1.TabIndex = 0;
			this.label1.Text = "注册码：";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(71, 12);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(209, 21);
			this.textBox1.TabIndex = 1;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(205, 43);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 2;
			this.button1.Text = "注册";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// RegistryForm
			// 
			this.AcceptButton = this.button1;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(292, 78);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.button1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RegistryForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "注册";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void button1_Click(object sender, System.EventArgs e)
		{
			string RegCode = textBox1.Text.Trim();
			// Input that is blank after trimming is refused before the registry is touched.
			if (RegCode == "")
			{
				MessageBox.Show("请输入注册码！", "注册", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// The write comes before the check, and it is not undone when the check fails.
			mr.WriteValue("RegCode", RegCode);
			if (isReg.TxtOrRegistr())
			{
				MessageBox.Show("注册成功，谢谢使用！", "注册", MessageBoxButtons.OK, MessageBoxIcon.Information);
				// On failure the form stays open, so the code can be corrected and tried again.
				this.Close();
			}
			else
			{
				MessageBox.Show("注册码无效，请检查后重新输入！", "注册", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
	}
}
