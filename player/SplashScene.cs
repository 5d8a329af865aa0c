// The start's part for the first scene ("Splash"): what that scene holds.
using UnityEngine;

public static partial class Program
{
	/// <summary>What the Splash scene holds: the GameFSM object (src/Resources/Splash/GameFSM.prefab.json, with the
	/// manager prefabs its boot instantiates, src/Resources/Managers/) and the transition that covers the first load.</summary>
	public static GameFSM CreateSplashScene()
	{
		GameObject transition = new GameObject("SplashToGameTransition", typeof(RectTransform));
		transition.AddComponent<Canvas>();
		transition.AddComponent<CanvasGroup>();
		transition.AddComponent<SplashToGameTransition>();

		GameFSM game = Object.Instantiate(Resources.Load<GameFSM>("Splash/GameFSM"));
		game.name = "GameFSM";
		return game;
	}
}
