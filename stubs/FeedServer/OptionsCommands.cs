// Stand-in for the CALNENO feed server: the options matrix (request WPSuche, command LoadOptionsMatrix) from
// data/options.txt, answered as CALNENOSymbolListContentRequest.GetOptionsMatrixItems reads it. The series are
// computed when asked: the next months after the current date, strikes around the underlying's last price.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace FeedServer
{
	public static class OptionsCommands
	{
		private const short SecurityTypeOption = 2;
		private const byte Call = 0, Put = 1;

		/// <summary>The matrix entries (several a block), then the option symbols (one a block), each list ended by the empty block.</summary>
		public static void Serve(Connection c)
		{
			int symbolNo = c.ReadBlock().ReadInt32();
			Instrument underlying = Store.Find(symbolNo);
			List<string[]> lines = Store.Read("options.txt").ToList();
			List<string[]> entries = underlying == null ? new List<string[]>() : lines.Where(f => f[0] == underlying.WKN).ToList();
			c.SendList(entries, (w, f) => w.WriteString(f[0]).WriteString(f[1]).WriteString(f[2]).WriteString(f[3]));
			SymbolCommands.SendSymbols(c, entries.SelectMany(f => Series(underlying, f, lines.IndexOf(f))));
		}

		/// <summary>
		/// Call and put of each strike and month. Symbol: root.exchange.strike.year digit and month letter
		/// (A-L calls, M-X puts), '_' for the strike's decimal point.
		/// </summary>
		private static IEnumerable<Instrument> Series(Instrument underlying, string[] f, int line)
		{
			string root = f[1];
			short exchange = short.Parse(f[4]);
			string contraction = Store.List("exchanges").First(e => e.Id == exchange).Fields[3];
			int months = int.Parse(f[5]), side = int.Parse(f[7]);
			double step = Store.Number(f[6]);
			double center = Math.Round(SymbolRecord.LastTradePrice(underlying) / step) * step;
			DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
			int number = 1000000 * (line + 1);
			for (int m = 1; m <= months; m++)
			{
				DateTime month = first.AddMonths(m);
				for (int s = -side; s <= side; s++)
				{
					double strike = center + s * step;
					string strikeText = strike.ToString(CultureInfo.InvariantCulture).Replace('.', '_');
					foreach (byte type in new[] { Call, Put })
					{
						char letter = (char)('A' + month.Month - 1 + (type == Put ? 12 : 0));
						yield return new Instrument
						{
							SymbolNo = ++number,
							Symbol = string.Join(".", root, contraction, strikeText, (month.Year % 10).ToString() + letter),
							Name = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3:MM/yyyy}", underlying.Name, type == Put ? "Put" : "Call", strike, month),
							WKN = "", ISIN = "", Currency = underlying.Currency, Decimals = underlying.Decimals,
							SecurityType = SecurityTypeOption, Exchange = exchange,
							TerminationDate = ThirdFriday(month), Strike = strike, WarrantType = type,
							UnderlyingWPK = underlying.WKN, UnderlyingSymbolNo = underlying.SymbolNo
						};
					}
				}
			}
		}

		private static DateTime ThirdFriday(DateTime month)
		{
			DateTime day = new DateTime(month.Year, month.Month, 1);
			while (day.DayOfWeek != DayOfWeek.Friday)
				day = day.AddDays(1);
			return day.AddDays(14);
		}
	}
}
