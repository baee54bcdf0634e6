using System;
using System.Globalization;
using SystemRegistryActionClass;

namespace SystemInfoClass
{
	public class SystemInfoClass1
	{
	}

	public class VSCSecurity
	{
	}

	/// <summary>
	/// The trial and the registration, kept under HKLM\SOFTWARE\IISGost
	/// </summary>
	public class isUserReg
	{
		private const int TrialDays = 30;
		private MyRegistr mr = new MyRegistr("SOFTWARE\\IISGost");

		/// <summary>
		/// Records the first-use date when none is there yet
		/// </summary>
		public void stupForm()
		{
			if (mr.ReadValue("FirstDate") == "")
				mr.WriteValue("FirstDate", DateTime.Today.ToString("yyyy-MM-dd"));
		}

		/// <summary>
		/// Records today's date; false once more than 30 days have passed since first use
		/// </summary>
		public bool WriteNowDate()
		{
			mr.WriteValue("NowDate", DateTime.Today.ToString("yyyy-MM-dd"));
			DateTime FirstDate = DateTime.ParseExact(mr.ReadValue("FirstDate"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
			return (DateTime.Today - FirstDate).TotalDays <= TrialDays;
		}

		/// <summary>
		/// Whether the saved registration code is accepted by the registration check
		/// </summary>
		public bool TxtOrRegistr()
		{
			return RegCodeCheck.IsValid(mr.ReadValue("RegCode"));
		}
	}
}
