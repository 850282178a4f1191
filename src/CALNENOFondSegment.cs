/*
 * Fund segment with Id and Name, set only within the assembly.
 */
namespace GarteTia
{
	public class CALNENOFondSegment
	{
		public long Id { get; internal set; }

		public string Name { get; internal set; }
	}
}
