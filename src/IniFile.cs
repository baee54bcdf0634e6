using System;
using System.Collections;
using System.IO;
using System.Text;

namespace IniFileSystem
{
	/// <summary>
	/// Reads and writes the keys of an ini file: [Section] lines, then Key=Value lines
	/// </summary>
	public class IniFile
	{
		private string FileName;

		public IniFile(string FileName)
		{
			this.FileName = FileName;
		}

		/// <summary>
		/// The value of Key in Section, or Default when the file, the section or the key is missing
		/// </summary>
		public string ReadString(string Section, string Key, string Default)
		{
			if (!File.Exists(FileName))
				return Default;
			string CurrentSection = "";
			foreach (string Line in File.ReadAllLines(FileName, Encoding.Default))
			{
				string l = Line.Trim();
				if (l.StartsWith("[") && l.EndsWith("]"))
					CurrentSection = l.Substring(1, l.Length - 2).Trim();
				else if (l.IndexOf('=') > 0 && string.Compare(CurrentSection, Section, true) == 0
					&& string.Compare(l.Substring(0, l.IndexOf('=')).Trim(), Key, true) == 0)
					return l.Substring(l.IndexOf('=') + 1).Trim();
			}
			return Default;
		}
	}
}
