using UnityEngine;

namespace Player
{
	/// <summary>
	/// The GameEnd scene: the ending of the mode last played (story or classic; GameEnd shows one)
	/// and the way back to the main menu.
	/// </summary>
	public static class GameEndScene
	{
		[Scene("GameEnd")]
		static void GameEnd()
		{
			GameEnd end = Build.Add<GameEnd>(Build.Go("GameEnd", Common.UiRoot()));
			Build.Label("lab", end.storyEnd, "The End: leilong is beaten and the sky city is free.");
			Build.Label("lab", end.classicEnd, "The End: huolong is beaten and the tower is cleared.");
			Build.Label("lab", end.btnBack, "Back to the main menu");
			end.storyEnd.SetActive(false);
			end.classicEnd.SetActive(false);
		}
	}
}
