/*
 * Named list type for quote ticks, adding no members to List.
 */
using System.Collections.Generic;

namespace GarteTia
{
	public class CALNENOQuoteTickList : List<CALNENOQuoteTick>
	{
	}
}
