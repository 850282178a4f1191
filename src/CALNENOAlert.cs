using System.Collections.Generic;

namespace GarteTia
{
	/// <summary>
	/// Named list type for alerts; it adds nothing to List, so any list code applies.
	/// </summary>
	public class CALNENOAlertList : List<CALNENOAlert> { };

	/// <summary>
	/// Stellt einen Alarm im Zusammenhang mit einem <see cref="CALNENOSymbol">Wertpapier</see> dar...
	/// </summary>
	public class CALNENOAlert
	{
		/// <summary>
		/// Laufende Nummer des Limits.
		/// </summary>
		public long LimitNo { get; set; }

		/// <summary>
		/// Wertpapier eindeutig
		/// </summary>
		public int SymbolNo { get; set; }

		/// <summary>
		/// Status des Limits.
		/// </summary>
		public CALNENOAlertStatusTypes Status { get; set; }

		/// <summary>
		/// Typ des Alarms.
		/// </summary>
		public CALNENOAlertTypes AlertType { get; set; }

		/// <summary>
		/// Wert des Alarms.
		/// </summary>
		public double Value { get; set; }

		/// <summary>
		/// Wert der folgenden Bedingung.
		/// </summary>
		public double NextValue { get; set; }

		/// <summary>
		/// The next alert type.
		/// </summary>
		public CALNENOAlertTypes NextType { get; set; }

		/// <summary>
		/// Quote art
		/// </summary>
		public CALNENOAlertQuoteTypes AlertQuoteType { get; set; }

		/// <summary>
		/// Akton die ausgelöst werden soll.
		/// </summary>
		public CALNENOAlertActions AlertAction { get; set; }

		/// <summary>
		/// Innerer Treffer.
		/// </summary>
		public int CustomItemData { get; set; }

		/// <summary>
		/// Doubles with no shown range; a zero here is stored as is.
		/// </summary>
		public double MaxDifference { get; set; }

		/// <summary>
		/// Zeint der Beginn
		/// </summary>
		public long StartTime { get; set; }

		public double Slope { get; set; }

		/// <summary>
		/// Free text; CALNENOConstant.MaxLimitUserText exists, but nothing here enforces a length.
		/// </summary>
		public string UserText { get; set; }
	}
}
