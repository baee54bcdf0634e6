/*
 * Drives SitePoolControl and the main form against a MetaBase.xml that WriteMetaBase writes fresh.
 * DirectoryEntry loads that file for every read and saves it after every change, so the asserts
 * read the file directly. In these tests, Check_AppPool_For_<site>_OLD_<pool> holds one site split
 * off from a pool, and Single_AppPool_For_<comment>_Date_<yyyyMMdd>_OLD_<pool> holds a site moved
 * out alone. Worker processes are started from TestHelper.Stubs with -ap arguments, and
 * ManagementObjectSearcher reads their command lines from /proc.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using CpuUsageAPI;
using ED.PoolClass;
using Xunit;

namespace IISGost.Tests
{
	public class PoolTests
	{
		/// <summary>
		/// xUnit creates a new class instance for each test, so this field is never shared between
		/// tests.
		/// </summary>
		SitePoolControl spc = new SitePoolControl();

		/// <summary>
		/// Sites 1 and 12 in DefaultAppPool, site 2 in ShopPool, plus the given pool elements
		/// </summary>
		internal static void WriteMetaBase(string pools = "", string site2Pool = "ShopPool", string site12Pool = "DefaultAppPool")
		{
			// WriteMetaBase sets the current folder itself, so callers do not need to call
			// InOutputFolder first.
			TestHelper.InOutputFolder();
			// Site 12 gives a two-digit site ID, which the split-and-restore test expects to be
			// handled differently from IDs below ten.
			File.WriteAllText("MetaBase.xml", "<configuration xmlns=\"urn:microsoft-catalog:XML_Metabase_V64_0\"><MBProperty>"
				+ "<IIsWebService Location=\"/LM/W3SVC\" MaxConnections=\"1000\"/><IIsApplicationPools Location=\"/LM/W3SVC/AppPools\"/>"
				+ "<IIsApplicationPool Location=\"/LM/W3SVC/AppPools/DefaultAppPool\"/><IIsApplicationPool Location=\"/LM/W3SVC/AppPools/ShopPool\"/>" + pools
				+ "<IIsWebServer Location=\"/LM/W3SVC/1\" ServerComment=\"Default Web Site\"/><IIsWebVirtualDir Location=\"/LM/W3SVC/1/root\" AppPoolId=\"DefaultAppPool\"/>"
				+ "<IIsWebServer Location=\"/LM/W3SVC/2\" ServerComment=\"Shop\"/><IIsWebVirtualDir Location=\"/LM/W3SVC/2/root\" AppPoolId=\"" + site2Pool + "\"/>"
				+ "<IIsWebServer Location=\"/LM/W3SVC/12\" ServerComment=\"Blog\"/><IIsWebVirtualDir Location=\"/LM/W3SVC/12/root\" AppPoolId=\"" + site12Pool + "\"/>"
				+ "<IIsFilters Location=\"/LM/W3SVC/Filters\"/></MBProperty></configuration>");
		}

		/// <summary>
		/// Returns a bare pool element to splice into the pools argument of WriteMetaBase.
		/// </summary>
		internal static string Pool(string name)
		{
			return "<IIsApplicationPool Location=\"/LM/W3SVC/AppPools/" + name + "\"/>";
		}

		/// <summary>
		/// Loads the file fresh on each call so it sees the last save. Unlike DirectoryEntry.Find,
		/// the Location match is case-sensitive, and the result is null when no node matches.
		/// </summary>
		static XmlElement Node(string location)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load("MetaBase.xml");
			return doc.SelectNodes("//*[@Location]").Cast<XmlElement>().FirstOrDefault(e => e.GetAttribute("Location") == location);
		}

		internal static string SitePool(string id)
		{
			// Throws NullReferenceException if the site has no root node, because Node then
			// returns null.
			return Node("/LM/W3SVC/" + id + "/root").GetAttribute("AppPoolId");
		}

		[Fact]
		public void SplitMovesEachSiteToATemporaryPoolAndUnregisteredRestoreOnlyMovesIdsBelowTen()
		{
			WriteMetaBase();
			// Splitting DefaultAppPool gives each of its sites, 1 and 12, a Check pool named from
			// the site ID and the old pool. Site 2 is in ShopPool and is left alone.
			spc.HandleAppPool("DefaultAppPool");
			Assert.Equal("Check_AppPool_For_1_OLD_DefaultAppPool", SitePool("1"));
			Assert.Equal("Check_AppPool_For_12_OLD_DefaultAppPool", SitePool("12"));
			Assert.Equal("ShopPool", SitePool("2"));
			Assert.True(spc.IsBeCheckAppPool(SitePool("12")));
			Assert.False(spc.IsBeCheckAppPool("DefaultAppPool"));
			Assert.Equal("DefaultAppPool", spc.GetOldAppPoolName(SitePool("12")));
			// The site ID is parsed back out of a Check pool name, and a name that does not match
			// gives an empty string.
			Assert.Equal("12", spc.GetSiteIDByActionPoolName("Check_AppPool_For_12_OLD_DefaultAppPool"));
			Assert.Equal("", spc.GetSiteIDByActionPoolName("NoSuchPool"));

			// RegCodeCheck.IsValid accepts no code, so the program runs unregistered. In that
			// state only site 1, with its ID below ten, is expected back in DefaultAppPool with
			// its Check pool deleted, while site 12 keeps its pool.
			spc.RestoreAppPool();
			Assert.Equal("DefaultAppPool", SitePool("1"));
			Assert.Null(Node("/LM/W3SVC/AppPools/Check_AppPool_For_1_OLD_DefaultAppPool"));
			Assert.Equal("Check_AppPool_For_12_OLD_DefaultAppPool", SitePool("12"));
			Assert.NotNull(Node("/LM/W3SVC/AppPools/Check_AppPool_For_12_OLD_DefaultAppPool"));
		}

		[Fact]
		public void CreateMoveAndDeletePools()
		{
			WriteMetaBase();
			string single = "Single_AppPool_For_Shop_Date_20261201_OLD_ShopPool";
			// The date part must have eight digits; a four-digit date part is rejected.
			Assert.True(spc.IsApplicationCreatePool(single));
			Assert.False(spc.IsApplicationCreatePool("Single_AppPool_For_Shop_Date_2026_OLD_ShopPool"));
			Assert.True(spc.CreateAppPools(single, 1, 5000));
			// Creating a pool that already exists returns false instead of throwing.
			Assert.False(spc.CreateAppPools(single, 1, 5000));
			// The CPU limit and CPU action passed in are stored as attributes on the new pool
			// node.
			Assert.Equal("5000", Node("/LM/W3SVC/AppPools/" + single).GetAttribute("CPULimit"));
			Assert.Equal("1", Node("/LM/W3SVC/AppPools/" + single).GetAttribute("CPUAction"));
			Assert.True(spc.CreateAppPools("Single_AppPool_For_Blog_Date_20261201_OLD_DefaultAppPool", 1, 5000));
			// Both new pools count as Single pools, but the hand-written DefaultAppPool and
			// ShopPool do not.
			Assert.Equal(2, spc.GetSinglePoolCount());

			// Sites are looked up by ServerComment: Shop is site 2, and an unknown comment gives
			// an empty string.
			Assert.Equal("2", spc.GetSiteID("Shop"));
			Assert.Equal("", spc.GetSiteID("Nobody"));
			Assert.True(spc.ChangeSiteAppPool(single, new System.DirectoryServices.DirectoryEntry("IIS://localhost/w3svc/2/root")));
			Assert.Equal(single, SitePool("2"));
			// When the root does not exist, ChangeSiteAppPool returns false.
			Assert.False(spc.ChangeSiteAppPool(single, new System.DirectoryServices.DirectoryEntry("IIS://localhost/w3svc/99/root")));

			spc.DeleteAppPoolByName(single);
			Assert.Null(Node("/LM/W3SVC/AppPools/" + single));
			// The pool name is passed as a key with a null value.
			spc.DeleteAppPoolByHash(new Hashtable { { "Single_AppPool_For_Blog_Date_20261201_OLD_DefaultAppPool", null } });
			Assert.Equal(0, spc.GetSinglePoolCount());
			// Deleting the created pools must leave the hand-written ones in place.
			Assert.NotNull(Node("/LM/W3SVC/AppPools/ShopPool"));
		}

		[Fact]
		public void WorkerMapsToThePoolAfterAp()
		{
			// The -a pipe argument before -ap must not be taken as the pool.
			// ManagementObjectSearcher puts the spaced name back in quotes, and the pool name is
			// expected without them.
			Process quoted = TestHelper.Start(TestHelper.Stubs + "/w3wp.exe", "-a \\\\.\\pipe\\x -ap \"My Pool\"");
			Process plain = TestHelper.Start(TestHelper.Stubs + "/w3wp.exe", "-ap ShopPool -v");
			try
			{
				// The pause lets both processes start before their /proc command lines are read.
				Thread.Sleep(300);
				Assert.Equal("My Pool", spc.GetAppPoolNameById(quoted.Id.ToString()));
				Assert.Equal("ShopPool", spc.GetAppPoolNameById(plain.Id.ToString()));
				// The test runner's own command line has no -ap, so the result is an empty string.
				Assert.Equal("", spc.GetAppPoolNameById(Process.GetCurrentProcess().Id.ToString()));
			}
			finally
			{
				quoted.Kill();
				plain.Kill();
			}
		}

		[Fact]
		public void ReBackMovesDueSitesBackAndDeletesTheirPools()
		{
			// A pool dated ten days back is expected to be due, and one dated nine days back is
			// not.
			string due = "Single_AppPool_For_Shop_Date_" + DateTime.Today.AddDays(-10).ToString("yyyyMMdd") + "_OLD_DefaultAppPool";
			string notDue = "Single_AppPool_For_Blog_Date_" + DateTime.Today.AddDays(-9).ToString("yyyyMMdd") + "_OLD_DefaultAppPool";
			// site 5 has no root, so it cannot be moved back: its pool stays
			string unmoved = "Single_AppPool_For_NoRoot_Date_" + DateTime.Today.AddDays(-10).ToString("yyyyMMdd") + "_OLD_DefaultAppPool";
			// Site 2 starts in the due pool and site 12 in the not-due pool.
			WriteMetaBase(Pool(due) + Pool(notDue) + Pool(unmoved) + "<IIsWebServer Location=\"/LM/W3SVC/5\" ServerComment=\"NoRoot\"/>", due, notDue);
			// The tick handler is called directly rather than waiting for its timer.
			TestHelper.Call(new Example(), "DoRebackTimer_Tick", null, EventArgs.Empty);
			Assert.Equal("DefaultAppPool", SitePool("2"));
			Assert.Null(Node("/LM/W3SVC/AppPools/" + due));
			Assert.Equal(notDue, SitePool("12"));
			Assert.NotNull(Node("/LM/W3SVC/AppPools/" + notDue));
			Assert.NotNull(Node("/LM/W3SVC/AppPools/" + unmoved));
		}

		[Fact]
		public void ManualSplitThenWatchModeMailsWhenTooManySinglePools()
		{
			// One Single pool exists from the start. The count stays at 1 when no pool is created,
			// and setting MaxSinglePool to 0 later puts that one pool over the limit.
			WriteMetaBase(Pool("Single_AppPool_For_Shop_Date_20261201_OLD_ShopPool"));
			Process w3wp = TestHelper.Start(TestHelper.Stubs + "/w3wp.exe", "-ap DefaultAppPool");
			Process busy = null, smtp = null;
			try
			{
				Thread.Sleep(300);
				Example ex = new Example();
				ex.Show();
				// GetUsage fills ProcessView, and selecting the worker's row puts its pool name in
				// the status label.
				TestHelper.Call(ex, "GetUsage");
				ListView view = TestHelper.Field<ListView>(ex, "ProcessView");
				ListViewItem row = view.Items.Cast<ListViewItem>().Single(r => r.SubItems[1].Text == w3wp.Id.ToString());
				row.Selected = true;
				Assert.EndsWith(" 池为:DefaultAppPool", TestHelper.Field<ToolStripStatusLabel>(ex, "toolStripStatusLabel1").Text);
				// with the selection cleared, 显示池的站点 is disabled
				row.Selected = false;
				Assert.False(TestHelper.Field<ToolStripMenuItem>(ex, "toolStripMenuItem2").Enabled);
				row.Selected = true;

				// The site list is expected to show the ID and ServerComment of each site in the
				// selected worker's pool: sites 1 and 12, but not site 2.
				TestHelper.Call(ex, "toolStripMenuItem2_Click", null, EventArgs.Empty);
				SiteList list = Application.OpenForms.OfType<SiteList>().Last();
				Assert.Equal(new[] { "1:Default Web Site", "12:Blog" },
					TestHelper.Field<ListView>(list, "SiteView").Items.Cast<ListViewItem>().Select(r => r.Text + ":" + r.SubItems[1].Text));
				list.Close();

				// A split started from the menu also writes a start entry to this month's pool
				// log.
				TestHelper.Call(ex, "立即处理此池ToolStripMenuItem_Click", null, EventArgs.Empty);
				Assert.Equal("Check_AppPool_For_1_OLD_DefaultAppPool", SitePool("1"));
				Assert.Equal("Check_AppPool_For_12_OLD_DefaultAppPool", SitePool("12"));
				XmlDocument log = new XmlDocument();
				log.Load("LogFiles/AppPoolLog-" + DateTime.Now.Year + "-" + DateTime.Now.Month + ".xml");
				Assert.Contains("开始处理池...DefaultAppPool", log.InnerText);

				// watch mode: a busy worker of a temporary pool, read on two ticks in a row
				busy = TestHelper.Start(TestHelper.Stubs + "/w3wp.exe", "-ap Check_AppPool_For_1_OLD_DefaultAppPool busy");
				Thread.Sleep(300);
				// The one-second sleeps space the readings apart, so the busy worker's share of
				// CPU time can be measured.
				TestHelper.Call(ex, "GetUsage");
				Thread.Sleep(1000);
				TestHelper.Call(ex, "UsageTimer_Tick", null, EventArgs.Empty);
				Thread.Sleep(1000);
				TestHelper.Call(ex, "UsageTimer_Tick", null, EventArgs.Empty);
				// stops at the licence check: no pool is created, the site stays
				Assert.Equal(1, spc.GetSinglePoolCount());
				Assert.Equal("Check_AppPool_For_1_OLD_DefaultAppPool", SitePool("1"));

				// Python's smtpd DebuggingServer listens on a local port and prints each message
				// it receives to standard output.
				smtp = Process.Start(new ProcessStartInfo("python3", "-u -m smtpd -n -c DebuggingServer 127.0.0.1:2525") { UseShellExecute = false, RedirectStandardOutput = true });
				Thread.Sleep(1500);
				// With a limit of 0, the one Single pool already exceeds it, so the next tick is
				// expected to send mail.
				ex.MaxSinglePool = 0;
				Thread.Sleep(1000);
				TestHelper.Call(ex, "UsageTimer_Tick", null, EventArgs.Empty);
				Thread.Sleep(500);
				smtp.Kill();
				// Killing the server closes its output, so ReadToEnd returns instead of waiting.
				string mail = smtp.StandardOutput.ReadToEnd();
				Assert.Contains("To: admin@localhost", mail);
			}
			finally
			{
				w3wp.Kill();
				if (busy != null) busy.Kill();
				if (smtp != null && !smtp.HasExited) smtp.Kill();
			}
		}
	}
}
