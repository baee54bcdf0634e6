/*
 * Edits the settings in Configuration.ini: the constructor loads each key into its control, and
 * Save refuses to write anything unless all seven number boxes hold integers. Closing the window
 * by any path restarts the usage timer.
 */
using System;
using System.Windows.Forms;
using IniFileSystem;

namespace CpuUsageAPI
{
	/// <summary>
	/// 运行参数设置: the Configuration.ini keys that NewExample reads. The usage timer stops while
	/// the window is open and starts again with the saved FlushTime when it closes.
	/// </summary>
	public class ApplictionSetting : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelFlushTime;
		private System.Windows.Forms.TextBox textBoxFlushTime;
		private System.Windows.Forms.Label labelCutCheckTime;
		private System.Windows.Forms.TextBox textBoxCutCheckTime;
		private System.Windows.Forms.Label labelDoCheckTime;
		private System.Windows.Forms.TextBox textBoxDoCheckTime;
		private System.Windows.Forms.Label labelReBackDay;
		private System.Windows.Forms.TextBox textBoxReBackDay;
		private System.Windows.Forms.Label labelTopUsage;
		private System.Windows.Forms.TextBox textBoxTopUsage;
		private System.Windows.Forms.Label labelDoCheckLimit;
		private System.Windows.Forms.TextBox textBoxDoCheckLimit;
		private System.Windows.Forms.Label labelMaxSinglePool;
		private System.Windows.Forms.TextBox textBoxMaxSinglePool;
		private System.Windows.Forms.CheckBox checkBoxOnlyw3wp;
		private System.Windows.Forms.CheckBox checkBoxMiniSizeStart;
		private System.Windows.Forms.Button buttonSave;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// The path is built from the process's current working directory, not the executable's
		/// folder.
		/// </summary>
		private IniFile iFile = new IniFile(System.IO.Directory.GetCurrentDirectory().ToString() + "\\Configuration.ini");
		private TextBox[] NumberBoxes;
		/// <summary>
		/// Row i names the section and key for NumberBoxes[i], so the rows and the box array must
		/// stay in the same order.
		/// </summary>
		private string[,] NumberKeys = {
			{ "TimeConfiguration", "FlushTime" },
			{ "TimeConfiguration", "CutCheckTime" },
			{ "TimeConfiguration", "DoCheckTime" },
			{ "TimeConfiguration", "ReBackDay" },
			{ "CpuConfiguration", "TopUsage" },
			{ "CpuConfiguration", "DoCheckLimit" },
			{ "OtherConfiguration", "MaxSinglePool" } };

