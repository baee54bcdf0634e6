// Stand-in for the vendor's registration check, which can't be had here: it accepts no code,
// so every copy runs as an unregistered trial.
namespace SystemInfoClass
{
	public static class RegCodeCheck
	{
		public static bool IsValid(string RegCode)
		{
			return false;
		}
	}
}
