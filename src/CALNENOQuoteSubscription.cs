/*
 * Quote subscription with Id and Name, set only within the assembly.
 */
namespace GarteTia
{
	public class CALNENOQuoteSubscription
	{
		public long Id { get; internal set; }

		public string Name { get; internal set; }
	}
}
