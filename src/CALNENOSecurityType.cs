/*
 * Security type with Id and Name, a shared All instance with Id 0 and the name "All", and an
 * internal enum of numbered kinds backed by long; ToString returns Name.
 */
namespace GarteTia
{
	public class CALNENOSecurityType
	{
		public long Id { get; internal set; }

		public string Name { get; internal set; }

		/// <summary>
		/// The values are not contiguous: 4, 7 and 11 are not defined, so casting an arbitrary long
		/// can produce a value with no name.
		/// </summary>
		internal enum CALNENOWertpapierArt : long
		{
			Aktien = 1,
			Optionen = 2,
			Futures = 3,
			Renten = 5,
			Indizes = 6,
			Optionsscheine = 8,
			Fonds = 9,
			Devisen = 10,
			ZertifikatDiscount = 12,
			ZertifikatIndex = 13,
			ZertifikatHebel = 14,
			ZertifikatSonstige = 15,
			AktienAnleihe = 16,
			Rohstoffe = 17,
			BonusZertifikat = 18,
			ExpressZertifikat = 19,
			SprintZertifikat = 20,
			ProtectionZertifikat = 21,
			GarantieZertifikat = 22,
		}

		private static readonly CALNENOSecurityType _all = new CALNENOSecurityType { Id = 0, Name = "All" };

		public static CALNENOSecurityType All
		{
			get { return _all; }
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
