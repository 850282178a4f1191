// Stand-in for the CALNENO feed server: not yet served.
namespace FeedServer
{
	public static class OptionsCommands
	{
		public static void Serve(Connection c)
		{
		}
	}
}
