/*
 * Catalog folder whose Id, Name, Description and Tag are set within the assembly.
 */
namespace GarteTia
{
	public class CALNENOCatalogFolder
	{
		public long Id { get; internal set; }

		public string Name { get; internal set; }

		public string Description {  get; internal set;  }

		public string Tag {  get; internal set; }
	}
}
