/*
 * Holds an asset management company's Id and Name, set only within the assembly.
 */
namespace GarteTia
{
	public class CALNENOAssetManagementCompany
	{
		public long Id { get; internal set; }

		public string Name { get; internal set; }
	}
}
