/*
 * News category whose Flags value is visible only inside the assembly.
 */
namespace GarteTia
{
	public class CALNENONewsCategory
	{
		public long Id { get; internal set; }

		public string Name { get; internal set; }

		internal ulong Flags { get; set; }
	}
}
