using System;
using System.Collections;
using System.DirectoryServices;
using System.Windows.Forms;

namespace ED.PoolClass
{
	public class SitePoolControl
	{
		public string GetAppPoolNameById(string pid) { throw new NotImplementedException(); }
		public bool IsApplicationCreatePool(string name) { throw new NotImplementedException(); }
		public bool IsBeCheckAppPool(string name) { throw new NotImplementedException(); }
		public string GetSiteGuidIDByActionPoolName(string name) { throw new NotImplementedException(); }
		public int GetSinglePoolCount() { throw new NotImplementedException(); }
		public string GetOldAPPPName(string name) { throw new NotImplementedException(); }
		public bool CreateAppPools(string name, int cpuAction, int cpuLimit) { throw new NotImplementedException(); }
		public bool ChengeSiteAppPool(string pool, DirectoryEntry root) { throw new NotImplementedException(); }
		public void DeleteAppPoolByName(string name) { throw new NotImplementedException(); }
		public void DeleteAppPoolByHash(Hashtable hs) { throw new NotImplementedException(); }
		public void HandleAppPool(string pool) { throw new NotImplementedException(); }
		public void DeoxidizeAppPool() { throw new NotImplementedException(); }
		public string GetSiteGuidID(string description) { throw new NotImplementedException(); }
	}
}
namespace AppPoolMail
{
	public class PoolMail
	{
		public void SendAlertMail(string body) { throw new NotImplementedException(); }
	}
}
namespace CpuUsageAPI
{
	public class SiteList : Form { public SiteList(string pid) { throw new NotImplementedException(); } }
	public class Form2 : Form { public Form2() { throw new NotImplementedException(); } }
	public class ApplictionSetting : Form { public ApplictionSetting() { throw new NotImplementedException(); } }
}
