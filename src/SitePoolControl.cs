using System;
using System.Collections;
using System.DirectoryServices;
using System.Management;
using System.Text.RegularExpressions;
using SystemInfoClass;

namespace ED.PoolClass
{
	/// <summary>
	/// IIS 6 application pools and the sites in them, through the metabase
	/// </summary>
	public class SitePoolControl
	{
		private const string W3SVC = "IIS://localhost/W3SVC";
		private const string AppPools = W3SVC + "/AppPools";

		/// <summary>
		/// The pool named after -ap in the w3wp's command line, quoted or not; "" when there is none
		/// </summary>
		public string GetAppPoolNameById(string pid)
		{
			ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT CommandLine FROM Win32_Process WHERE ProcessId=" + pid);
			foreach (ManagementObject mo in mos.Get())
			{
				object CommandLine = mo["CommandLine"];
				if (CommandLine == null)
					continue;
				Match m = Regex.Match(CommandLine.ToString(), "-ap\\s+(\"([^\"]*)\"|(\\S+))");
				if (m.Success)
					return m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
			}
			return "";
		}

		/// <summary>
		/// A pool created for a split site: Single_AppPool_For_site_Date_yyyyMMdd_OLD_pool
		/// </summary>
		public bool IsApplicationCreatePool(string PoolName)
		{
			return Regex.IsMatch(PoolName, "^Single_AppPool_For_.+_Date_[0-9]{8}_OLD_.+$");
		}

		/// <summary>
		/// A temporary pool that HandleAppPool made: Check_AppPool_For_siteid_OLD_pool
		/// </summary>
		public bool IsBeCheckAppPool(string PoolName)
		{
			return Regex.IsMatch(PoolName, "^Check_AppPool_For_.+_OLD_.+$");
		}

		/// <summary>
		/// The pool after _OLD_
		/// </summary>
		public string GetOldAppPoolName(string PoolName)
		{
			return PoolName.Substring(PoolName.IndexOf("_OLD_") + 5);
		}

		public int GetSinglePoolCount()
		{
			int Count = 0;
			foreach (DirectoryEntry Pool in new DirectoryEntry(AppPools).Children)
			{
				if (IsApplicationCreatePool(Pool.Name))
					Count++;
			}
			return Count;
		}

		/// <summary>
		/// The ids of the sites (IIsWebServer nodes) whose root uses the pool
		/// </summary>
		public ArrayList GetSiteIDsByPoolName(string PoolName)
		{
			ArrayList IDs = new ArrayList();
			foreach (DirectoryEntry Site in new DirectoryEntry(W3SVC).Children)
			{
				if (Site.SchemaClassName != "IIsWebServer")
					continue;
				object AppPoolId = new DirectoryEntry(W3SVC + "/" + Site.Name + "/root").Properties["AppPoolId"].Value;
				if (AppPoolId != null && string.Compare(AppPoolId.ToString(), PoolName, true) == 0)
					IDs.Add(Site.Name);
			}
			return IDs;
		}

		/// <summary>
		/// The id of the site whose root uses the pool, "" when none
		/// </summary>
		public string GetSiteIDByActionPoolName(string PoolName)
		{
			ArrayList IDs = GetSiteIDsByPoolName(PoolName);
			return IDs.Count > 0 ? IDs[0].ToString() : "";
		}

		/// <summary>
		/// The id of the site whose description (ServerComment) is given, "" when none
		/// </summary>
		public string GetSiteID(string SiteName)
		{
			foreach (DirectoryEntry Site in new DirectoryEntry(W3SVC).Children)
			{
				if (Site.SchemaClassName == "IIsWebServer" && Convert.ToString(Site.Properties["ServerComment"].Value) == SiteName)
					return Site.Name;
			}
			return "";
		}

		/// <summary>
		/// 拆分该池的站点为独立池: each site in the pool moves to a temporary pool of its own
		/// </summary>
		public void HandleAppPool(string PoolName)
		{
			foreach (string SiteID in GetSiteIDsByPoolName(PoolName))
			{
				string CheckPoolName = "Check_AppPool_For_" + SiteID + "_OLD_" + PoolName;
				if (CreateAppPools(CheckPoolName, 0, 0))
					ChangeSiteAppPool(CheckPoolName, new DirectoryEntry(W3SVC + "/" + SiteID + "/root"));
			}
		}

		/// <summary>
		/// 还原临时进程池: each site in a temporary pool goes back to its old pool, and each
		/// emptied temporary pool is deleted. An unregistered copy only moves sites with id &lt; 10.
		/// </summary>
		public void RestoreAppPool()
		{
			bool Registered = new isUserReg().TxtOrRegistr();
			ArrayList CheckPools = new ArrayList();
			foreach (DirectoryEntry Pool in new DirectoryEntry(AppPools).Children)
			{
				if (IsBeCheckAppPool(Pool.Name))
					CheckPools.Add(Pool.Name);
			}
			foreach (string PoolName in CheckPools)
			{
				bool Emptied = true;
				foreach (string SiteID in GetSiteIDsByPoolName(PoolName))
				{
					int ID;
					if (Registered || (int.TryParse(SiteID, out ID) && ID < 10))
						Emptied &= ChangeSiteAppPool(GetOldAppPoolName(PoolName), new DirectoryEntry(W3SVC + "/" + SiteID + "/root"));
					else
						Emptied = false;
				}
				if (Emptied)
					DeleteAppPoolByName(PoolName);
			}
		}

		/// <summary>
		/// A new pool with CPUAction (0 = no action, 1 = shut down) and CPULimit (1/1000 of a percent)
		/// </summary>
		public bool CreateAppPools(string PoolName, int CPUAction, int CPULimit)
		{
			try
			{
				DirectoryEntry Pool = new DirectoryEntry(AppPools).Children.Add(PoolName, "IIsApplicationPool");
				Pool.Properties["CPUAction"].Value = CPUAction;
				Pool.Properties["CPULimit"].Value = CPULimit;
				Pool.CommitChanges();
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Sets the site root's AppPoolId
		/// </summary>
		public bool ChangeSiteAppPool(string PoolName, DirectoryEntry SiteRoot)
		{
			try
			{
				SiteRoot.Properties["AppPoolId"].Value = PoolName;
				SiteRoot.CommitChanges();
				return true;
			}
			catch
			{
				return false;
			}
		}

		public void DeleteAppPoolByName(string PoolName)
		{
			new DirectoryEntry(AppPools).Children.Remove(new DirectoryEntry(AppPools + "/" + PoolName));
		}

		public void DeleteAppPoolByHash(Hashtable PoolNames)
		{
			foreach (string PoolName in PoolNames.Keys)
				DeleteAppPoolByName(PoolName);
		}
	}
}
