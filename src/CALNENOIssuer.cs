/*
 * Issuer with Id, Name and Flags. The shared All instance has Id 0 and every bit of Flags set
 * (ulong.MaxValue). Equals requires both Id and Flags to match.
 */
namespace GarteTia
{
	public class CALNENOIssuer
	{
		private static readonly CALNENOIssuer _all = new CALNENOIssuer { Id = 0, Name = "Alle", Flags = ulong.MaxValue };

		public static CALNENOIssuer All
		{
			get { return _all; }
		}

		public long Id { get; internal set; }

		public string Name { get; internal set; }

		public ulong Flags { get; internal set; }

		public bool Equals(CALNENOIssuer other)
		{
			return (Id == other.Id && Flags == other.Flags);
		}
	}
}
