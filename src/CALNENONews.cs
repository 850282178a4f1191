/*
 * News item with Id, Headline and Time, plus lists of symbol strings, subscription ids and
 * category ids, all set within the assembly.
 */
using System;
using System.Collections.Generic;

namespace GarteTia
{
	public class CALNENONews
	{
		public long Id { get; internal set; }
 
		public string Headline { get; internal set; }

		public List<string> Symbols { get; internal set; }

		public DateTime Time { get; internal set; }

		public List<long> Subscriptions { get; internal set; }

		public List<long> Categories { get; internal set; }
	}
}
