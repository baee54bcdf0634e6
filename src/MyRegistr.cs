using System;
using Microsoft.Win32;

namespace SystemRegistryActionClass
{
	/// <summary>
	/// Values under one key of HKEY_LOCAL_MACHINE
	/// </summary>
	public class MyRegistr
	{
		private string SubKey;

		public MyRegistr(string SubKey)
		{
			this.SubKey = SubKey;
		}

		/// <summary>
		/// The value's text, "" when the key or the value is missing
		/// </summary>
		public string ReadValue(string Name)
		{
			using (RegistryKey Key = Registry.LocalMachine.OpenSubKey(SubKey))
			{
				object Value = Key == null ? null : Key.GetValue(Name);
				return Value == null ? "" : Value.ToString();
			}
		}

		public void WriteValue(string Name, string Value)
		{
			using (RegistryKey Key = Registry.LocalMachine.CreateSubKey(SubKey))
			{
				Key.SetValue(Name, Value);
			}
		}
	}
}
