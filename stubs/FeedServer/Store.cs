// Stand-in for the CALNENO feed server: its data (read from the plain files in data/) and the state
// that users change while the server runs (sessions, e-mail/mobile, watch lists, subscriptions).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace FeedServer
{
	public class Tick
	{
		/// <summary>'T' trade, 'A' ask, 'B' bid.</summary>
		public char Type;
		public DateTime Time;
		public double Price;
		public long Volume;
	}

	public class Bar
	{
		public DateTime Date;
		public double Open, High, Low, Close;
		public long Volume;
	}

	public class Instrument
	{
		public int SymbolNo;
		public string Symbol, Name, WKN, ISIN, Currency;
		public short SecurityType, Exchange;
		public byte Decimals;
		// Derivatives only (options of the options matrix)
		public DateTime TerminationDate;
		public double Strike;
		public byte WarrantType;
		public string UnderlyingWPK = "";
		public int UnderlyingSymbolNo;
		public List<Bar> Daily = new List<Bar>();
		public List<Tick> Ticks = new List<Tick>();

		public IEnumerable<Tick> TicksOf(char type) { return Ticks.Where(t => t.Type == type); }
	}

	/// <summary>One line of a list in data/lists.txt: list name, id, name, and the further fields where the list has them.</summary>
	public class ListEntry
	{
		public long Id;
		public string Name;
		public string[] Fields;
	}

	public class WatchList
	{
		public int Id;
		public string Name;
		public uint Flags;
		public int CatalogId;
		/// <summary>Entry id to symbol number.</summary>
		public SortedDictionary<long, int> Entries = new SortedDictionary<long, int>();
	}

	public class User
	{
		public int UserNo;
		public string Name, PasswordHash, EMail, Mobile;
		public bool UseEMail, UseSMS;
		public List<WatchList> WatchLists = new List<WatchList>();
	}

	public class Session
	{
		public int Id;
		public Guid Signature;
		public User User;
		public readonly HashSet<int> Subscriptions = new HashSet<int>();
	}

	public static class Store
	{
		public static readonly string DataFolder = Path.Combine(AppContext.BaseDirectory, "data");
		public static readonly Dictionary<string, List<ListEntry>> Lists = new Dictionary<string, List<ListEntry>>();
		public static readonly SortedDictionary<int, Instrument> Instruments = new SortedDictionary<int, Instrument>();
		public static readonly List<User> Users = new List<User>();
		public static readonly Dictionary<int, Session> Sessions = new Dictionary<int, Session>();
		private static int _nextId = 1;

		static Store()
		{
			foreach (string[] f in Read("lists.txt"))
			{
				if (!Lists.ContainsKey(f[0]))
					Lists[f[0]] = new List<ListEntry>();
				Lists[f[0]].Add(new ListEntry { Id = long.Parse(f[1]), Name = f[2], Fields = f });
			}
			foreach (string[] f in Read("users.txt"))
				Users.Add(new User { UserNo = int.Parse(f[0]), Name = f[1], PasswordHash = Md5Upper(f[2].ToUpper()), EMail = f[3], Mobile = f[4] });
			foreach (User user in Users)
				user.WatchLists.Add(new WatchList { Id = NextId(), Name = "Favoriten", Entries = { [NextId()] = 1, [NextId()] = 3 } });
			foreach (string[] f in Read("instruments.txt"))
				Instruments[int.Parse(f[0])] = new Instrument
				{
					SymbolNo = int.Parse(f[0]), Symbol = f[1], Name = f[2], WKN = f[3], ISIN = f[4],
					SecurityType = short.Parse(f[5]), Exchange = short.Parse(f[6]), Currency = f[7], Decimals = byte.Parse(f[8])
				};
			foreach (string[] f in Read("daily.txt"))
				Instruments[int.Parse(f[0])].Daily.Add(new Bar
				{
					Date = DateTime.ParseExact(f[1], "yyyy-MM-dd", CultureInfo.InvariantCulture),
					Open = Number(f[2]), High = Number(f[3]), Low = Number(f[4]), Close = Number(f[5]), Volume = long.Parse(f[6])
				});
			foreach (string[] f in Read("ticks.txt"))
				Instruments[int.Parse(f[0])].Ticks.Add(new Tick
				{
					Type = f[1][0], Time = DateTime.ParseExact(f[2], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
					Price = Number(f[3]), Volume = long.Parse(f[4])
				});
		}

		/// <summary>The lines of a data file split at ';', without empty lines and '#' comments.</summary>
		public static IEnumerable<string[]> Read(string file)
		{
			return File.ReadAllLines(Path.Combine(DataFolder, file))
				.Where(l => l.Trim().Length > 0 && !l.StartsWith("#"))
				.Select(l => l.Split(';'));
		}

		public static double Number(string text) { return double.Parse(text, CultureInfo.InvariantCulture); }

		public static string Md5Upper(string text)
		{
			byte[] hash = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text));
			return Convert.ToHexString(hash);
		}

		public static List<ListEntry> List(string name) { return Lists.TryGetValue(name, out var l) ? l : new List<ListEntry>(); }

		public static Instrument Find(int symbolNo) { return Instruments.TryGetValue(symbolNo, out var i) ? i : null; }

		/// <summary>A new id for sessions, watch lists and entries, unique while the server runs.</summary>
		public static int NextId()
		{
			lock (Sessions)
				return _nextId++;
		}
	}
}
