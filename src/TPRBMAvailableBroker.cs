/*
 * Internal pair of Id and Name, both with public setters.
 */
namespace GarteTia
{
	class TPRBMAvailableBroker
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}
}
