// Stand-in for the CALNENO feed server: the session commands of request User (PreLogin, Login, Logout,
// the keep-alive, user info, system and user lists, e-mail/mobile), answered as CALNENOUserRequest reads them.
using System;
using System.Linq;

namespace FeedServer
{
	public static class UserCommands
	{
		public const byte Empty = 0, ChangeEMailMobil = 4, Logout = 15, LoadUserLists = 20, PreLogin = 43, Login = 120,
			GetUserInfo = 124, LoadSystemLists = 125;

		public static void Serve(Connection c)
		{
			switch (c.Command)
			{
				case PreLogin: ServePreLogin(c); break;
				case Login: ServeLogin(c); break;
				case Logout:
					lock (Store.Sessions)
						Store.Sessions.Remove(c.SessionId);
					c.Send(new BlockWriter().WriteInt32(0));
					break;
				case Empty: c.Send(new BlockWriter().WriteInt32(0)); break;
				case GetUserInfo: ServeUserInfo(c); break;
				case LoadSystemLists: ServeSystemLists(c); break;
				case LoadUserLists: ServeUserLists(c); break;
				case ChangeEMailMobil: ServeChangeEMailMobil(c); break;
			}
		}

		private static void ServePreLogin(Connection c)
		{
			BlockReader r = c.ReadBlock();
			string versionInfo = r.ReadString(); // assembly version;client signature;NULL;developer id
			int language = r.ReadInt32();
			Version client = Version.Parse(versionInfo.Split(';')[0]);
			Version latest = Version.Parse(Store.List("version")[0].Name);
			bool update = client < latest;
			string text = language == 9 ? "Server online." : "Server erreichbar.";
			if (update)
				text += language == 9 ? " Client version " + latest + " is available." : " Die Client-Version " + latest + " steht bereit.";
			c.Send(new BlockWriter().WriteString(text).WriteBool(update).WriteBool(false)
				.WriteString(update ? "https://calneno.example/download" : "")
				.WriteString("https://calneno.example/status").WriteString("Status").WriteInt32(0));
		}

		private static void ServeLogin(Connection c)
		{
			BlockReader r = c.ReadBlock();
			string name = r.ReadString();
			string passwordHash = r.ReadString();
			User user = Store.Users.FirstOrDefault(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase) && u.PasswordHash == passwordHash);
			if (user == null)
			{
				c.SendRawInt32(-2); // ungültige Angaben
				c.SendRawByte(1);   // connected
				c.SendRawByte(0);   // relais found
				return;
			}
			var session = new Session { Id = Store.NextId(), Signature = Guid.NewGuid(), User = user };
			lock (Store.Sessions)
				Store.Sessions[session.Id] = session;
			c.SendRawInt32(user.UserNo);
			c.Send(new BlockWriter().WriteInt32(session.Id).WriteInt32(Wire.LPDate(DateTime.Today))
				.WriteString(user.Name).WriteString("").WriteShort(0).WriteShort(0).WriteGuid(session.Signature));
		}

		private static void ServeUserInfo(Connection c)
		{
			User user = c.Session.User;
			ulong newsAbos = Store.List("newssubscriptions").Aggregate(0UL, (bits, e) => bits | Bit(e.Id));
			c.Send(new BlockWriter().WriteString(user.EMail).WriteString(user.Mobile)
				.WriteUInt32(0).WriteUInt32(0).WriteUInt32(0)
				.WriteUInt64(newsAbos)
				.WriteUInt32(0).WriteUInt32(0).WriteUInt32(0).WriteUInt32(0)
				.WriteBool(user.UseEMail).WriteBool(user.UseSMS));
		}

		/// <summary>The lists in the order that CALNENOUserRequest.LoadSystemLists reads them; an exchange is named by its
		/// short form, padded to four characters, and its name.</summary>
		private static void ServeSystemLists(Connection c)
		{
			c.SendList(Store.List("securitytypes"), (w, e) => w.WriteShort((short)e.Id).WriteString(e.Name));
			c.SendList(Store.List("countries"), (w, e) => w.WriteShort((short)e.Id).WriteString(e.Name));
			c.SendList(Store.List("exchanges"), (w, e) => w.WriteShort((short)e.Id).WriteString(e.Fields[3].PadRight(4) + " " + e.Name).WriteBool(e.Fields[4] == "1"));
			c.SendList(Store.List("issuers"), (w, e) => w.WriteInt32((int)e.Id).WriteUInt64(ulong.Parse(e.Fields[3])).WriteString(e.Name));
			c.SendList(Store.List("newssubscriptions"), (w, e) => w.WriteUInt64(Bit(e.Id)).WriteString(e.Name));
			c.SendList(Store.List("newscategories"), (w, e) => w.WriteUInt64(Bit(e.Id)).WriteString(e.Name));
			c.SendEmpty();                         // a list the client skips
			c.SendEmpty();                         // two lists of id and name that the client reads and drops
			c.SendEmpty();
			c.SendEmpty();                         // no info block (two ints and a text)
			c.SendEmpty();                         // the block the client reads after it
			c.SendList(Store.List("branches"), (w, e) => w.WriteInt32((int)e.Id).WriteString(e.Name));
			c.SendList(Store.List("fundsegments"), (w, e) => w.WriteInt32((int)e.Id).WriteString(e.Name));
			c.SendList(Store.List("assetmanagementcompanies"), (w, e) => w.WriteInt32((int)e.Id).WriteString(e.Name));
			c.SendList(Store.List("assetmanagementfields"), (w, e) => w.WriteInt32((int)e.Id).WriteString(e.Name));
		}

		/// <summary>The watch lists, then the three lists that the client skips.</summary>
		private static void ServeUserLists(Connection c)
		{
			lock (c.Session.User)
				c.SendList(c.Session.User.WatchLists.ToList(), (w, l) => w.WriteInt32(l.Id).WriteString(l.Name).WriteUInt32(l.Flags).WriteInt32(l.CatalogId));
			c.SendEmpty();
			c.SendEmpty();
			c.SendEmpty();
		}

		private static void ServeChangeEMailMobil(Connection c)
		{
			BlockReader r = c.ReadBlock();
			User user = c.Session.User;
			bool ok = r.ReadInt32() == user.UserNo;
			if (ok)
			{
				user.EMail = r.ReadString();
				user.Mobile = r.ReadString();
				user.UseEMail = r.ReadBool();
				user.UseSMS = r.ReadBool();
			}
			c.SendRawInt32(ok ? 0 : -1);
		}

		/// <summary>Bit number n (from 1) as a bit field.</summary>
		public static ulong Bit(long n) { return 1UL << (int)(n - 1); }
	}
}
