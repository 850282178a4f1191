// Stand-in for the CALNENO feed server: the news commands of request News (headlines since a time or after
// an id, and a story) from data/news.txt, answered as CALNENONewsRequest reads them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace FeedServer
{
	public static class NewsCommands
	{
		public const byte GetNewsStory = 6, LoadHeadlines = 0x65;
		/// <summary>ReadStringLen copies a block through a 200-byte array ending in a 0: a story block carries fewer bytes.</summary>
		private const int StoryBlockSize = 199;

		private class News
		{
			public int Id;
			public DateTime Time;
			public ulong Subscriptions, Categories;
			public string[] Symbols;
			public string Headline, Story;
		}

		public static void Serve(Connection c)
		{
			switch (c.Command)
			{
				case LoadHeadlines: ServeHeadlines(c); break;
				case GetNewsStory: ServeStory(c); break;
			}
		}

		private static List<News> Load()
		{
			return Store.Read("news.txt").Select(f => new News
			{
				Id = int.Parse(f[0]),
				Time = DateTime.ParseExact(f[1], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
				Subscriptions = Bits(f[2]),
				Categories = Bits(f[3]),
				Symbols = f[4].Split(',', StringSplitOptions.RemoveEmptyEntries),
				Headline = f[5],
				Story = string.Join(";", f.Skip(6))
			}).ToList();
		}

		private static ulong Bits(string numbers)
		{
			return numbers.Split(',', StringSplitOptions.RemoveEmptyEntries).Aggregate(0UL, (bits, n) => bits | UserCommands.Bit(long.Parse(n)));
		}

		/// <summary>LP date and time: the headlines after that time (the client sends its last headline's time); LP date -1: the headlines with an id above the one given.</summary>
		private static void ServeHeadlines(Connection c)
		{
			BlockReader r = c.ReadBlock();
			int lpDate = r.ReadInt32(), second = r.ReadInt32();
			IEnumerable<News> news = Load();
			if (lpDate == -1)
				news = news.Where(n => n.Id > second);
			else
			{
				DateTime from = Wire.FromLPDate(lpDate).AddSeconds(second);
				news = news.Where(n => n.Time > from);
			}
			c.SendList(news.OrderBy(n => n.Id), (w, n) =>
			{
				w.WriteInt32(Wire.LPDate(n.Time)).WriteInt32(Wire.LPTime(n.Time)).WriteInt32(n.Id).WriteUInt64(n.Subscriptions);
				w.WriteInt32(n.Symbols.Length);
				foreach (string symbol in n.Symbols)
					w.WriteString(symbol);
				w.WriteString(n.Headline).WriteUInt64(n.Categories);
			});
		}

		/// <summary>The story in blocks of fewer than 200 bytes, then the empty block; an unknown id gets only the empty block.</summary>
		private static void ServeStory(Connection c)
		{
			int id = c.ReadBlock().ReadInt32();
			News news = Load().FirstOrDefault(n => n.Id == id);
			byte[] story = news == null ? new byte[0] : Wire.Encoding.GetBytes(news.Story);
			for (int i = 0; i < story.Length; i += StoryBlockSize)
				c.Send(new BlockWriter().WriteBytes(story[i..Math.Min(i + StoryBlockSize, story.Length)]));
			c.SendEmpty();
		}
	}
}
