// Stand-in for the CALNENO feed server: not yet served.
namespace FeedServer
{
	public static class WatchListCommands
	{
		public static void Serve(Connection c)
		{
		}
	}
}
