/*
 * Exchange with Id, Name, Contraction, a derivatives flag and an exchange type, implementing
 * ITPRExchange. A shared All instance has Id 0 and the name "All". Equals compares Id only, so two
 * exchanges with the same Id but different names count as equal.
 */
namespace GarteTia
{
	public class CALNENOExchange : ITPRExchange
	{
		private static readonly CALNENOExchange _all = new CALNENOExchange { Id = 0, Name = "All" };

		/// <summary>
		/// Die Boerse Id
		/// </summary>
		public long Id { get; internal set; }

		/// <summary>
		/// Die Boersenkurzform
		/// </summary>
		public string Name { get; internal set; }

		public string Contraction { get; internal set; }

		public bool Derivate { get; internal set; }

		public CALNENOExchangeTypes ExchangeType { get; internal set; }

		public bool Equals(CALNENOExchange other)
		{
			return (Id == other.Id);
		}

		public static CALNENOExchange All
		{
			get { return _all; }
		}

		/// <summary>
		/// Returns Name as it is, so an instance whose Name was never set yields null.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
