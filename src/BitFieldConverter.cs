/*
 * Converts between 64-bit masks and lists of 1-based bit numbers, where number n stands for the
 * bit with value 2^(n-1). BuildBitFieldFromList and NumberToBitNumber go from numbers to a mask.
 * The FillListFromBitNumbers overloads and BitNumberToNumber go back the other way, scanning from
 * the lowest bit upward, so the numbers they produce come out in ascending order.
 */
using System;
using System.Collections.Generic;
using GarteTia.Utilities;

namespace GarteTia
{
    class BitFieldConverter
    {
        /// <summary>
        /// Example: {1, 3} gives 1 | 4 = 5. C# takes the shift count modulo 64, so 65 sets the same
        /// bit as 1.
        /// </summary>
        public static Int64 BuildBitFieldFromList(List<Int64> numberList)
        {
            Int64 bitField = 0;

            foreach (Int64 value in numberList)
                bitField |= ((Int64)1) << (Int32)(value - 1);

            return bitField;
        }

        /// <summary>
        /// Appends the number of each set bit plus startOffset and keeps any entries already in the
        /// list. For -1 (all 32 bits set) with offset 10, it adds 11 through 42.
        /// </summary>
        public static void FillListFromBitNumbers(List<Int64> numberList, Int32 bitfield, Int64 startOffset = 0)
        {
            Int64 bitNumber = 1;
            UInt32 bitValue = 1;
            for (int i = 0; i < 32; i++)
            {
                if ((bitfield & bitValue) == bitValue)
                    numberList.Add(bitNumber + startOffset);

                bitNumber++;
                bitValue <<= 1;
            }
        }

        public static void FillListFromBitNumbers(List<Int64> numberList, UInt32 bitfield, Int64 startOffset = 0)
        {
            Int64 bitNumber = 1;
            UInt32 bitValue = 1;
            for (int i = 0; i < 32; i++)
            {
                if ((bitfield & bitValue) == bitValue)
                    numberList.Add(bitNumber + startOffset);

                bitNumber++;
                bitValue <<= 1;
            }
        }

        /// <summary>
        /// Bits below position startAtPos are skipped but still counted, so the numbers stay
        /// absolute: 0b111 with startAtPos 1 yields 2 and 3, not 1 and 2.
        /// </summary>
        public static void FillListFromBitNumbers(List<Int64> numberList, UInt32 bitfield, Int32 startAtPos = 0, Int64 startOffset = 0)
        {
            Int64 bitNumber = 1;
            UInt32 bitValue = 1;
            for (int i = 0; i < 32; i++)
            {
                if (i >= startAtPos)
                    if ((bitfield & bitValue) == bitValue)
                        numberList.Add(bitNumber + startOffset);

                bitNumber++;
                bitValue <<= 1;
            }
        }
        
        public static void FillListFromBitNumbers(List<Int64> numberList, Int64 bitfield, Int64 startOffset = 0)
        {
            Int64 bitNumber = 1;
            Int64 bitValue = 1;
            for (int i = 0; i < 64; i++)
            {
                if ((bitfield & bitValue) == bitValue)
                    numberList.Add(bitNumber + startOffset);

                bitNumber++;
                bitValue <<= 1;
            }
        }

        public static void FillListFromBitNumbers(List<Int64> numberList, UInt64 bitfield, Int64 startOffset = 0)
        {
            Int64 bitNumber = 1;
            UInt64 bitValue = 1;
            for (int i = 0; i < 64; i++)
            {
                if ((bitfield & bitValue) == bitValue)
                    numberList.Add(bitNumber + startOffset);

                bitNumber++;
                bitValue <<= 1;
            }

        }

        /// <summary>
        /// Returns only the number of the lowest set bit, or 0 when no bit is set; 12 (binary 1100)
        /// gives 3.
        /// </summary>
        public static Int64 BitNumberToNumber(UInt32 bitField)
        {
            Int64 bitNumber = 1;
            UInt32 bitValue = 1;
            for (int i = 0; i < 32; i++)
            {
                if ((bitField & bitValue) == bitValue)
                    return bitNumber;

                bitNumber++;
                bitValue <<= 1;
            }
            return 0;
        }

        public static Int64 BitNumberToNumber(UInt64 bitField)
        {
            Int64 bitNumber = 1;
            UInt64 bitValue = 1;
            for (int i = 0; i < 64; i++)
            {
                if ((bitField & bitValue) == bitValue)
                    return bitNumber;

                bitNumber++;
                bitValue <<= 1;
            }
            return 0;
        }


        /// <summary>
        /// Inverse of BitNumberToNumber for a single bit: 4 gives 8.
        /// </summary>
        public static Int64 NumberToBitNumber(Int64 number)
        {
            return 1L << (Int32)(number - 1);
        }
    }
}
