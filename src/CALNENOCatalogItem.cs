/*
 * Catalog item whose Id, Name, Description and Tag are publicly settable.
 */
namespace GarteTia
{
	public class CALNENOCatalogItem
	{
		public long Id { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public string Tag { get; set; }
	}
}
