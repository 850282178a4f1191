/*
 * Holds an asset management field's Id and Name, set only within the assembly.
 */
namespace GarteTia
{
	public class CALNENOAssetManagementField
	{
		public long Id { get; internal set; }

		public string Name { get; internal set; }
	}
}
