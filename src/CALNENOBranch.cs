/*
 * Branch with Id and Name, whose Equals compares Id only.
 */
namespace GarteTia
{
	public class CALNENOBranch
	{
		public long Id { get; internal set; }

		public string Name { get; internal set; }

		public bool Equals(CALNENOBranch other)
		{
			return this.Id == other.Id;
		}
	}
}
