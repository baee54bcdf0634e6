/*
 * Checks the main form's ProcessView, whose columns are process name, ID and CPU percentage. It
 * also checks the row with ID 0, named [System Process], and the checkBox1 filter that keeps only
 * w3wp.exe rows. Each test kills the processes it starts in finally.
 */
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CpuUsageAPI;
using Xunit;

namespace IISGost.Tests
{
	public class ProcessListTests
	{
		static ListViewItem[] Rows(Example ex)
		{
			return TestHelper.Field<ListView>(ex, "ProcessView").Items.Cast<ListViewItem>().ToArray();
		}

		[Fact]
		public void GetUsageListsAStartedProcessWithItsCpuUseAndTheIdleRow()
		{
			TestHelper.InOutputFolder();
			// The endless shell loop keeps one core busy.
			Process busy = TestHelper.Start("sh", "-c \"while :; do :; done\"");
			try
			{
				Example ex = new Example();
				TestHelper.Field<CheckBox>(ex, "checkBox1").Checked = false;
				// The filter is turned off so that sh is listed, and the CPU share is read after a
				// second GetUsage call 1.5 seconds later.
				TestHelper.Call(ex, "GetUsage");
				Thread.Sleep(1500);
				TestHelper.Call(ex, "GetUsage");
				ListViewItem row = Rows(ex).Single(r => r.SubItems[1].Text == busy.Id.ToString());
				Assert.Equal("sh", row.SubItems[0].Text);
				// The percentage is of all cores together. On 4 cores, one busy loop reads about
				// 25, and the range allows 5 to 30.
				int usage = int.Parse(row.SubItems[2].Text.TrimEnd('%'));
				// one busy core of the whole machine
				Assert.InRange(usage, 100 / System.Environment.ProcessorCount - 20, 100 / System.Environment.ProcessorCount + 5);
				ListViewItem idle = Rows(ex).Single(r => r.SubItems[1].Text == "0");
				Assert.Equal("[System Process]", idle.SubItems[0].Text);
				Assert.EndsWith("%", idle.SubItems[2].Text);
			}
			finally
			{
				busy.Kill();
			}
		}

		[Fact]
		public void W3wpFilterTakesOutEveryOtherRow()
		{
			TestHelper.InOutputFolder();
			Process w3wp = TestHelper.Start(TestHelper.Stubs + "/w3wp.exe", "-ap DefaultAppPool");
			try
			{
				Thread.Sleep(300);
				Example ex = new Example();
				// A new Example starts with the filter on, so only w3wp.exe rows are expected.
				TestHelper.Call(ex, "GetUsage");
				Assert.All(Rows(ex), r => Assert.Equal("w3wp.exe", r.SubItems[0].Text));
				Assert.Contains(Rows(ex), r => r.SubItems[1].Text == w3wp.Id.ToString());

				// the check box's own filter, after the list was filled unfiltered
				ex = new Example();
				CheckBox box = TestHelper.Field<CheckBox>(ex, "checkBox1");
				box.Checked = false;
				TestHelper.Call(ex, "GetUsage");
				Assert.True(Rows(ex).Count(r => r.SubItems[0].Text != "w3wp.exe") > 3);
				// Checking the box must filter the rows already listed, without another GetUsage
				// call.
				box.Checked = true;
				Assert.All(Rows(ex), r => Assert.Equal("w3wp.exe", r.SubItems[0].Text));
				Assert.Contains(Rows(ex), r => r.SubItems[1].Text == w3wp.Id.ToString());
			}
			finally
			{
				w3wp.Kill();
			}
		}
	}
}
