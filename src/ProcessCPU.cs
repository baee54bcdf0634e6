using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CpuUsageAPI
{
	/// <summary>
	/// The kernel32 calls that GetUsage walks the process list with
	/// </summary>
	public class ProcessCPU
	{
		/// <summary>
		/// CreateToolhelp32Snapshot failed (INVALID_HANDLE_VALUE)
		/// </summary>
		public static readonly IntPtr PROCESS_LIST_ERROR = new IntPtr(-1);

		/// <summary>
		/// OpenProcess failed (NULL)
		/// </summary>
		public static readonly IntPtr PROCESS_HANDLE_ERROR = IntPtr.Zero;

		[DllImport("kernel32")]
		public static extern IntPtr CreateToolhelp32Snapshot(uint Flags, uint ProcessID);

		[DllImport("kernel32")]
		public static extern bool Process32First(IntPtr SnapShot, ref ProcessEntry32 PE32);

		[DllImport("kernel32")]
		public static extern bool Process32Next(IntPtr SnapShot, ref ProcessEntry32 PE32);

		[DllImport("kernel32")]
		public static extern IntPtr OpenProcess(uint DesiredAccess, bool InheritHandle, uint ProcessID);

		[DllImport("kernel32")]
		public static extern bool GetProcessTimes(IntPtr ProcessHandle, out long CreationTime, out long ExitTime, out long KernelTime, out long UserTime);

		[DllImport("kernel32")]
		public static extern bool CloseHandle(IntPtr Handle);
	}

	/// <summary>
	/// PROCESSENTRY32 in its 32-bit layout, 296 bytes
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct ProcessEntry32
	{
		public uint Size;
		public uint Usage;
		public uint ID;
		public uint DefaultHeapID;
		public uint ModuleID;
		public uint Threads;
		public uint ParentID;
		public int PriClassBase;
		public uint Flags;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string ExeFilename;
	}

	/// <summary>
	/// The FILETIMEs from GetProcessTimes, in 100-ns units; GetUsage reads only the kernel and
	/// user times
	/// </summary>
	public class ProcessTimes
	{
		public long RawCreationTime;
		public long RawExitTime;
		public long RawKernelTime;
		public long RawUserTime;
		public TimeSpan KernelTime;
		public TimeSpan UserTime;

		public void ConvertTime()
		{
			KernelTime = new TimeSpan(RawKernelTime);
			UserTime = new TimeSpan(RawUserTime);
		}
	}

	/// <summary>
	/// A process in the list, with its times at the last update
	/// </summary>
	public class ProcessData
	{
		public uint ID;
		public string Name;
		public ListViewItem ProcessItem;
		private long OldUserTime;
		private long OldKernelTime;
		private DateTime OldUpdateTime;

		public ProcessData(uint ID, string Name, long UserTime, long KernelTime)
		{
			this.ID = ID;
			this.Name = Name;
			OldUserTime = UserTime;
			OldKernelTime = KernelTime;
			OldUpdateTime = DateTime.Now;
		}

		/// <summary>
		/// The process's share of the whole machine since the last update, in whole percent,
		/// also written as "N%" into the CPU column
		/// </summary>
		public int UpdateCpuUsage(long UserTime, long KernelTime)
		{
			DateTime Now = DateTime.Now;
			long Used = (UserTime - OldUserTime) + (KernelTime - OldKernelTime);
			long Elapsed = (Now - OldUpdateTime).Ticks * Environment.ProcessorCount;
			int Usage = Elapsed > 0 ? (int)(Used * 100 / Elapsed) : 0;
			OldUserTime = UserTime;
			OldKernelTime = KernelTime;
			OldUpdateTime = Now;
			ProcessItem.SubItems[2].Text = Usage.ToString() + "%";
			return Usage;
		}
	}
}
