using UnityEngine;

/// <summary>
/// Clase base para las ventanas que se muestran cuando se empieza a entrar en el juego
/// </summary>

public class TutorialWindow : GFFWindow
{
	public override void Open()
	{
		base.Open();
		// Set after base.Open, so tutorial windows are closed only from inside, not by tapping the
		// background.
		closeIfBackgroundIsClicked = false;
	}

	public override void Close(bool _withAnimation = true)
	{
		base.Close(_withAnimation);
	}
}
