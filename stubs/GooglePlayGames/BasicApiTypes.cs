// Stand-in for the Google Play Games plugin (GooglePlayGames): the types that the plugin fragments
// in src/GooglePlayGames name; nothing uses their members.
namespace GooglePlayGames.BasicApi
{
	public interface OnStateLoadedListener
	{
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation
	{
	}

	public class TurnBasedMatch
	{
	}
}
