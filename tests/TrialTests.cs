/*
 * Tests the trial and registration checks of isUserReg against values set through
 * TestHelper.SetReg, and how IniFile handles defaults. Each SetReg test keeps the value SetReg
 * returns and passes it back in finally, so the setting is restored even when an assertion fails.
 */
using System;
using System.IO;
using IniFileSystem;
using SystemInfoClass;
using Xunit;

namespace IISGost.Tests
{
	public class TrialTests
	{
		[Fact]
		public void TrialEndsAfterThirtyDays()
		{
			object first = TestHelper.SetReg("FirstDate", DateTime.Today.AddDays(-31).ToString("yyyy-MM-dd"));
			try
			{
				isUserReg reg = new isUserReg();
				reg.stupForm();
				// A first date 31 days back ends the trial, while 30 days back is still inside it.
				Assert.False(reg.WriteNowDate());
				TestHelper.SetReg("FirstDate", DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd"));
				Assert.True(reg.WriteNowDate());
			}
			finally
			{
				TestHelper.SetReg("FirstDate", first);
			}
		}

		[Fact]
		public void FirstUseIsRecordedOnce()
		{
			object first = TestHelper.SetReg("FirstDate", null);
			try
			{
				isUserReg reg = new isUserReg();
				reg.stupForm();
				Assert.True(reg.WriteNowDate());
				TestHelper.SetReg("FirstDate", "2020-01-01");
				reg.stupForm();
				Assert.False(reg.WriteNowDate());
			}
			finally
			{
				TestHelper.SetReg("FirstDate", first);
			}
		}

		[Fact]
		public void SavedRegistrationCodeIsRefused()
		{
			object code = TestHelper.SetReg("RegCode", "1234-5678-ABCD");
			try
			{
				Assert.False(new isUserReg().TxtOrRegistr());
			}
			finally
			{
				TestHelper.SetReg("RegCode", code);
			}
		}

		[Fact]
		public void IniFileGivesTheDefaultForAMissingKey()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, "[TimeConfiguration]\r\nFlushTime = 300\r\n[Other]\r\nReBackDay=1\r\n");
			IniFile ini = new IniFile(file);
			// Section and key match regardless of case, and spaces around the equals sign are
			// accepted. A key found only in another section, a missing section and a missing file
			// all return the default.
			Assert.Equal("300", ini.ReadString("timeconfiguration", "flushtime", ""));
			Assert.Equal("x", ini.ReadString("TimeConfiguration", "ReBackDay", "x"));
			Assert.Equal("x", ini.ReadString("None", "FlushTime", "x"));
			Assert.Equal("x", new IniFile(file + ".missing").ReadString("TimeConfiguration", "FlushTime", "x"));
			File.Delete(file);
		}
	}
}
