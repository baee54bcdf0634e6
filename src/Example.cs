/*
 * Samples CPU usage for every process on a timer and, for IIS worker processes, decides when to
 * move a busy site out of a shared application pool. GetUsage enumerates a process snapshot, keeps
 * ProcessDataList and the list view in step, and adds up per-process usage. UsageTimer_Tick then
 * works in one of two modes. In normal mode it looks for a pool above TopCpuUsage. While
 * ActionCheckMode is set, it moves the busiest checked pool's site into a newly created
 * single-site pool. StartAction and StopAction switch between the modes and swap the UsageTimer
 * interval between CutCheckTime and FlushTime, while CheckPoolTimer ends an action after
 * MaxActionPoolMinute. NewExample loads the settings from Configuration.ini, and DoRebackTimer
 * periodically returns sites from aged single-site pools through ReBackDoSite.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.DirectoryServices;
using SystemInfoClass;
using SystemRegistryActionClass;
using ED.PoolClass;
using AppPoolMail;
using IniFileSystem;



namespace CpuUsageAPI
{
	/// <summary>
	/// CpuUsage API Example
	/// </summary>
	public class Example : System.Windows.Forms.Form
	{
		/// <summary>
		/// Shows one row per process with three columns: name, PID and usage text ending in "%".
		/// UsageTimer_Tick parses these cells back into numbers, so that format must be kept.
		/// </summary>
		private System.Windows.Forms.ListView ProcessView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;

		/// <summary>
		/// A timer control to trigger the update process
		/// </summary>
		public static System.Windows.Forms.Timer UsageTimer;
		/// <summary>
		/// Static like UsageTimer, so every Example instance shares it and the most recent
		/// InitializeComponent call replaces it. StartAction enables it and StopAction stops it.
		/// </summary>
		public static System.Windows.Forms.Timer CheckPoolTimer;

		/// <summary>
		/// A System.Windows.Forms.ListViewItem to reference the process entry for the System Idle Process
		/// </summary>
		private System.Windows.Forms.ListViewItem IdleProcessItem;

		/// <summary>
		/// The container for the timers
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip2;
		private System.Windows.Forms.ToolStripMenuItem 立即处理此池ToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem 终止池的处理ToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem 终止此进程ToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem 刷新进程ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 还原窗口ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 恢复全部池ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 退出ToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		/// <summary>
		/// Holds ProcessData entries in the order they were first seen. Entries are looked up by
		/// PID through ProcessExists and removed in GetUsage once their PID leaves the snapshot.
		/// </summary>
		private System.Collections.ArrayList ProcessDataList = new ArrayList();
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem 操作ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 刷新进程ToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem 恢复全部池ToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem 最小化ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 退出ToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem 设置ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 日志ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 帮助ToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
		private System.Windows.Forms.ToolStripMenuItem 运行参数设置ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 查看日志ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 转到日志目录ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 关于ToolStripMenuItem;
		/// <summary>
		/// Holds the PIDs from the latest snapshot only, because GetUsage clears it before each
		/// enumeration.
		/// </summary>
		private System.Collections.ArrayList IDList = new ArrayList();
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
		private System.Windows.Forms.Timer DoRebackTimer;
		private System.Windows.Forms.ToolStripMenuItem 软件注册ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 注册ToolStripMenuItem;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.ToolStripMenuItem 检查更新ToolStripMenuItem;
		/// <summary>
		/// Null sentinel that ProcessExists returns when no entry has the requested PID.
		/// </summary>
		private const ProcessData PROCESS_DATA_NOT_FOUND = null;
		private const System.Windows.Forms.ListViewItem PROCESS_ITEM_NOT_FOUND = null;
		SitePoolControl spc = new SitePoolControl();
		SystemInfoClass.SystemInfoClass1 sic = new SystemInfoClass.SystemInfoClass1();
		SystemInfoClass.VSCSecurity vss = new SystemInfoClass.VSCSecurity();
		SystemRegistryActionClass.MyRegistr mr = new MyRegistr("SOFTWARE\\IISGost");
		SystemInfoClass.isUserReg isReg = new SystemInfoClass.isUserReg();
		//是否开始处理池
		bool ActionCheckMode = false;
		/// <summary>
		/// Name of the pool passed to StartAction. It is only used in log text and is not cleared
		/// by StopAction.
		/// </summary>
		public string ActionPoolName = "";
		XmlControl xc = new XmlControl();
		/// <summary>
		/// The defaults in this field and the fields below it are replaced in NewExample by values
		/// from Configuration.ini. The two interval fields are held in milliseconds there.
		/// </summary>
		public int TopCpuUsage = 20;
		public int MaxOnePoolCpuUsage = 15;
		public double MaxActionPoolMinute = 40;
		/// <summary>
		/// Set by StartAction. CheckPoolTimer_Tick adds MaxActionPoolMinute to this time to find
		/// when the action ends.
		/// </summary>
		public DateTime SelectHightUsageSiteStartTime = System.DateTime.Now;
		public double ReBackPoolDays = 10;
		public int FlushTime=300000;
		public int MaxSinglePool = 10;
		public int CutCheckTime = 300000;

		/// <summary>
		/// Constructor
		/// </summary>
		public Example()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Turns on user painting with double buffering for the form itself.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor|ControlStyles.AllPaintingInWmPaint|ControlStyles.DoubleBuffer, true);
        }

		/// <summary>
		/// This constructor does not call InitializeComponent. It therefore works only on the
		/// static UsageTimer, which must already exist from an earlier Example built with the
		/// parameterless constructor.
		/// </summary>
		public Example(string pdStr)
		{
			if (pdStr == "stop")
			{
				UsageTimer.Stop();
			}
			else
			{
				UsageTimer.Start();
				// The path comes from the process's current directory, not from the executable's
				// folder.
				IniFile iFile = new IniFile(System.IO.Directory.GetCurrentDirectory().ToString() + "\\Configuration.ini");
				string iFileStr = iFile.ReadString("TimeConfiguration", "FlushTime", "");
				// FlushTime is stored in seconds, so a value of 300 gives 300000 ms. A missing key
				// returns "", which makes int.Parse throw.
				int iIntegerStr = int.Parse(iFileStr) * 1000;
				UsageTimer.Interval = iIntegerStr;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Components are disposed only on an explicit Dispose, never from the finalizer path.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Example));
            UsageTimer = new System.Windows.Forms.Timer(this.components);
            this.ProcessView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.立即处理此池ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.终止池的处理ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.终止此进程ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.刷新进程ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            CheckPoolTimer = new System.Windows.Forms.Timer(this.components);
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.还原窗口ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.恢复全部池ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.退出ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.操作ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.刷新进程ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.恢复全部池ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.最小化ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.退出ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.设置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.运行参数设置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.日志ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.查看日志ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.转到日志目录ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.帮助ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.关于ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.软件注册ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.注册ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.检查更新ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.DoRebackTimer = new System.Windows.Forms.Timer(this.components);
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.contextMenuStrip1.SuspendLayout();
            this.contextMenuStrip2.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // UsageTimer
            // 
            UsageTimer.Enabled = true;
            UsageTimer.Interval = 2000;
            UsageTimer.Tick += new System.EventHandler(this.UsageTimer_Tick);
            // 
            // ProcessView
            // 
            this.ProcessView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.ProcessView.ContextMenuStrip = this.contextMenuStrip1;
            this.ProcessView.FullRowSelect = true;
            this.ProcessView.GridLines = true;
            this.ProcessView.Location = new System.Drawing.Point(0, 27);
            this.ProcessView.Name = "ProcessView";
            this.ProcessView.Size = new System.Drawing.Size(564, 314);
            this.ProcessView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.ProcessView.TabIndex = 0;
            this.ProcessView.UseCompatibleStateImageBehavior = false;
            this.ProcessView.View = System.Windows.Forms.View.Details;
            this.ProcessView.SelectedIndexChanged += new System.EventHandler(this.ProcessView_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Process Name";
            this.columnHeader1.Width = 144;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "PID";
            this.columnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader2.Width = 77;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Cpu Usage %";
            this.columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader3.Width = 104;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.立即处理此池ToolStripMenuItem,
            this.toolStripSeparator1,
            this.终止池的处理ToolStripMenuItem,
            this.toolStripSeparator2,
            this.终止此进程ToolStripMenuItem,
            this.toolStripSeparator3,
            this.刷新进程ToolStripMenuItem,
            this.toolStripSeparator8,
            this.toolStripMenuItem2});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(203, 138);
            // 
            // 立即处理此池ToolStripMenuItem
            // 
            this.立即处理此池ToolStripMenuItem.Name = "立即处理此池ToolStripMenuItem";
            this.立即处理此池ToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.立即处理此池ToolStripMenuItem.Text = "拆分该池的站点为独立池";
            this.立即处理此池ToolStripMenuItem.Click += new System.EventHandler(this.立即处理此池ToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(199, 6);
            // 
            // 终止池的处理ToolStripMenuItem
            // 
            this.终止池的处理ToolStripMenuItem.Enabled = false;
            this.终止池的处理ToolStripMenuItem.Name = "终止池的处理ToolStripMenuItem";
            this.终止池的处理ToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.终止池的处理ToolStripMenuItem.Text = "还原临时进程池";
            this.终止池的处理ToolStripMenuItem.Click += new System.EventHandler(this.终止池的处理ToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(199, 6);
            // 
            // 终止此进程ToolStripMenuItem
            // 
            this.终止此进程ToolStripMenuItem.Enabled = false;
            this.终止此进程ToolStripMenuItem.Name = "终止此进程ToolStripMenuItem";
            this.终止此进程ToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.终止此进程ToolStripMenuItem.Text = "终止此进程";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(199, 6);
            // 
            // 刷新进程ToolStripMenuItem
            // 
            this.刷新进程ToolStripMenuItem.Name = "刷新进程ToolStripMenuItem";
            this.刷新进程ToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.刷新进程ToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.刷新进程ToolStripMenuItem.Text = "刷新进程";
            this.刷新进程ToolStripMenuItem.Click += new System.EventHandler(this.刷新进程ToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(199, 6);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Enabled = false;
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
            this.toolStripMenuItem2.Size = new System.Drawing.Size(202, 22);
            this.toolStripMenuItem2.Text = "显示池的站点";
            this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
            // 
            // CheckPoolTimer
            // 
            CheckPoolTimer.Interval = 20000;
            CheckPoolTimer.Tick += new System.EventHandler(this.CheckPoolTimer_Tick);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip2;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "IIS检查精灵";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.还原窗口ToolStripMenuItem,
            this.toolStripSeparator5,
            this.恢复全部池ToolStripMenuItem,
            this.toolStripSeparator4,
            this.退出ToolStripMenuItem});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            this.contextMenuStrip2.Size = new System.Drawing.Size(160, 82);
            // 
            // 还原窗口ToolStripMenuItem
            // 
            this.还原窗口ToolStripMenuItem.Name = "还原窗口ToolStripMenuItem";
            this.还原窗口ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W)));
            this.还原窗口ToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.还原窗口ToolStripMenuItem.Text = "还原窗口";
            this.还原窗口ToolStripMenuItem.Click += new System.EventHandler(this.还原窗口ToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(156, 6);
            // 
            // 恢复全部池ToolStripMenuItem
            // 
            this.恢复全部池ToolStripMenuItem.Name = "恢复全部池ToolStripMenuItem";
            this.恢复全部池ToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.恢复全部池ToolStripMenuItem.Text = "还原临时进程池";
            this.恢复全部池ToolStripMenuItem.Click += new System.EventHandler(this.恢复全部池ToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(156, 6);
            // 
            // 退出ToolStripMenuItem
            // 
            this.退出ToolStripMenuItem.Name = "退出ToolStripMenuItem";
            this.退出ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Q)));
            this.退出ToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.退出ToolStripMenuItem.Text = "退出";
            this.退出ToolStripMenuItem.Click += new System.EventHandler(this.退出ToolStripMenuItem_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.操作ToolStripMenuItem,
            this.设置ToolStripMenuItem,
            this.日志ToolStripMenuItem,
            this.帮助ToolStripMenuItem,
            this.软件注册ToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.menuStrip1.Size = new System.Drawing.Size(237, 24);
            this.menuStrip1.TabIndex = 17;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // 操作ToolStripMenuItem
            // 
            this.操作ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.刷新进程ToolStripMenuItem1,
            this.恢复全部池ToolStripMenuItem1,
            this.toolStripSeparator7,
            this.最小化ToolStripMenuItem,
            this.toolStripSeparator6,
            this.退出ToolStripMenuItem1});
            this.操作ToolStripMenuItem.Name = "操作ToolStripMenuItem";
            this.操作ToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.操作ToolStripMenuItem.Text = "操作";
            // 
            // 刷新进程ToolStripMenuItem1
            // 
            this.刷新进程ToolStripMenuItem1.Name = "刷新进程ToolStripMenuItem1";
            this.刷新进程ToolStripMenuItem1.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.刷新进程ToolStripMenuItem1.Size = new System.Drawing.Size(154, 22);
            this.刷新进程ToolStripMenuItem1.Text = "刷新进程";
            this.刷新进程ToolStripMenuItem1.Click += new System.EventHandler(this.刷新进程ToolStripMenuItem1_Click);
            // 
            // 恢复全部池ToolStripMenuItem1
            // 
            this.恢复全部池ToolStripMenuItem1.Name = "恢复全部池ToolStripMenuItem1";
            this.恢复全部池ToolStripMenuItem1.Size = new System.Drawing.Size(154, 22);
            this.恢复全部池ToolStripMenuItem1.Text = "还原临时进程池";
            this.恢复全部池ToolStripMenuItem1.Click += new System.EventHandler(this.恢复全部池ToolStripMenuItem1_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(151, 6);
            // 
            // 最小化ToolStripMenuItem
            // 
            this.最小化ToolStripMenuItem.Name = "最小化ToolStripMenuItem";
            this.最小化ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.M)));
            this.最小化ToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.最小化ToolStripMenuItem.Text = "最小化";
            this.最小化ToolStripMenuItem.Click += new System.EventHandler(this.最小化ToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(151, 6);
            // 
            // 退出ToolStripMenuItem1
            // 
            this.退出ToolStripMenuItem1.Name = "退出ToolStripMenuItem1";
            this.退出ToolStripMenuItem1.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Q)));
            this.退出ToolStripMenuItem1.Size = new System.Drawing.Size(154, 22);
            this.退出ToolStripMenuItem1.Text = "退出";
            this.退出ToolStripMenuItem1.Click += new System.EventHandler(this.退出ToolStripMenuItem1_Click);
            // 
            // 设置ToolStripMenuItem
            // 
            this.设置ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.运行参数设置ToolStripMenuItem});
            this.设置ToolStripMenuItem.Name = "设置ToolStripMenuItem";
            this.设置ToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.设置ToolStripMenuItem.Text = "设置";
            // 
            // 运行参数设置ToolStripMenuItem
            // 
            this.运行参数设置ToolStripMenuItem.Name = "运行参数设置ToolStripMenuItem";
            this.运行参数设置ToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.运行参数设置ToolStripMenuItem.Text = "运行参数设置";
            this.运行参数设置ToolStripMenuItem.Click += new System.EventHandler(this.运行参数设置ToolStripMenuItem_Click);
            // 
            // 日志ToolStripMenuItem
            // 
            this.日志ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.查看日志ToolStripMenuItem,
            this.转到日志目录ToolStripMenuItem});
            this.日志ToolStripMenuItem.Name = "日志ToolStripMenuItem";
            this.日志ToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.日志ToolStripMenuItem.Text = "日志";
            // 
            // 查看日志ToolStripMenuItem
            // 
            this.查看日志ToolStripMenuItem.Name = "查看日志ToolStripMenuItem";
            this.查看日志ToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.查看日志ToolStripMenuItem.Text = "查看日志";
            this.查看日志ToolStripMenuItem.Click += new System.EventHandler(this.查看日志ToolStripMenuItem_Click);
            // 
            // 转到日志目录ToolStripMenuItem
            // 
            this.转到日志目录ToolStripMenuItem.Name = "转到日志目录ToolStripMenuItem";
            this.转到日志目录ToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.转到日志目录ToolStripMenuItem.Text = "转到日志目录";
            this.转到日志目录ToolStripMenuItem.Click += new System.EventHandler(this.转到日志目录ToolStripMenuItem_Click);
            // 
            // 帮助ToolStripMenuItem
            // 
            this.帮助ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.关于ToolStripMenuItem});
            this.帮助ToolStripMenuItem.Name = "帮助ToolStripMenuItem";
            this.帮助ToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.帮助ToolStripMenuItem.Text = "帮助";
            // 
            // 关于ToolStripMenuItem
            // 
            this.关于ToolStripMenuItem.Name = "关于ToolStripMenuItem";
            this.关于ToolStripMenuItem.Size = new System.Drawing.Size(94, 22);
            this.关于ToolStripMenuItem.Text = "关于";
            this.关于ToolStripMenuItem.Click += new System.EventHandler(this.关于ToolStripMenuItem_Click);
            // 
            // 软件注册ToolStripMenuItem
            // 
            this.软件注册ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.注册ToolStripMenuItem,
            this.检查更新ToolStripMenuItem});
            this.软件注册ToolStripMenuItem.Name = "软件注册ToolStripMenuItem";
            this.软件注册ToolStripMenuItem.Size = new System.Drawing.Size(65, 20);
            this.软件注册ToolStripMenuItem.Text = "软件注册";
            // 
            // 注册ToolStripMenuItem
            // 
            this.注册ToolStripMenuItem.Name = "注册ToolStripMenuItem";
            this.注册ToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.注册ToolStripMenuItem.Text = "注册";
            this.注册ToolStripMenuItem.Click += new System.EventHandler(this.注册ToolStripMenuItem_Click);
            // 
            // 检查更新ToolStripMenuItem
            // 
            this.检查更新ToolStripMenuItem.Name = "检查更新ToolStripMenuItem";
            this.检查更新ToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.检查更新ToolStripMenuItem.Text = "检查更新";
            this.检查更新ToolStripMenuItem.Click += new System.EventHandler(this.检查更新ToolStripMenuItem_Click);
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Checked = true;
            this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox1.Location = new System.Drawing.Point(444, 5);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(108, 16);
            this.checkBox1.TabIndex = 18;
            this.checkBox1.Text = "仅列出w3wp进程";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 337);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(564, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 19;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
            // 
            // DoRebackTimer
            // 
            this.DoRebackTimer.Enabled = true;
            this.DoRebackTimer.Interval = 28800000;
            this.DoRebackTimer.Tick += new System.EventHandler(this.DoRebackTimer_Tick);
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(459, 344);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(101, 12);
            this.linkLabel1.TabIndex = 20;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "西部数码版权所有";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked_1);
            // 
            // Example
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(564, 359);
            this.Controls.Add(this.ProcessView);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.statusStrip1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Example";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "IIS检查精灵";
            this.Resize += new System.EventHandler(this.Example_Resize);
            this.Disposed += new System.EventHandler(this.Example_Disposed);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Example_Closing);
            this.Load += new System.EventHandler(this.Example_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.contextMenuStrip2.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		private void Example_Disposed(object sender, System.EventArgs e)
		{
			// Pools are restored on disposal only when TxtOrRegistr returns true.
			if (!isReg.TxtOrRegistr())
				return;
			else
				StopAction();
		}

		private void Example_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{

		}

		private void Example_Resize(object sender, System.EventArgs e)
		{
			// Hiding the minimized form leaves only the tray icon, which stays visible.
			// Double-clicking the icon or using its restore item shows the form again.
			if (WindowState == FormWindowState.Minimized)
			{
				this.Hide();
			}
		}

		/// <summary>
		/// Iterates through the process list to get the latest usage value for each
		/// </summary>
		private void GetUsage()
		{		
			//Creating and initializing the variables for the process enumeration
			ProcessEntry32 PE32=new ProcessEntry32();			
			ProcessTimes Times=new ProcessTimes();
			IntPtr SnapShot;
			IntPtr ProcessHandle=ProcessCPU.PROCESS_HANDLE_ERROR;
			ProcessData Process;
			int TotalUsage=0;

			//Creating the snapshot
			SnapShot=ProcessCPU.CreateToolhelp32Snapshot(2,0);

			//Abort if process list could not be retrieved
			if(SnapShot==ProcessCPU.PROCESS_LIST_ERROR)
				return;
			//Prepare the structure for the process enumeration
			PE32.Size=296;

			//Enumerate the processes
			bool Retrieved=ProcessCPU.Process32First(SnapShot,ref PE32);
			// Cleared before enumeration so that the removal pass below compares against this
			// snapshot only.
			IDList.Clear();
			// Paired with ResumeLayout after the idle row is updated, so the many item changes
			// cause a single layout pass.
			ProcessView.SuspendLayout();
			while(Retrieved)
			{
						
				// The finally block runs for every process, even when an exception is thrown. It
				// closes the process handle and advances to the next snapshot entry, so the loop
				// cannot stall on one process.
				try
				{
					//“进程安全及访问权限”
					ProcessHandle = ProcessCPU.OpenProcess(2035711, false, PE32.ID);
					//Get the times
					// A process whose times cannot be read counts as 0, not as the previous process's times
					if (!ProcessCPU.GetProcessTimes(ProcessHandle,out Times.RawCreationTime,out Times.RawExitTime,out Times.RawKernelTime,out Times.RawUserTime))
						Times = new ProcessTimes();
					// ConvertTime turns the raw values into UserTime and KernelTime, whose Ticks
					// are passed on below.
					Times.ConvertTime();

					//Look if it's a new process
					Process=ProcessExists(PE32.ID);
					// The PID is recorded before the new-or-known branch, so both new and known
					// processes survive the removal pass.
					IDList.Add(PE32.ID);
					if(Process==PROCESS_DATA_NOT_FOUND)
					{
						//It's a new process, add it to our process list and the view
						int ret;
						// ArrayList.Add returns the index of the new entry. That index is used to
						// fetch the entry back for AddProcess.
						ret=ProcessDataList.Add(new ProcessData(PE32.ID,
							PE32.ExeFilename,
							Times.UserTime.Ticks,
							Times.KernelTime.Ticks));
						// A new process contributes nothing to TotalUsage on its first tick, and
						// its row shows "0%" until the next sample.
						AddProcess((ProcessData)ProcessDataList[ret]);
					}
					else
						TotalUsage += Process.UpdateCpuUsage(Times.UserTime.Ticks,
							Times.KernelTime.Ticks);
				}
				finally
				{
					//Closing process handle
					if(ProcessHandle!=ProcessCPU.PROCESS_HANDLE_ERROR)
						ProcessCPU.CloseHandle(ProcessHandle);

					//Get next processes
					Retrieved=ProcessCPU.Process32Next(SnapShot,ref PE32);
				}
			}
			//Close the handle to the process list
			ProcessCPU.CloseHandle(SnapShot);

			//Look if any processes that have been added during the last update do not exist anymore
			int i;
			ProcessData ToBeCheckedProcess;
			
			
			// i advances only when an entry is kept. RemoveAt shifts later entries down, so with
			// [A,B,C] and B gone, C moves to index 1 and is checked next.
			for(i=0;i<ProcessDataList.Count;)
			{
				ToBeCheckedProcess=(ProcessData)ProcessDataList[i];
				if(IDList.Contains(ToBeCheckedProcess.ID))
				{
					//It still exists, get the next process from the list
					i++;
				}
				else
				{
					//It is no longer running, remove it from the process view and the list
					ProcessView.Items.Remove(ToBeCheckedProcess.ProcessItem);
					// The view item and the list entry are removed together, so the list and the
					// view stay paired.
					ProcessDataList.RemoveAt(i);
				}
			}
						

			//Update the usage value of the System Idle Process upon its processor usage
			IdleProcessItem.SubItems[2].Text=(100-TotalUsage).ToString()+"%";
			ProcessView.ResumeLayout();

			// Filtered rows keep their ProcessData entries. Because ProcessExists then finds them,
			// AddProcess is not called again and those processes are not re-added to the view on
			// later ticks.
			if( checkBox1.Checked )
			{
				// 仅显示 IIS 工作者进程
				foreach( ListViewItem li in new ArrayList(ProcessView.Items) )
				{
					// The comparison is case-insensitive because the name is lower-cased first.
					if( li.SubItems[0].Text.ToLower() != "w3wp.exe" )
					{
						ProcessView.Items.Remove( li );
					}
				}
			}
		}

		/// <summary>
		/// Get a pointer to the process in the list
		/// </summary>
		/// <param name="ID">Process ID</param>
		/// <returns>ProcessData for the process or PROCESS_DATA_NOT_FOUND if the process does not exist</returns>
		private ProcessData ProcessExists(uint ID)
		{
			// Linear search by PID that returns the first matching entry.
			foreach(ProcessData TestedProcess in ProcessDataList)
			{
				if(TestedProcess.ID==ID)
					return TestedProcess;
			}

			//The process was not found
			return PROCESS_DATA_NOT_FOUND;
		}

		/// <summary>
		/// Look if a running processes with this ID exists
		/// </summary>
		/// <param name="ID">The process ID</param>
		/// <returns>true if the process exists, otherwise false</returns>
		private bool ProcessUpdated(uint ID)
		{
			// Linear scan of the PIDs gathered by the latest GetUsage call.
			foreach(uint ProcessID in IDList)
			{
				if(ProcessID==ID)
					return true;
			}

			//The process was not found
			return false;
		}

		/// <summary>
		/// Adds a process to the process view
		/// </summary>
		/// <param name="NewProcess">ProcessData structure of the new process</param>
		private void AddProcess(ProcessData NewProcess)
		{
			//Create the new ListViewItem
			ListViewItem ProcessItem=ProcessView.Items.Add(NewProcess.Name);
			// The PID and "0%" cells become sub-items 1 and 2, the positions that UsageTimer_Tick
			// and the selection handlers read.
			ProcessItem.SubItems.Add(NewProcess.ID.ToString());
			ProcessItem.SubItems.Add("0%");

			//Save the ListViewItem
			NewProcess.ProcessItem = ProcessItem;

			// PID 0 marks the row whose usage text GetUsage sets to 100 minus the total.
			if(NewProcess.ID==0)
				IdleProcessItem=ProcessItem;
		}

		/// <summary>
		/// Updates all process usages with the current values, and update the process display
		/// </summary>
		private void UsageTimer_Tick(object sender, System.EventArgs e)
		{
			// The view is refreshed first, so both branches below work on this tick's usage
			// figures.
			GetUsage();
            if (ActionCheckMode == false)
            {
                // While TxtOrRegistr returns false, the tick only refreshes the view and never
                // starts an action.
                if (!isReg.TxtOrRegistr())
                    return;
				//重新取得的进程信息放到 datatable 中
				DataTable dt = new DataTable();
				dt.Columns.Add(new DataColumn("PoolName", typeof(string)));
				dt.Columns.Add(new DataColumn("PID", typeof(int)));
				dt.Columns.Add(new DataColumn("CPUUsage", typeof(int)));
				// Only w3wp rows are considered. Rows whose pool passes IsApplicationCreatePool
				// are skipped, so only pools not created by this code can be chosen here.
				for(int i=0;i<ProcessView.Items.Count;i++)
				{
					if( ProcessView.Items[i].SubItems[0].Text.ToLower() != "w3wp.exe" )
						continue;
					// A failed pool lookup or parse drops only that row. The remaining rows are
					// still collected.
					try
					{
						string pid = ProcessView.Items[i].SubItems[1].Text.ToString();
						string PoolName = spc.GetAppPoolNameById(pid);
						if (!spc.IsApplicationCreatePool(PoolName))
						{
							DataRow dr = dt.NewRow();
							dr[0] = PoolName;
							dr[1] = int.Parse(pid);
							dr[2] = int.Parse(ProcessView.Items[i].SubItems[2].Text.ToString().Replace("%",""));
							dt.Rows.Add(dr);
						}

					}
					catch
					{
					}
				}
				
				// The comparison is strict and starts from 0, so the first row with the highest
				// value wins ties. If every row is at 0%, MaxPoolName stays "" and nothing is
				// logged.
				int MaxUsage=0;
				string MaxPoolName="";

				//取得第一定义的被处理的池
				foreach (DataRow dr in dt.Rows)
				{
					if (int.Parse(dr[2].ToString()) > MaxUsage)
					{
						MaxPoolName = dr[0].ToString();
						MaxUsage = int.Parse(dr[2].ToString());
					}
				}

				// 记录,此次检测的最高池
				if (MaxPoolName != "")
				{
					xc.InsertAppPoolLog(MaxPoolName, MaxUsage.ToString() + "%", "** 自动记录，最高的一个池");
				}

				XmlControl actionXc = new XmlControl(2);
				// For the pool to be considered it must be above TopCpuUsage and not be a pool
				// this code created. Any other outcome, including no candidate at all, takes the
				// DeleteAllElement branch.
				if (MaxPoolName != "" && MaxUsage > TopCpuUsage && !spc.IsApplicationCreatePool(MaxPoolName))
				{
					actionXc.InsertActionPoolLog(MaxPoolName, MaxUsage.ToString() + "%", "检查时超过指定的" + TopCpuUsage + "%");
                    actionXc.HoldActionLog(MaxPoolName, DateTime.Now);
					DataTable dtTemp = actionXc.GetActionData("Log").Table;
					// Single quotes are doubled so that a pool name containing ' does not break
					// the RowFilter string literal. The date is compared in the current culture's
					// short date format.
					DataView dv = new DataView(dtTemp, "ThePoolName='" + MaxPoolName.Replace("'", "''") + "' and Date='" + System.DateTime.Now.ToShortDateString() + "'", "ThePoolName DESC", DataViewRowState.CurrentRows);
					// StartAction runs only when the Log view holds at least two rows for this
					// pool dated today, and only if IsBeCheckAppPool returns false for it.
					if (dv.Count >= 2)
					{
						if (!spc.IsBeCheckAppPool(MaxPoolName))
						{
							StartAction(MaxPoolName);
						}
					}
				}
				else
				{
					actionXc.DeleteAllElement();
				}


			}
			else
			{
				//重新取得的进程信息放到 datatable 中
				DataTable dt = new DataTable();
				dt.Columns.Add(new DataColumn("PoolName", typeof(string)));
				dt.Columns.Add(new DataColumn("PID", typeof(int)));
				dt.Columns.Add(new DataColumn("CPUUsage", typeof(int)));
				// Unlike the normal branch, this loop has no try/catch, so a failing lookup or
				// parse ends the whole tick.
				for(int i=0;i<ProcessView.Items.Count;i++)
				{
					if( ProcessView.Items[i].SubItems[0].Text.ToLower() != "w3wp.exe" )
						continue;
					
					string pid = ProcessView.Items[i].SubItems[1].Text.ToString();
					string PoolName = spc.GetAppPoolNameById(pid);
					// In action mode, only pools for which IsBeCheckAppPool returns true are
					// ranked.
					if (spc.IsBeCheckAppPool(PoolName))
					{
						DataRow dr = dt.NewRow();
						dr[0] = PoolName;
						dr[1] = int.Parse(pid);
						dr[2] = int.Parse(ProcessView.Items[i].SubItems[2].Text.ToString().Replace("%", ""));
						dt.Rows.Add(dr);
					}
				}

				int MaxUsage = 0;
				string MaxPoolName = "";

				//取得第一定义的被处理的池
				foreach (DataRow dr in dt.Rows)
				{
					if (int.Parse(dr[2].ToString()) > MaxUsage)
					{
						MaxPoolName = dr[0].ToString();
						MaxUsage = int.Parse(dr[2].ToString());
					}
				}

                // 记录,此次检测的最高池
                if (MaxPoolName != "")
                {
                    xc.InsertAppPoolLog(MaxPoolName, MaxUsage.ToString() + "%", "--> " + ActionPoolName + "检测中，" + MaxPoolName + "为最高使用率", "font-family:Verdana ; font-weight:bold; color:#FF00FF;");
                }

				XmlControl actionXc = new XmlControl(2);
				// In this mode the threshold is MaxOnePoolCpuUsage and is inclusive, so a pool at
				// exactly that value qualifies.
				if (MaxPoolName != "" && MaxUsage >= MaxOnePoolCpuUsage)
				{
					actionXc.InsertActionPoolLog(MaxPoolName, MaxUsage.ToString() + "%", "检查时超过指定的" + TopCpuUsage + "%");
                    actionXc.HoldActionLog(MaxPoolName, DateTime.Now);
					DataTable dtTemp = actionXc.GetActionData("Log").Table;
					DataView dv = new DataView(dtTemp, "ThePoolName='" + MaxPoolName.Replace("'", "''") + "' and Date='" + System.DateTime.Now.ToShortDateString() + "'", "ThePoolName DESC", DataViewRowState.CurrentRows);
					if (dv.Count >= 2)
					{
                        // An empty string from GetSiteIDByActionPoolName leads to the else branch,
                        // which only logs the pool for manual handling.
                        string SiteID = spc.GetSiteIDByActionPoolName(MaxPoolName);
                        if (SiteID != "")
                        {
                            //得到被处理的站点
                            DirectoryEntry de=new DirectoryEntry("IIS://localhost/w3svc/" + SiteID);
                            DirectoryEntry SiteRootDir = new DirectoryEntry("IIS://localhost/w3svc/" + SiteID + "/root");

                            // The site name read here is also embedded in the new pool's name,
                            // which ReBackDoSite later parses back out.
                            string SiteName = de.Properties["ServerComment"].Value.ToString();

                            //事先决定被处理的池的CPU百分比
                            int SinglePoolCpuUsage = 20000;
                            // MaxConnections chooses the value passed to CreateAppPools. Below 1
                            // gives 20000, 1–100 gives 3000, 101–200 gives 5000, 201–500 gives
                            // 10000, 501–1000 gives 15000, and anything above 1000 keeps the
                            // initial 20000. For example, 150 gives 5000, which the log shows as
                            // 5% after integer division by 1000.
                            int DoCpuUsage = int.Parse(de.Properties["MaxConnections"].Value.ToString());
                            if (DoCpuUsage < 1)
                            {
                                SinglePoolCpuUsage = 20000;
                            }
                            else if (DoCpuUsage > 0 && DoCpuUsage < 101)
                            {
                                SinglePoolCpuUsage = 3000;
                            }
                            else if (DoCpuUsage > 100 && DoCpuUsage < 201)
                            {
                                SinglePoolCpuUsage = 5000;
                            }
                            else if (DoCpuUsage > 200 && DoCpuUsage < 501)
                            {
                                SinglePoolCpuUsage = 10000;
                            }
                            else if (DoCpuUsage > 500 && DoCpuUsage < 1001)
                            {
                                SinglePoolCpuUsage = 15000;
                            }
                            //判断是否可以再创建池，如果最大个数小于系统的最大可创建个数，则可创建，否则发送邮件报警

                            if (spc.GetSinglePoolCount() < MaxSinglePool)
                            {
                                // The name has the form
                                // Single_AppPool_For_<site>_Date_<yyyyMMdd>_OLD_<old pool>.
                                // ReBackDoSite relies on exactly this layout to recover the date,
                                // site and old pool.
                                string NewPoolName = "Single_AppPool_For_" + SiteName + "_Date_" + System.DateTime.Now.ToString("yyyyMMdd") + "_OLD_" + spc.GetOldAppPoolName(MaxPoolName);
                                if (!isReg.TxtOrRegistr())
                                    return;
                                //如果创建池成功，则转到该池
                                if (spc.CreateAppPools(NewPoolName, 1, SinglePoolCpuUsage))
                                {

                                    // The old pool is deleted and the action stopped only after
                                    // the site has moved successfully. If the move fails, the
                                    // action keeps running and the failure is logged.
                                    if (spc.ChangeSiteAppPool(NewPoolName, SiteRootDir))
                                    {
                                        xc.InsertAppPoolLog("--", "--", "--> " + ActionPoolName + "检测时，为站点 " + SiteName + " 创建独立池 " + NewPoolName + "成功，并转移到改池。CPU限制为" + SinglePoolCpuUsage / 1000 + "%，操作为-" + GetCPUAction(1), "font-family:Verdana ; font-weight:bold; color:#336600;");
                                        //删除被处理的池
                                        spc.DeleteAppPoolByName(MaxPoolName);
                                        //停止检测此次的池的状态
                                        StopAction();
                                    }
                                    else
                                    {
                                        xc.InsertAppPoolLog("--", "--", "--> " + ActionPoolName + "检测时，为站点 " + SiteName + " 创建独立池 " + NewPoolName + "成功，但是将站点转移到该池失败。CPU限制为" + SinglePoolCpuUsage / 1000 + "%，操作为-" + GetCPUAction(1) + "。请手动转移。", "font-family:Verdana ; font-weight:bold; color:#FF0000;");
                                    }

                                }
                                else
                                {
                                    xc.InsertAppPoolLog("--", "--", "--> " + ActionPoolName + "检测时，为站点 " + SiteName + " 创建独立池失败，请手动处理.", "font-family:Verdana ; font-weight:bold; color:#FF0000;");
                                }
                            }
                            else
                            {
                                // When the number of single-site pools has reached MaxSinglePool,
                                // no pool is created and an alert mail is sent instead. This
                                // happens on every qualifying tick while the limit holds.
                                PoolMail pm = new PoolMail();
                                pm.SendAlertMail("IIS检查精灵通知邮件\r" + "\r\u3000\u3000为站点 " + SiteName + "进行限制时，发现已经限制的站点达到最大" + MaxSinglePool.ToString() + "个！" + "\r" + "\r\u3000\u3000请处理！" + "\r" + "\r" + System.DateTime.Now.ToString());
                            }
                        }
                        else
                        {
                            xc.InsertAppPoolLog(MaxPoolName, MaxUsage.ToString() + "%", "--> " + ActionPoolName + "检测时，" + MaxPoolName + "为本次检测处理中需要限制的池，但站点无法找到，请手动处理.", "font-family:Verdana ; font-weight:bold; color:#FF0000;");
                        }
					}
				}
				else
				{
					// This branch runs whenever no pool reaches MaxOnePoolCpuUsage on this tick.
					actionXc.DeleteAllElement();
				}
			}
        }


		private void menuItem8_Click(object sender, System.EventArgs e)
		{
			GetUsage();
		}

		private void menuItem9_Click(object sender, System.EventArgs e)
		{
			StopAction();
		}

		/// <summary>
		/// StartAction switches to action mode. It shortens the check interval to CutCheckTime and
		/// starts the CheckPoolTimer countdown from now before handing the pool to HandleAppPool.
		/// </summary>
		private void StartAction(string AppName)
		{
			// This is done before the mode switch, so that entries made with XmlControl(2) in
			// normal mode are not counted by the action-mode tick.
			new XmlControl(2).DeleteAllElement();
			UsageTimer.Interval = CutCheckTime;
			this.xc.InsertAppPoolLog(AppName, "--", "开始处理池..." + AppName);
			ActionCheckMode = true;
			ActionPoolName = AppName;
			SelectHightUsageSiteStartTime = DateTime.Now;
			CheckPoolTimer.Start();
			立即处理此池ToolStripMenuItem.Enabled = false;
			终止池的处理ToolStripMenuItem.Enabled = true;
			CheckPoolTimer.Enabled = true;
			spc.HandleAppPool(AppName);
		}

		/// <summary>
		/// StopAction always writes a log entry and calls RestoreAppPool, even when no pool was
		/// being watched. Load, Disposed and the menu items all call it in that state.
		/// </summary>
		public void StopAction()
		{
			this.xc.InsertAppPoolLog(ActionPoolName, "--", "处理池已经终止..." + ActionPoolName);
			ActionCheckMode = false;
			立即处理此池ToolStripMenuItem.Enabled = true;
			终止池的处理ToolStripMenuItem.Enabled = false;
			CheckPoolTimer.Stop();
			spc.RestoreAppPool();
			// Restores the normal sampling interval that StartAction replaced with CutCheckTime.
			UsageTimer.Interval = FlushTime;
		}

		private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start("iexplore.exe", "http://www.hosting-vendor.example");
		}

		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			GetUsage();
		}

		private void 还原窗口ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// The form is resized before it is shown, then the state is set to Normal so that a
			// window hidden while minimized reappears at that size.
			this.Size = new Size(572, 386);
			this.Show();
			this.WindowState = FormWindowState.Normal;
		}

		private void notifyIcon1_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.Size = new Size(572, 386);
			this.Show();
			this.WindowState = FormWindowState.Normal;
		}

		private void 退出ToolStripMenuItem1_Click(object sender, System.EventArgs e)
		{
			Close();

		}

		private void 最小化ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			this.WindowState = FormWindowState.Minimized;
			this.Hide();
		}

		private void 刷新进程ToolStripMenuItem1_Click(object sender, System.EventArgs e)
		{
			GetUsage();
		}

		private void 恢复全部池ToolStripMenuItem1_Click(object sender, System.EventArgs e)
		{
			// On an unregistered copy the warning is shown, but StopAction still runs afterwards.
			if (!isReg.TxtOrRegistr())
			{
				MessageBox.Show("您使用的是未注册版,只能还原id<10的网站,其他的需要手工还原。", "未注册版本提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			StopAction();
		}

		private void 查看日志ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			Form2 f2 = new Form2();
			f2.Show();
		}

		/// <summary>
		/// Any value other than 0 selects the second text. Callers in this form pass only 1.
		/// </summary>
		private string GetCPUAction(int n)
		{
			if (n == 0)
			{
				return "不操作";
			}
			else
			{
				return "关闭";
			}
		}

		private void CheckPoolTimer_Tick(object sender, System.EventArgs e)
		{
			// For example, with a MaxActionPoolMinute of 40 and an action started at 10:00, the
			// first tick at or after 10:40 stops it. Ticks come every 20 s, so the stop can be up
			// to one interval late.
			DateTime dtTemp = this.SelectHightUsageSiteStartTime.AddMinutes(this.MaxActionPoolMinute);
			// An unregistered copy never ends an action through this timer.
			if (!isReg.TxtOrRegistr())
			{
				return;
			}
			else
			{
				if (DateTime.Now >= dtTemp)
				{
					this.xc.InsertAppPoolLog(ActionPoolName, "--", "池检测时间已经超过 " + MaxActionPoolMinute + "分钟...");
					StopAction();
				}
			}
		}

		private void 转到日志目录ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			string dirStr = System.IO.Directory.GetCurrentDirectory() + "\\LogFiles";
			// Opens the folder path through the browser executable rather than through the shell.
			System.Diagnostics.Process.Start("iexplore.exe", dirStr);
		}

		private void 刷新进程ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			GetUsage();
		}

		/// <summary>
		/// This exit path restores pools and prunes old logs before closing. The other exit item
		/// only calls Close.
		/// </summary>
		private void 退出ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			StopAction();
			ClearLogFiles();
			Close();
		}

		private void 立即处理此池ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Only the first selected row with a non-empty pool name is handled. The break stops
			// after it, whether or not an action was started.
			foreach (ListViewItem li in ProcessView.SelectedItems)
			{
				string PoolName = spc.GetAppPoolNameById(li.SubItems[1].Text);
				if(PoolName!="")
				{
					if (!spc.IsBeCheckAppPool(PoolName))
					{
						StartAction(PoolName);
					}
					else
					{
						MessageBox.Show("您的这个池已经为在处理状态！");
					}
					break;
				}
			}
		}

		private void 终止池的处理ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			if (!isReg.TxtOrRegistr())
			{
				MessageBox.Show("您使用的是未注册版,只能还原id<10的网站,其他的需要手工还原。", "未注册版本提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			StopAction();
		}

		private void 恢复全部池ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			if (!isReg.TxtOrRegistr())
			{
				MessageBox.Show("您使用的是未注册版,只能还原id<10的网站,其他的需要手工还原。", "未注册版本提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			StopAction();
		}

		private void Example_Load(object sender, System.EventArgs e)
		{
			NewExample();
			
		}

		private void NewExample()
		{
			// stupForm runs before the registration checks below.
			isReg.stupForm();
			if (!isReg.TxtOrRegistr())
			{
				//如果是未注册的，则记录使用天数
				if (!isReg.WriteNowDate())
				{
					// When WriteNowDate returns false on an unregistered copy, the form closes and
					// the return skips all of the configuration reading.
					MessageBox.Show("抱歉，已经超过30天的试用期，如要继续使用，请注册！", "非法使用", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					System.Diagnostics.Process.Start("iexplore.exe", "http://www.hosting-vendor.example/iis/register.asp");
					this.Close();
					return;
				}

			}
			this.Text = AssemblyTitle + " " + AssemblyVersion;
			//设置应用程序参数
			IniFile iFile = new IniFile(System.IO.Directory.GetCurrentDirectory().ToString() + "\\Configuration.ini");
			string DoCheckOnlyw3wp = iFile.ReadString("OtherConfiguration", "Onlyw3wp", "");
			string DoMiniSizeStart = iFile.ReadString("OtherConfiguration", "MiniSizeStart", "");
			string DoFlushTime = iFile.ReadString("TimeConfiguration", "FlushTime", "");
			string DoCheckTime = iFile.ReadString("TimeConfiguration", "DoCheckTime", "");
			string DRB_Days = iFile.ReadString("TimeConfiguration", "ReBackDay", "");
			string DoTopUsage = iFile.ReadString("CpuConfiguration", "TopUsage", "");
			string DoSinglePoolCheckLimit = iFile.ReadString("CpuConfiguration", "DoCheckLimit", "");
			string MSinglePool = iFile.ReadString("OtherConfiguration", "MaxSinglePool", "");
			string SCutingCheckTime = iFile.ReadString("TimeConfiguration", "CutCheckTime", "");

			// The seconds from the file are turned into milliseconds for the timer, e.g. 300
			// becomes 300000. CutCheckTime is converted the same way below.
			FlushTime = int.Parse(DoFlushTime) * 1000;
			UsageTimer.Interval = FlushTime;
			TopCpuUsage = int.Parse(DoTopUsage);
			MaxOnePoolCpuUsage = int.Parse(DoSinglePoolCheckLimit);
			MaxActionPoolMinute = Double.Parse(DoCheckTime);
			ReBackPoolDays = Double.Parse(DRB_Days);
			MaxSinglePool = int.Parse(MSinglePool);
			CutCheckTime = int.Parse(SCutingCheckTime) * 1000;
			// Setting Checked here fires checkBox1_CheckedChanged, which removes non-w3wp rows at
			// once when the value is true.
			if (DoCheckOnlyw3wp == "1")
			{
				checkBox1.Checked = true;
			}
			else
			{
				checkBox1.Checked = false;
			}
			if (DoMiniSizeStart == "1")
			{
				this.WindowState = FormWindowState.Minimized;
				this.Hide();
			}
			


			// On a registered copy, start-up ends with StopAction. That resets the menu items,
			// restores pools through RestoreAppPool and sets the usage timer to FlushTime.
			if (!isReg.TxtOrRegistr())
				return;
			else
				StopAction();
		}

		private void ProcessView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (ProcessView.SelectedItems.Count > 1)
			{
				MessageBox.Show("只能选择一个进程！");
				// Deselects the second selected item so that at most one stays selected.
				ProcessView.SelectedItems[1].Selected = false;
			}

			// After the extra selection is cleared, exactly one item must be selected before the
			// status bar is updated. The site-list menu item is enabled only for a selected w3wp
			// process that has a pool.
			this.toolStripMenuItem2.Enabled = false;
			if (ProcessView.SelectedItems.Count > 0 && ProcessView.SelectedItems.Count < 2)
			{
				this.toolStripStatusLabel1.Text = ProcessView.SelectedItems[0].SubItems[0].Text;
				if (ProcessView.SelectedItems[0].SubItems[0].Text.ToLower() == "w3wp.exe")
				{
					string pid = ProcessView.SelectedItems[0].SubItems[1].Text.ToString();
					string PoolName = spc.GetAppPoolNameById(pid);
					if (PoolName != "")
					{
						this.toolStripStatusLabel1.Text += " 池为:" + PoolName;
						this.toolStripMenuItem2.Enabled = true;
					}
				}
				else
				{
					this.toolStripMenuItem2.Enabled = false;
				}
			}

		}

		/// <summary>
		/// Unchecking the box does nothing here. Rows already removed stay hidden until their
		/// processes exit and appear again under new PIDs.
		/// </summary>
		private void checkBox1_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.checkBox1.Checked)
			{
				// 仅显示 IIS 工作者进程
				foreach (ListViewItem li in new ArrayList(ProcessView.Items))
				{
					if (li.SubItems[0].Text.ToLower() != "w3wp.exe")
					{
						ProcessView.Items.Remove(li);
					}
				}
			}
		}

		private void 关于ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			AboutBox1 ab = new AboutBox1();
			ab.Show();
		}

		private void 运行参数设置ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			ApplictionSetting ab = new ApplictionSetting();
			ab.Show();
		}

		private void ReBackDoSite()
		{
			// The loop walks every child of the IIS AppPools node and acts only on pools that
			// IsApplicationCreatePool accepts.
			DirectoryEntry de=new DirectoryEntry("IIS://localhost/w3svc/AppPools");
			Hashtable hs=new Hashtable();
			foreach(DirectoryEntry child in de.Children)
			{
				string name = child.Name;
				if (spc.IsApplicationCreatePool(name))
				{
					//得到ApplicationPool。
					//找到池的创建时间是否超过指定时间
					string sdate = System.Text.RegularExpressions.Regex.Replace(name,"Single_AppPool_For_.{1,}_Date_","");
					sdate = System.Text.RegularExpressions.Regex.Replace(sdate,"_OLD_.{1,}","");
					DateTime dt = DateTime.Parse(sdate.Substring(0,4)+"-"+sdate.Substring(4,2)+"-"+sdate.Substring(6,2));
					// The old pool name is whatever follows the last "_Date_<8 digits>_OLD_" in
					// the name.
					string OldPoolName = System.Text.RegularExpressions.Regex.Replace(name,"Single_AppPool_For_.{1,}_Date_[0-9]{8}_OLD_","");
					string SiteName = System.Text.RegularExpressions.Regex.Replace(name,"Single_AppPool_For_","");
					SiteName = System.Text.RegularExpressions.Regex.Replace(SiteName,"_Date_[0-9]{8}_OLD_.{1,}","");
					// A pool becomes due once ReBackPoolDays have passed since the date in its
					// name. The time of day is midnight, because only the date is stored.
					DateTime dt2 = dt.AddDays(ReBackPoolDays);
					if (DateTime.Now >= dt2)
					{
						//找到站点
						string SiteID= spc.GetSiteID(SiteName);
						// A site that cannot be found still has its pool queued for deletion. A
						// site that is found is queued only if it moved back to its old pool.
						if (SiteID != "")
						{
							//找到站点
							DirectoryEntry root = new DirectoryEntry("IIS://localhost/w3svc/" + SiteID + "/root");
							//转换回原来的池
							if (spc.ChangeSiteAppPool(OldPoolName, root))
							{
								//删除该池
								hs.Add(name, null);
							}
						}
						else
						{
							hs.Add(name, null);
						}

					}
				}
			}

			// Deletion happens after the Children enumeration has finished, using the names
			// gathered in the hashtable.
			spc.DeleteAppPoolByHash(hs);
		}

		/// <summary>
		/// The designer sets 28800000 ms, so this runs every eight hours.
		/// </summary>
		private void DoRebackTimer_Tick(object sender, System.EventArgs e)
		{
			ReBackDoSite();
		}

		private void toolStripMenuItem2_Click(object sender, System.EventArgs e)
		{
			// This assumes one row is selected. The menu item is enabled only when
			// SelectedIndexChanged finds a single w3wp row with a pool.
			string pid = ProcessView.SelectedItems[0].SubItems[1].Text.ToString();
			SiteList s = new SiteList(pid.ToString());
			s.Show();
		}

		private void ClearLogFiles()
		{
			// If the LogFiles folder is missing, GetFiles throws, which also stops the exit path
			// that calls this method.
			string dirStr = System.IO.Directory.GetCurrentDirectory() + "\\LogFiles";
			System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(dirStr);
			System.IO.FileInfo[] fs = d.GetFiles("*.xml");
			foreach (System.IO.FileInfo s in fs)
			{
				if (RegexFileDate(s.FullName))
				{
					// The age is measured from the file's creation time, so an .xml log created
					// more than two months ago is deleted.
					if (s.CreationTime.AddMonths(2) < System.DateTime.Now)
					{
						s.Delete();
					}
				}
			}
		}

		private bool RegexFileDate(string FilePathName)
		{
			// IsMatch is unanchored, so any path with at least one character before "AppPoolLog-",
			// then four digits, "-" and a digit matches, e.g. "...\AppPoolLog-1234-5.xml".
			string pattern = ".{1,}AppPoolLog-[0-9]{4}-[0-9]{1,}";
			return System.Text.RegularExpressions.Regex.IsMatch(FilePathName, pattern);
		}


		private void 注册ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			RegistryForm rf = new RegistryForm();
			rf.Show();
		}

		private void linkLabel1_LinkClicked_1(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start("iexplore.exe", "http://www.hosting-vendor.example");
		}

        #region 程序集属性访问器

        /// <summary>
        /// 获取程序集的版本信息
        /// </summary>
        public string AssemblyVersion
        {
            // The version comes from the assembly's own name, so it needs no attribute lookup.
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// 获取程序集的版权信息
        /// </summary>
        public string AssemblyCopyright
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0)
                    return "";
                else
                    return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        /// <summary>
        /// 获取程序集的标题
        /// </summary>
        public string AssemblyTitle
        {
            get
            {
                // Get all Title attributes on this assembly
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                // If there is at least one Title attribute
                if (attributes.Length > 0)
                {
                    // Select the first one
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    // If it is not an empty string, return it
                    if (titleAttribute.Title != "")
                        return titleAttribute.Title;
                }
                // If there was no Title attribute, or if the Title attribute was the empty string, return the .exe name
                return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }
        #endregion

        private void 检查更新ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("iexplore.exe", "http://www.hosting-vendor.example/iis");
        }





	}
}
