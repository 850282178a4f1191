// Stand-in for the CALNENO feed server: not yet served.
namespace FeedServer
{
	public static class NewsCommands
	{
		public static void Serve(Connection c)
		{
		}
	}
}
