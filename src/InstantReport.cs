/*
 * Internal holder for a report Url, set only within the assembly.
 */
namespace GarteTia
{
	class InstantReport
	{
		public string Url { get; internal set; }
	}
}
