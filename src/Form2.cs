/*
 * Lists the entries from XmlControl.GetData("Log") in five columns. Date and time come straight
 * from each Message row. The pool name, CPU use and text are reached through the child tables that
 * a DataSet builds from nested XML elements.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace CpuUsageAPI
{
	/// <summary>
	/// 查看日志: this month's pool log, one row per entry
	/// </summary>
	public class Form2 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView LogView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;

		public Form2()
		{
			InitializeComponent();
			DataView dv;
			try
			{
				dv = new XmlControl().GetData("Log");
			}
			catch (IndexOutOfRangeException)
			{
				// a log with no entries yet reads as a DataSet without tables
				return;
			}
			// The pool, the CPU use and the text sit in child elements of each Message, so they
			// come from the related tables
			foreach (DataRowView Message in dv)
			{
				ListViewItem li = LogView.Items.Add(Message["Date"].ToString());
				li.SubItems.Add(Message["Time"].ToString());
				li.SubItems.Add(ChildValue(Message.Row, "AppPoolName/PoolName", "FriendlyName"));
				li.SubItems.Add(ChildValue(Message.Row, "CpuUsage/Usage", "FriendlyName"));
				li.SubItems.Add(ChildValue(Message.Row, "Text", "Text_Text"));
			}
		}

		/// <summary>
		/// Each '/'-separated name is followed as the relation named parent table + "_" + child
		/// table, taking the first child row at each step. For example, "AppPoolName/PoolName" goes
		/// Message_AppPoolName, then AppPoolName_PoolName, and then reads Column. It returns "" as
		/// soon as a step has no child row.
		/// </summary>
		private string ChildValue(DataRow Row, string TablePath, string Column)
		{
			foreach (string Table in TablePath.Split('/'))
			{
				DataRow[] Rows = Row.GetChildRows(Row.Table.TableName + "_" + Table);
				if (Rows.Length == 0)
					return "";
				Row = Rows[0];
			}
			return Row[Column].ToString();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.LogView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// LogView
			// 
			this.LogView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1,
			this.columnHeader2,
			this.columnHeader3,
			this.columnHeader4,
			this.columnHeader5});
			this.LogView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.LogView.FullRowSelect = true;
			this.LogView.GridLines = true;
			this.LogView.Name = "LogView";
			this.LogView.TabIndex = 0;
			this.LogView.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "日期";
			this.columnHeader1.Width = 80;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "时间";
			this.columnHeader2.Width = 50;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "池";
			this.columnHeader3.Width = 160;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "CPU使用";
			this.columnHeader4.Width = 60;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "内容";
			this.columnHeader5.Width = 400;
			// 
			// Form2
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(760, 400);
			this.Controls.Add(this.LogView);
			this.Name = "Form2";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "查看日志";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
