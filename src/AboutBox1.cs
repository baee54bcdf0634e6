using System;
using System.Reflection;
using System.Windows.Forms;

namespace CpuUsageAPI
{
	/// <summary>
	/// 关于: title, version and copyright from the assembly
	/// </summary>
	public class AboutBox1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelProductName;
		private System.Windows.Forms.Label labelVersion;
		private System.Windows.Forms.Label labelCopyright;
		private System.Windows.Forms.Button okButton;

		public AboutBox1()
		{
			InitializeComponent();
			Assembly a = Assembly.GetExecutingAssembly();
			// The one title value is used twice, for the window caption and for the product label.
			string Title = ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(a, typeof(AssemblyTitleAttribute))).Title;
			this.Text = "关于 " + Title;
			this.labelProductName.Text = Title;
			this.labelVersion.Text = "版本 " + a.GetName().Version.ToString();
			this.labelCopyright.Text = ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(a, typeof(AssemblyCopyrightAttribute))).Copyright;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelProductName = new System.Windows.Forms.Label();
			this.labelVersion = new System.Windows.Forms.Label();
			this.labelCopyright = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelProductName
			// 
			this.labelProductName.AutoSize = true;
			this.labelProductName.Location = new System.Drawing.Point(12, 12);
			this.labelProductName.Name = "labelProductName";
			this.labelProductName.TabIndex = 0;
			// 
			// labelVersion
			// 
			this.labelVersion.AutoSize = true;
			this.labelVersion.Location = new System.Drawing.Point(12, 36);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.TabIndex = 1;
			// 
			// labelCopyright
			// 
			this.labelCopyright.AutoSize = true;
			this.labelCopyright.Location = new System.Drawing.Point(12, 60);
			this.labelCopyright.Name = "labelCopyright";
			this.labelCopyright.TabIndex = 2;
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.okButton.Location = new System.Drawing.Point(185, 84);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 3;
			this.okButton.Text = "确定";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// AboutBox1
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.okButton;
			this.ClientSize = new System.Drawing.Size(272, 119);
			this.Controls.Add(this.labelProductName);
			this.Controls.Add(this.labelVersion);
			this.Controls.Add(this.labelCopyright);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBox1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void okButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
