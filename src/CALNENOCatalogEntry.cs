/*
 * Catalog tree entry linking an Id to its ParentId, EntryType and Position.
 */
namespace GarteTia
{
	public class CALNENOCatalogEntry
	{
		public long Id { get; internal set; }

		public long ParentId { get; internal set; }

		public CALNENOCatalogTreeEntryTypes EntryType { get; internal set; }

		public long Position { get; internal set; }
	}
}
