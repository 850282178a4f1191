// Stand-in for the CALNENO feed server: not yet served.
namespace FeedServer
{
	public static class ChartCommands
	{
		public static void Serve(Connection c)
		{
		}
	}
}
