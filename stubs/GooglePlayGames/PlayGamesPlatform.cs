// Stand-in for the Google Play Games plug-in (GooglePlayGames.PlayGamesPlatform): activating the platform is accepted;
// there are no Play Games services here.
namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform instance;

		PlayGamesPlatform()
		{
		}

		public static PlayGamesPlatform Activate()
		{
			if (instance == null)
			{
				instance = new PlayGamesPlatform();
			}
			return instance;
		}
	}
}
