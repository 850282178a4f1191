/*
 * Checks the weekend rules of the stock-market date extensions, the dates Timespan.ToDates yields,
 * and the LP date conversions. The class has no collection attribute, so it runs without the
 * shared server.
 */
using System;
using System.Linq;
using GarteTia;
using Xunit;

namespace GarteTia.Tests
{
	/// <summary>The stock-market date rules and the LP date conversions that the chart and symbol jobs rest on.</summary>
	public class DateRuleTests
	{
		/// <summary>
		/// Friday through Monday span exactly one weekend, so each rule is checked on consecutive
		/// days.
		/// </summary>
		private static readonly DateTime Friday = new DateTime(2026, 12, 4), Saturday = Friday.AddDays(1),
			Sunday = Friday.AddDays(2), Monday = Friday.AddDays(3);

		[Fact]
		public void WeekendsAreSkipped()
		{
			Assert.True(Friday.IsStockMarketDay());
			Assert.False(Saturday.IsStockMarketDay());
			Assert.False(Sunday.IsStockMarketDay());
			// The default DateTime does not count as a stock-market day.
			Assert.False(new DateTime().IsStockMarketDay());

			Assert.Equal(Monday, Friday.NextStockMarketDay());
			Assert.Equal(Monday, Saturday.NextStockMarketDay());
			Assert.Equal(Friday, Monday.PrecedingStockMarketDay());
			Assert.Equal(Friday, Sunday.PrecedingStockMarketDay());
			// PrecedingStockMarketDay is strictly earlier even when called on a weekday, just as
			// NextStockMarketDay is strictly later.
			Assert.Equal(Friday.AddDays(-1), Friday.PrecedingStockMarketDay());
		}

		[Fact]
		public void ToDatesGivesTheLastStockMarketDaysNewestFirst()
		{
			DateTime[] dates = new Timespan(TimespanTypes.Days, 7).ToDates();
			Assert.Equal(7, dates.Length);
			Assert.All(dates, d => Assert.True(d.IsStockMarketDay()));
			// The newest date is today or at most two days earlier, as happens over a weekend.
			Assert.True(dates[0] <= DateTime.Today && DateTime.Today - dates[0] < TimeSpan.FromDays(3));
			Assert.Equal(dates.OrderByDescending(d => d), dates);
			Assert.Equal(dates.Length, dates.Distinct().Count());
			Assert.Single(new Timespan(TimespanTypes.Latest, 0).ToDates());

			// a month holds its stock-market days, not as many as it has calendar days
			dates = new Timespan(TimespanTypes.Months, 1).ToDates();
			Assert.All(dates, d => Assert.True(d > DateTime.Today.AddMonths(-1)));
			// Between 20 and 23 stock-market days fit within one month back from today.
			Assert.InRange(dates.Length, 20, 23);
		}

		[Fact]
		public void LPDatesRoundTrip()
		{
			// The converter maps that base day to 693960, and each later day adds one, so Friday
			// comes out 46360 higher.
			Assert.Equal(693960, TPRLPDateTimeConverter.DateTime2LPDate(new DateTime(1899, 12, 30)));
			int lpDate = TPRLPDateTimeConverter.DateTime2LPDate(Friday);
			Assert.Equal(693960 + 46360, lpDate);
			Assert.Equal(lpDate, Friday.ToLPDate());
			Assert.Equal(Friday, TPRLPDateTimeConverter.LPDate2DateTime(lpDate));
			Assert.Equal(Friday.AddHours(9).AddSeconds(30), TPRLPDateTimeConverter.LPDateAndTime2DateTime(lpDate, 9 * 3600 + 30));
			// LP date 0 maps back to the default DateTime.
			Assert.Equal(new DateTime(), TPRLPDateTimeConverter.LPDate2DateTime(0));
		}
	}
}
