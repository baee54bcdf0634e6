/*
 * Tests the log viewer, the pool-log stylesheet, the settings window, the tray menu and cleanup on
 * exit, reaching private fields and handlers through TestHelper.Field and TestHelper.Call. Each
 * test first makes the output folder current, because Configuration.ini, LogFiles and MetaBase.xml
 * are found relative to it. A monthly log is named AppPoolLog-year-month.xml with the month not
 * zero-padded, so month 3 gives a name ending in -3.xml rather than -03.xml.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Xsl;
using CpuUsageAPI;
using IniFileSystem;
using Xunit;

namespace IISGost.Tests
{
	public class LogSettingsTests
	{
		[Fact]
		public void LogViewerListsEachEntryAndOpensEmptyOnANewLog()
		{
			TestHelper.InOutputFolder();
			// Deleting this month's log means Form2 opens on a missing file, and the test expects
			// an empty list rather than an error.
			File.Delete("LogFiles/AppPoolLog-" + DateTime.Now.Year + "-" + DateTime.Now.Month + ".xml");
			Assert.Empty(TestHelper.Field<ListView>(new Form2(), "LogView").Items);

			new XmlControl().InsertAppPoolLog("DefaultAppPool", "55%", "开始处理池...DefaultAppPool");
			new XmlControl().InsertAppPoolLog("ShopPool", "--", "处理池已经终止...ShopPool", "color:#FF0000;");
			// A new Form2 is built after the inserts because the list is read while the form is
			// being created.
			ListViewItem[] rows = TestHelper.Field<ListView>(new Form2(), "LogView").Items.Cast<ListViewItem>().ToArray();
			Assert.Equal(2, rows.Length);
			// Column 0 is the date and column 1 the time, which is only checked to be non-empty
			// because it changes. Columns 2 to 4 hold the pool, the CPU figure and the message.
			Assert.Equal(new[] { DateTime.Now.ToShortDateString(), "DefaultAppPool", "55%", "开始处理池...DefaultAppPool" },
				new[] { rows[0].Text, rows[0].SubItems[2].Text, rows[0].SubItems[3].Text, rows[0].SubItems[4].Text });
			Assert.Equal("ShopPool", rows[1].SubItems[2].Text);
			Assert.NotEqual("", rows[1].SubItems[1].Text);
		}

		[Fact]
		public void PoolLogOpensAsATableThroughItsStylesheet()
		{
			TestHelper.InOutputFolder();
			new XmlControl().InsertAppPoolLog("DefaultAppPool", "55%", "开始处理池...DefaultAppPool");
			XslCompiledTransform xsl = new XslCompiledTransform();
			xsl.Load("LogFiles/AppPoolLog.xsl");
			StringWriter html = new StringWriter();
			// The transform reads this month's file, which the insert above created or added to.
			xsl.Transform("LogFiles/AppPoolLog-" + DateTime.Now.Year + "-" + DateTime.Now.Month + ".xml", null, html);
			// Single fails unless the HTML has exactly one table. Its first row holds the five
			// headers and each later row one entry, with the message in the last cell.
			XElement table = XDocument.Parse(html.ToString()).Descendants("table").Single();
			Assert.Equal(new[] { "日期", "时间", "池", "CPU", "内容" }, table.Elements("tr").First().Elements("th").Select(th => th.Value));
			Assert.Contains(table.Elements("tr").Skip(1), tr => tr.Elements("td").Last().Value == "开始处理池...DefaultAppPool");
		}

		[Fact]
		public void SettingsAreSavedAndFlushTimeRestartsTheTimerWhileANonNumberIsRefused()
		{
			TestHelper.InOutputFolder();
			// The ini file is kept as raw bytes and written back in finally, so the settings
			// changed here do not carry over into later tests.
			byte[] ini = File.ReadAllBytes("Configuration.ini");
			try
			{
				new Example();
				ApplictionSetting s = new ApplictionSetting();
				s.Show();
				// Before the save, the static UsageTimer is expected to be off and the flush time
				// to be read from the ini as 300.
				Assert.False(Example.UsageTimer.Enabled);
				Assert.Equal("300", TestHelper.Field<TextBox>(s, "textBoxFlushTime").Text);
				TestHelper.Field<TextBox>(s, "textBoxFlushTime").Text = "5";
				TestHelper.Field<CheckBox>(s, "checkBoxOnlyw3wp").Checked = false;
				TestHelper.Call(s, "buttonSave_Click", null, EventArgs.Empty);
				IniFile file = new IniFile("Configuration.ini");
				Assert.Equal("5", file.ReadString("TimeConfiguration", "FlushTime", ""));
				Assert.Equal("0", file.ReadString("OtherConfiguration", "Onlyw3wp", ""));
				// The form edits do not touch DoCheckTime, so its stored value of 40 must survive
				// the save.
				Assert.Equal("40", file.ReadString("TimeConfiguration", "DoCheckTime", ""));
				Assert.True(Example.UsageTimer.Enabled);
				// The interval is the flush time in milliseconds: a flush time of 5 gives 5000.
				Assert.Equal(5000, Example.UsageTimer.Interval);

				byte[] saved = File.ReadAllBytes("Configuration.ini");
				s = new ApplictionSetting();
				s.Show();
				TestHelper.Field<TextBox>(s, "textBoxReBackDay").Text = "abc";
				TestHelper.Field<TextBox>(s, "textBoxFlushTime").Text = "7";
				// A non-number in the re-back days box must show exactly one message box. The file
				// must stay byte-for-byte the same and the form must stay open, so the new flush
				// time of 7 is not saved.
				Assert.Equal(1, TestHelper.ClosingMessageBoxes(() => TestHelper.Call(s, "buttonSave_Click", null, EventArgs.Empty)));
				Assert.Equal(saved, File.ReadAllBytes("Configuration.ini"));
				Assert.True(s.Visible);
				s.Close();
				// Closing the form without saving leaves the timer as the first save set it.
				Assert.True(Example.UsageTimer.Enabled);
			}
			finally
			{
				File.WriteAllBytes("Configuration.ini", ini);
			}
		}

		[Fact]
		public void MinimiseHidesTheWindowAndTheTrayBringsItBack()
		{
			TestHelper.InOutputFolder();
			Example ex = new Example();
			ex.Show();
			TestHelper.Field<ToolStripMenuItem>(ex, "最小化ToolStripMenuItem").PerformClick();
			Assert.False(ex.Visible);
			TestHelper.Call(ex, "还原窗口ToolStripMenuItem_Click", null, EventArgs.Empty);
			Assert.True(ex.Visible);
			ex.Close();
		}

		[Fact]
		public void TrayExitRestoresPoolsDeletesOnlyAppPoolLogsOlderThanTwoMonthsAndCloses()
		{
			TestHelper.InOutputFolder();
			// Site 2 starts in the temporary pool Check_AppPool_For_2_OLD_ShopPool, and exiting is
			// expected to move it back to the pool named after _OLD_.
			PoolTests.WriteMetaBase(PoolTests.Pool("Check_AppPool_For_2_OLD_ShopPool"), "Check_AppPool_For_2_OLD_ShopPool");
			string[] files = { "LogFiles/AppPoolLog-2000-1.xml", "LogFiles/AppPoolLog-2000-2.xml", "LogFiles/Other-2000-1.xml" };
			foreach (string f in files)
				File.WriteAllText(f, "<Log/>");
			// Mono takes the earlier of the change and write times as the creation time
			DateTime old = DateTime.Now.AddMonths(-3);
			// Only the first AppPoolLog file and the Other file are dated three months back.
			// Cleanup should delete only the old AppPoolLog file: the recent one is newer than two
			// months, and Other fails the name filter.
			File.SetLastWriteTime(files[0], old);
			File.SetLastWriteTime(files[2], old);
			Example ex = new Example();
			ex.Show();
			TestHelper.Field<ToolStripMenuItem>(ex, "退出ToolStripMenuItem").PerformClick();
			Assert.True(ex.IsDisposed);
			Assert.Equal("ShopPool", PoolTests.SitePool("2"));
			Assert.Equal(new[] { false, true, true }, files.Select(File.Exists));
			// The stylesheet is also in LogFiles and must not be deleted by the cleanup.
			Assert.True(File.Exists("LogFiles/AppPoolLog.xsl"));
			// The remaining test files are deleted here so the next run starts from the same
			// state.
			File.Delete(files[1]);
			File.Delete(files[2]);
		}
	}
}
