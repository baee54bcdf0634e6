using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace IISGost.Tests
{
	static class TestHelper
	{
		/// <summary>
		/// The program reads Configuration.ini, LogFiles and MetaBase.xml from its current folder
		/// </summary>
		public static void InOutputFolder()
		{
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
		}

		public static object Call(object o, string method, params object[] args)
		{
			return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
		}

		public static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
		}

		public static Process Start(string file, string args)
		{
			return Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false });
		}

		/// <summary>
		/// Runs the action, closing each message box it shows; returns how many there were
		/// </summary>
		public static int ClosingMessageBoxes(Action action)
		{
			int Count = 0;
			Timer t = new Timer { Interval = 200 };
			t.Tick += delegate
			{
				foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
				{
					f.Close();
					Count++;
				}
			};
			t.Start();
			try
			{
				action();
			}
			finally
			{
				t.Stop();
			}
			return Count;
		}

		public static string Stubs
		{
			get { return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs")); }
		}

		/// <summary>
		/// Sets a value under HKLM\SOFTWARE\IISGost (null deletes it) and returns the old one,
		/// so the test can put it back
		/// </summary>
		public static object SetReg(string name, object value)
		{
			using (RegistryKey k = Registry.LocalMachine.CreateSubKey("SOFTWARE\\IISGost"))
			{
				object old = k.GetValue(name);
				if (value == null)
					k.DeleteValue(name, false);
				else
					k.SetValue(name, value);
				return old;
			}
		}
	}
}
