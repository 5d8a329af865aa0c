/*
 * At Start, fills the sibling Text with the saved username and then applies ArabicFix.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldMapCityNameToText : MonoBehaviour {


    void Start () {
        Text component = GetComponent<Text>();
        component.text = GameFSM.userSaveGame.user.Username;
        component.ArabicFix();        
	}	
}
