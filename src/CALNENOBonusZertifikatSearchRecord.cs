/*
 * Carries the filter criteria for a bonus certificate search as plain public fields that the
 * caller fills in before the search is run.
 */
namespace GarteTia
{
	public class CALNENOBonusZertifikatSearchRecord
	{
		public byte nBonusArt;
		public string szBasisWPK;
		public string szUSABasisWPK;
		public uint dwZertifikateFilterFlags;
		public float nBonuslevelVon;
		public float nBonuslevelBis;
		public int ExtDatumFaellMin;
		public int ExtDatumFaellMax;
		public int nRestLZMin;
		public int nRestLZMax;
		public bool bSicherheitsLevelBeruehrt;
		public bool bSicherheitsLevelGroesser;
		public float fAbstandSicherheitsLevelProzent;
		public bool bBonusLevelGroesser;
		public float fAbstandBonusLevelProzent;
		public bool bBonusRenditeGroesser;
		public float fAbstandBonusRenditeProzent;
		public bool bAufgeldGroesser;
		public float fAufgeldProzent;
		public ulong ui64BoersenPlaetze;
		public ulong ul64Emittenten;
		public uint dwEDGClass;
		public uint dwEDGMinRating;
		public float fGroesserBriefkurs;
		public float fSpreadMaxXProzent;
		public uint nTradeAnzahl;

		/// <summary>
		/// Only the two string fields are preset, to empty rather than null; every numeric, flag
		/// and bool field keeps its default of zero or false until the caller sets it.
		/// </summary>
		public CALNENOBonusZertifikatSearchRecord()
		{
			this.szBasisWPK = string.Empty;
			this.szUSABasisWPK = string.Empty;
		}
	}
}
