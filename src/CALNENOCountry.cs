/*
 * Country with Id and Name. A shared instance named "Alle" with Id 0 is exposed as All, and Equals
 * compares Id only, so any country with Id 0 equals All.
 */
namespace GarteTia
{
	public class CALNENOCountry
	{
		private static readonly CALNENOCountry _all = new CALNENOCountry { Id = 0, Name = "Alle" };

		public static CALNENOCountry All
		{
			get { return _all; }
		}

		public long Id { get; internal set; }

		public string Name { get; internal set; }

		public bool Equals(CALNENOCountry other)
		{
			return (Id == other.Id);
		}
	}
}
