/*
 * Shows the saved username with Arabic text fixes and the city level plus one.
 */
using UnityEngine;

public class PlayerInfo : MonoBehaviour
{
	public EasyFontTextMesh user;

	public EasyFontTextMesh lvl;

	private void Start()
	{
		user.Text = RebornLocalizationExt.ArabicFix(GameFSM.userSaveGame.user.Username);
		lvl.Text = (CityManager.GetCityLevel() + 1).ToString();
	}
}
