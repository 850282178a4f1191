// Stand-in for the CALNENO feed server: not yet served.
namespace FeedServer
{
	public static class SymbolCommands
	{
		public static void Serve(Connection c)
		{
		}
	}
}
