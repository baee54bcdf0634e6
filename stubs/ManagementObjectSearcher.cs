// Stand-in for System.Management's WMI provider, which Mono lacks: it answers only
// "SELECT CommandLine FROM Win32_Process WHERE ProcessId=N", from /proc/N/cmdline (the
// arguments joined by spaces, quoted where they hold one). Only the members this program
// calls are here.
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
	public class ManagementObjectSearcher
	{
		private string QueryString;

		public ManagementObjectSearcher(string queryString)
		{
			QueryString = queryString;
		}

		public ManagementObjectCollection Get()
		{
			ArrayList list = new ArrayList();
			Match m = Regex.Match(QueryString, @"^\s*SELECT\s+.+\s+FROM\s+Win32_Process\s+WHERE\s+ProcessId\s*=\s*'?(\d+)'?\s*$", RegexOptions.IgnoreCase);
			if (!m.Success)
				throw new ArgumentException("Unsupported query: " + QueryString);
			string file = "/proc/" + m.Groups[1].Value + "/cmdline";
			if (File.Exists(file))
			{
				string[] args = File.ReadAllText(file).TrimEnd('\0').Split('\0');
				for (int i = 0; i < args.Length; i++)
					if (args[i].IndexOf(' ') >= 0)
						args[i] = "\"" + args[i] + "\"";
				list.Add(new ManagementObject(string.Join(" ", args)));
			}
			return new ManagementObjectCollection(list);
		}
	}

	public class ManagementObjectCollection : IEnumerable
	{
		private ArrayList Objects;

		internal ManagementObjectCollection(ArrayList objects)
		{
			Objects = objects;
		}

		public IEnumerator GetEnumerator()
		{
			return Objects.GetEnumerator();
		}
	}

	public class ManagementObject
	{
		private string CommandLine;

		internal ManagementObject(string commandLine)
		{
			CommandLine = commandLine;
		}

		public object this[string propertyName]
		{
			get
			{
				if (string.Compare(propertyName, "CommandLine", true) != 0)
					throw new ArgumentException("Not found: " + propertyName);
				return CommandLine;
			}
		}
	}
}
