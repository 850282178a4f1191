/*
 * News subscription with public Id and Name; Flags stays assembly-internal.
 */
namespace GarteTia
{
	public class CALNENONewsSubscription
	{
		public long Id { get; set; }

		public string Name { get; set; }

		internal ulong Flags { get; set; }
	}
}
