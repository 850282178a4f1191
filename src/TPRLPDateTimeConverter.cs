/*
 * Converts between DateTime and two integer encodings: times as seconds, and dates as day counts
 * offset by MagicDateValue. Negative times are clamped to 0, and dates outside the accepted range
 * give the default DateTime.
 */
using System;

namespace GarteTia
{
    internal class TPRLPDateTimeConverter
    {
        private const Int32 MagicDateValue = 693960;
        private const Int64 MagicStartDayTicksValue = 599264352000000000;
        private const Int32 MaxExtDatumValue = 10000000;
        
        // -----------------------------------------------------------------
        public TPRLPDateTimeConverter()
        {
        }
        
        // -----------------------------------------------------------------
        // DateTime from lp_time
        public static DateTime LPTime2DateTime(Int64 lpTime)
        {
            if (lpTime < 0)
            lpTime = 0;
            // Seconds are added to today's midnight, so 3600 gives 01:00 today.
            return DateTime.Today.AddSeconds(lpTime);
        }
        
        // -----------------------------------------------------------------
        // DateTime from lp_time
        public static DateTime LPTime2DateTime2(Int32 lpTime)
        {
            if (lpTime < 0)
                lpTime = 0;
            // Counts from DateTime(1,1,1) rather than from today, so 90000 seconds gives one day
            // and one hour after that base.
            return new DateTime(1, 1, 1) + TimeSpan.FromSeconds(lpTime);
        }

        // -----------------------------------------------------------------
        public static DateTime LPTime2DateTime(Int64 lpTime, DateTime datum)
        {
            if (lpTime < 0)
                lpTime = 0;

            DateTime datumDate = datum.Date;
            // Rebuilding from ticks yields DateTimeKind.Unspecified, whatever the Kind of datum
            // was.
            datumDate = new DateTime(datumDate.Ticks);

            return datumDate.AddSeconds(lpTime);
        }
        
        // -----------------------------------------------------------------
        // DateTime from lp_date and lp_time
        public static DateTime LPDateAndTime2DateTime(Int64 lpDate, Int64 lpTime)
        {
            // Only an lpDate strictly between MagicDateValue and MaxExtDatumValue converts. For
            // example, MagicDateValue + 2 with lpTime 3600 gives two days and one hour after the
            // MagicStartDayTicksValue instant; any other lpDate returns the default DateTime.
            if ((lpDate > 0) && (lpDate < MaxExtDatumValue))
            {
                var magicStartDay = new DateTime(MagicStartDayTicksValue);
                lpDate = lpDate - MagicDateValue;
                if (lpDate > 0)
                {
                    if (lpTime < 0)
                        lpTime = 0;

                    return magicStartDay.AddSeconds((lpDate * 86400) + lpTime);
                }
            }
            return new DateTime();
        }
        
        // -----------------------------------------------------------------
        // lp_time from DateTime
        public static Int32 DateTime2LPTime(DateTime time)
        {
            // 13:05:30 gives 47130; the date part is dropped.
            return time.Hour * 60 * 60 + time.Minute * 60 + time.Second;
        }
        
        // -----------------------------------------------------------------
        // DateTime from lp_date
        public static DateTime LPDate2DateTime(Int64 lpDate)
        {
            DateTime result;

            try
            {
                // lpDate minus MagicDateValue counts days after 30 December 1899, so
                // MagicDateValue + 1 yields 31 December 1899.
                if ((lpDate > MagicDateValue) && (lpDate < MaxExtDatumValue))
                {
                    lpDate = lpDate - MagicDateValue;
                    result = new DateTime(1899, 12, 30);
                    result = result.AddDays(lpDate);
                }
                else
                {
                    result = new DateTime();
                }
            }
            catch (Exception)
            {
                // AddDays throws once the day count passes the DateTime maximum, which values near
                // MaxExtDatumValue do; a nonzero input then gives today's date.
                if (lpDate != 0)
                {
                    result = DateTime.Today;
                }
                else
                {
                    result = new DateTime();
                }
            }
            return result;
        }
        
        // -----------------------------------------------------------------
        // lp_date from DateTime
        public static Int32 DateTime2LPDate(DateTime date)
        {
            // The default DateTime maps to 0.
            if (date.Ticks == 0)
                return 0;

            var magicStartDay = new DateTime(MagicStartDayTicksValue);
            TimeSpan time = date - magicStartDay;
            // Only whole days count: TimeSpan.Days truncates, so the time of day is dropped for
            // instants after the tick constant.
            return MagicDateValue + time.Days;
        }
    }
}
