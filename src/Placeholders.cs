using System;
using System.Collections;
using System.DirectoryServices;
using System.Windows.Forms;

namespace CpuUsageAPI
{
	public class Form2 : Form { public Form2() { throw new NotImplementedException(); } }
	public class ApplictionSetting : Form { public ApplictionSetting() { throw new NotImplementedException(); } }
}