		public ApplictionSetting()
		{
			InitializeComponent();
			// This comes after InitializeComponent because the text boxes are null until then.
			NumberBoxes = new TextBox[] { textBoxFlushTime, textBoxCutCheckTime, textBoxDoCheckTime, textBoxReBackDay, textBoxTopUsage, textBoxDoCheckLimit, textBoxMaxSinglePool };
			for (int i = 0; i < NumberBoxes.Length; i++)
				NumberBoxes[i].Text = iFile.ReadString(NumberKeys[i, 0], NumberKeys[i, 1], "");
			// Only the exact text "1" ticks a box, so a missing key (read as "") leaves it clear.
			checkBoxOnlyw3wp.Checked = iFile.ReadString("OtherConfiguration", "Onlyw3wp", "") == "1";
			checkBoxMiniSizeStart.Checked = iFile.ReadString("OtherConfiguration", "MiniSizeStart", "") == "1";
			// This is paired with the "start" call in ApplictionSetting_FormClosed.
			new Example("stop");
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelFlushTime = new System.Windows.Forms.Label();
			this.textBoxFlushTime = new System.Windows.Forms.TextBox();
			this.labelCutCheckTime = new System.Windows.Forms.Label();
			this.textBoxCutCheckTime = new System.Windows.Forms.TextBox();
			this.labelDoCheckTime = new System.Windows.Forms.Label();
			this.textBoxDoCheckTime = new System.Windows.Forms.TextBox();
			this.labelReBackDay = new System.Windows.Forms.Label();
			this.textBoxReBackDay = new System.Windows.Forms.TextBox();
			this.labelTopUsage = new System.Windows.Forms.Label();
			this.textBoxTopUsage = new System.Windows.Forms.TextBox();
			this.labelDoCheckLimit = new System.Windows.Forms.Label();
			this.textBoxDoCheckLimit = new System.Windows.Forms.TextBox();
			this.labelMaxSinglePool = new System.Windows.Forms.Label();
			this.textBoxMaxSinglePool = new System.Windows.Forms.TextBox();
			this.checkBoxOnlyw3wp = new System.Windows.Forms.CheckBox();
			this.checkBoxMiniSizeStart = new System.Windows.Forms.CheckBox();
			this.buttonSave = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelFlushTime
			// 
			this.labelFlushTime.AutoSize = true;
			this.labelFlushTime.Location = new System.Drawing.Point(12, 18);
			this.labelFlushTime.Name = "labelFlushTime";
			this.labelFlushTime.TabIndex = 0;
			this.labelFlushTime.Text = "刷新进程间隔(秒)";
			// 
			// textBoxFlushTime
			// 
			this.textBoxFlushTime.Location = new System.Drawing.Point(150, 15);
			this.textBoxFlushTime.Name = "textBoxFlushTime";
			this.textBoxFlushTime.Size = new System.Drawing.Size(100, 21);
			this.textBoxFlushTime.TabIndex = 1;
			// 
			// labelCutCheckTime
			// 
			this.labelCutCheckTime.AutoSize = true;
			this.labelCutCheckTime.Location = new System.Drawing.Point(12, 45);
			this.labelCutCheckTime.Name = "labelCutCheckTime";
			this.labelCutCheckTime.TabIndex = 2;
			this.labelCutCheckTime.Text = "检测时刷新间隔(秒)";
			// 
			// textBoxCutCheckTime
			// 
			this.textBoxCutCheckTime.Location = new System.Drawing.Point(150, 42);
			this.textBoxCutCheckTime.Name = "textBoxCutCheckTime";
			this.textBoxCutCheckTime.Size = new System.Drawing.Size(100, 21);
			this.textBoxCutCheckTime.TabIndex = 3;
			// 
			// labelDoCheckTime
			// 
			this.labelDoCheckTime.AutoSize = true;
			this.labelDoCheckTime.Location = new System.Drawing.Point(12, 72);
			this.labelDoCheckTime.Name = "labelDoCheckTime";
			this.labelDoCheckTime.TabIndex = 4;
			this.labelDoCheckTime.Text = "池检测时长(分钟)";
			// 
			// textBoxDoCheckTime
			// 
			this.textBoxDoCheckTime.Location = new System.Drawing.Point(150, 69);
			this.textBoxDoCheckTime.Name = "textBoxDoCheckTime";
			this.textBoxDoCheckTime.Size = new System.Drawing.Size(100, 21);
			this.textBoxDoCheckTime.TabIndex = 5;
			// 
			// labelReBackDay
			// 
			this.labelReBackDay.AutoSize = true;
			this.labelReBackDay.Location = new System.Drawing.Point(12, 99);
			this.labelReBackDay.Name = "labelReBackDay";
			this.labelReBackDay.TabIndex = 6;
			this.labelReBackDay.Text = "独立池还原天数(天)";
			// 
			// textBoxReBackDay
			// 
			this.textBoxReBackDay.Location = new System.Drawing.Point(150, 96);
			this.textBoxReBackDay.Name = "textBoxReBackDay";
			this.textBoxReBackDay.Size = new System.Drawing.Size(100, 21);
			this.textBoxReBackDay.TabIndex = 7;
			// 
			// labelTopUsage
			// 
			this.labelTopUsage.AutoSize = true;
			this.labelTopUsage.Location = new System.Drawing.Point(12, 126);
			this.labelTopUsage.Name = "labelTopUsage";
			this.labelTopUsage.TabIndex = 8;
			this.labelTopUsage.Text = "池CPU使用上限(%)";
			// 
			// textBoxTopUsage
			// 
			this.textBoxTopUsage.Location = new System.Drawing.Point(150, 123);
			this.textBoxTopUsage.Name = "textBoxTopUsage";
			this.textBoxTopUsage.Size = new System.Drawing.Size(100, 21);
			this.textBoxTopUsage.TabIndex = 9;
			// 
			// labelDoCheckLimit
			// 
			this.labelDoCheckLimit.AutoSize = true;
			this.labelDoCheckLimit.Location = new System.Drawing.Point(12, 153);
			this.labelDoCheckLimit.Name = "labelDoCheckLimit";
			this.labelDoCheckLimit.TabIndex = 10;
			this.labelDoCheckLimit.Text = "检测时CPU上限(%)";
			// 
			// textBoxDoCheckLimit
			// 
			this.textBoxDoCheckLimit.Location = new System.Drawing.Point(150, 150);
			this.textBoxDoCheckLimit.Name = "textBoxDoCheckLimit";
			this.textBoxDoCheckLimit.Size = new System.Drawing.Size(100, 21);
			this.textBoxDoCheckLimit.TabIndex = 11;
			// 
			// labelMaxSinglePool
			// 
			this.labelMaxSinglePool.AutoSize = true;
			this.labelMaxSinglePool.Location = new System.Drawing.Point(12, 180);
			this.labelMaxSinglePool.Name = "labelMaxSinglePool";
			this.labelMaxSinglePool.TabIndex = 12;
			this.labelMaxSinglePool.Text = "独立池最大个数(个)";
			// 
			// textBoxMaxSinglePool
			// 
			this.textBoxMaxSinglePool.Location = new System.Drawing.Point(150, 177);
			this.textBoxMaxSinglePool.Name = "textBoxMaxSinglePool";
			this.textBoxMaxSinglePool.Size = new System.Drawing.Size(100, 21);
			this.textBoxMaxSinglePool.TabIndex = 13;
			// 
			// checkBoxOnlyw3wp
			// 
			this.checkBoxOnlyw3wp.AutoSize = true;
			this.checkBoxOnlyw3wp.Location = new System.Drawing.Point(14, 204);
			this.checkBoxOnlyw3wp.Name = "checkBoxOnlyw3wp";
			this.checkBoxOnlyw3wp.TabIndex = 14;
			this.checkBoxOnlyw3wp.Text = "仅列出w3wp进程";
			this.checkBoxOnlyw3wp.UseVisualStyleBackColor = true;
			// 
			// checkBoxMiniSizeStart
			// 
			this.checkBoxMiniSizeStart.AutoSize = true;
			this.checkBoxMiniSizeStart.Location = new System.Drawing.Point(14, 231);
			this.checkBoxMiniSizeStart.Name = "checkBoxMiniSizeStart";
			this.checkBoxMiniSizeStart.TabIndex = 15;
			this.checkBoxMiniSizeStart.Text = "启动时最小化到托盘";
			this.checkBoxMiniSizeStart.UseVisualStyleBackColor = true;
			// 
			// buttonSave
			// 
			this.buttonSave.Location = new System.Drawing.Point(94, 263);
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Size = new System.Drawing.Size(75, 23);
			this.buttonSave.TabIndex = 16;
			this.buttonSave.Text = "保存";
			this.buttonSave.UseVisualStyleBackColor = true;
			this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(175, 263);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 17;
			this.buttonCancel.Text = "取消";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// ApplictionSetting
			// 
			this.AcceptButton = this.buttonSave;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(264, 298);
			this.Controls.Add(this.labelFlushTime);
			this.Controls.Add(this.textBoxFlushTime);
			this.Controls.Add(this.labelCutCheckTime);
			this.Controls.Add(this.textBoxCutCheckTime);
			this.Controls.Add(this.labelDoCheckTime);
			this.Controls.Add(this.textBoxDoCheckTime);
			this.Controls.Add(this.labelReBackDay);
			this.Controls.Add(this.textBoxReBackDay);
			this.Controls.Add(this.labelTopUsage);
			this.Controls.Add(this.textBoxTopUsage);
			this.Controls.Add(this.labelDoCheckLimit);
			this.Controls.Add(this.textBoxDoCheckLimit);
			this.Controls.Add(this.labelMaxSinglePool);
			this.Controls.Add(this.textBoxMaxSinglePool);
			this.Controls.Add(this.checkBoxOnlyw3wp);
			this.Controls.Add(this.checkBoxMiniSizeStart);
			this.Controls.Add(this.buttonSave);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ApplictionSetting";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "运行参数设置";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ApplictionSetting_FormClosed);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void buttonSave_Click(object sender, System.EventArgs e)
		{
			int Value;
			foreach (TextBox Box in NumberBoxes)
			{
				// Every box is checked before any write. For example, " 12 " passes after Trim,
				// while "1.5" or an empty box stops the save and puts focus on that box.
				if (!int.TryParse(Box.Text.Trim(), out Value))
				{
					MessageBox.Show("参数必须为整数！", "运行参数设置", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					Box.Focus();
					return;
				}
			}
			for (int i = 0; i < NumberBoxes.Length; i++)
				iFile.WriteString(NumberKeys[i, 0], NumberKeys[i, 1], NumberBoxes[i].Text.Trim());
			iFile.WriteString("OtherConfiguration", "Onlyw3wp", checkBoxOnlyw3wp.Checked ? "1" : "0");
			iFile.WriteString("OtherConfiguration", "MiniSizeStart", checkBoxMiniSizeStart.Checked ? "1" : "0");
			// Closing raises FormClosed, which restarts the timer after the new values are on
			// disk.
			this.Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Saved or not, the usage timer starts again with the FlushTime in the file
		/// </summary>
		private void ApplictionSetting_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			new Example("start");
		}
	}
}
