/*
 * Holds the size and count limits used internally by this assembly. They are static fields, not
 * constants, so they are read at run time and any reassignment affects every later reader. Most
 * are bytes; the few that can exceed a byte are typed int.
 */
namespace GarteTia
{
	internal static class CALNENOConstant
	{
		public static byte SymbolSize = 30;

		public static byte WPKSize = 12;

		public static byte NameSize = 51;

		public static byte WaehrungSize = 8;

		public static byte SKKurseAnzahl = 30;

		public static byte EDVSize = 6;

		public static byte MaxDayInChart = 6;

		public static byte MaxDayInWeek = 7;

		public static byte MaxEmittCount = 32;

		public static byte ISINSize = 13;

		public static byte SymbolColumnInCALNENOClientSize = 30;

		public static byte TreeFolderNameSize = 100;

		public static byte ObjectNameSize = 100;

		public static byte CALNENOPapertraderNameSize = 51;

		public static byte CALNENOPapertraderSymbolSize = 30;

		public static byte CALNENOPapertraderISINSize = 30;

		public static byte CALNENOPapertraderFullSymbolSize = 30;

		public static byte CALNENOPapertraderChartDataLength = 30;

		public static byte CALNENOPapertraderDevisenSize = 8;

		public static byte UPC = 0;

		public static byte WatchListByteLen4MiniChart = 30;

		/// <summary>
		/// Typed int because 450 lies above the byte range of 0 to 255; the two int limits that
		/// follow use the same type.
		/// </summary>
		public static int SearchMaxTextLength = 450;

		public static int NewsWertpapierSize = 391;

		public static int NewsHeadlineSize = 200;

		public static byte SKPrev = 28;

		public static byte SKAkt = 29;

		public static byte ListenNameSize = 22;

		public static byte MaxLimitUserText = 41;

		/// <summary>
		/// Größe der WKN-Felder.
		/// </summary>
		public static byte WKNSize = 12;

		/// <summary>
		/// 260 exceeds 255, so this limit is an int, while the three limits after it fit in a byte.
		/// </summary>
		public static int CALNENOLoginMsgLen = 260;
		public static byte NTSymbolSize = 31;
		public static byte NTNameSize = 101;
		public static byte NTInstrumentSize = 101;
	}
}
