// Stand-in for the CALNENO feed server: not yet served.
namespace FeedServer
{
	public static class PushCommands
	{
		public static bool IsSubscription(byte command)
		{
			return false;
		}

		public static void ServeSubscription(Connection c)
		{
		}

		public static void ServeFeed(Connection c)
		{
		}
	}
}
