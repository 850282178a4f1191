/*
 * Holds a Score array, TopClass and RatingDate, set within the assembly.
 */
using System;

namespace GarteTia
{
	public class CALNENOEdg
	{
		public double[] Score { get; internal set; }

		public int TopClass { get; internal set; }

		public DateTime RatingDate { get; internal set; }
	}
}
