/*
 * Takes a w3wp process id, finds that process's application pool through SitePoolControl, and
 * lists each site whose root uses that pool together with its ServerComment.
 */
using System;
using System.DirectoryServices;
using System.Windows.Forms;
using ED.PoolClass;

namespace CpuUsageAPI
{
	/// <summary>
	/// 显示池的站点: the id and description of each site in a w3wp's pool
	/// </summary>
	public class SiteList : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView SiteView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		SitePoolControl spc = new SitePoolControl();

		public SiteList(string pid)
		{
			InitializeComponent();
			string PoolName = spc.GetAppPoolNameById(pid);
			// If the command line has no -ap argument, the pool name is "", and only sites whose
			// root AppPoolId is empty get listed.
			this.Text = "池 " + PoolName + " 的站点";
			foreach (string SiteID in spc.GetSiteIDsByPoolName(PoolName))
			{
				DirectoryEntry Site = new DirectoryEntry("IIS://localhost/w3svc/" + SiteID);
				// Convert.ToString turns a missing (null) ServerComment into "".
				SiteView.Items.Add(SiteID).SubItems.Add(Convert.ToString(Site.Properties["ServerComment"].Value));
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.SiteView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// SiteView
			// 
			this.SiteView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1,
			this.columnHeader2});
			this.SiteView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SiteView.FullRowSelect = true;
			this.SiteView.GridLines = true;
			this.SiteView.Name = "SiteView";
			this.SiteView.TabIndex = 0;
			this.SiteView.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "站点ID";
			this.columnHeader1.Width = 80;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "站点描述";
			this.columnHeader2.Width = 260;
			// 
			// SiteList
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(364, 240);
			this.Controls.Add(this.SiteView);
			this.Name = "SiteList";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);

		}
		#endregion
	}
}
