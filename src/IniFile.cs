using System;
using System.Collections.Generic;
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
			List<string> Lines = new List<string>(File.ReadAllLines(FileName, Encoding.Default));
			int End;
			int i = FindKey(Lines, Section, Key, out End);
			return i < 0 ? Default : Lines[i].Substring(Lines[i].IndexOf('=') + 1).Trim();
		}

		/// <summary>
		/// Sets Key in Section, adding the key or the section when missing
		/// </summary>
		public void WriteString(string Section, string Key, string Value)
		{
			List<string> Lines = new List<string>(File.Exists(FileName) ? File.ReadAllLines(FileName, Encoding.Default) : new string[0]);
			int End;
			int i = FindKey(Lines, Section, Key, out End);
			if (i >= 0)
				Lines[i] = Key + "=" + Value;
			else if (End >= 0)
				Lines.Insert(End, Key + "=" + Value);
			else
			{
				Lines.Add("[" + Section + "]");
				Lines.Add(Key + "=" + Value);
			}
			File.WriteAllLines(FileName, Lines.ToArray(), Encoding.Default);
		}

		/// <summary>
		/// The line of Key in Section, -1 when missing; End is the line after the section's last
		/// key, -1 when the section is missing
		/// </summary>
		private int FindKey(List<string> Lines, string Section, string Key, out int End)
		{
			bool InSection = false;
			End = -1;
			for (int i = 0; i < Lines.Count; i++)
			{
				string l = Lines[i].Trim();
				if (l.StartsWith("[") && l.EndsWith("]"))
				{
					InSection = string.Compare(l.Substring(1, l.Length - 2).Trim(), Section, true) == 0;
					if (InSection)
						End = i + 1;
				}
				else if (InSection && l.IndexOf('=') > 0)
				{
					End = i + 1;
					if (string.Compare(l.Substring(0, l.IndexOf('=')).Trim(), Key, true) == 0)
						return i;
				}
			}
			return -1;
		}
	}
}
