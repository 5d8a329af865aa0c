/*
 * Maps the Escape key, which the Android back button raises, to a context action. It closes the
 * open window, asks to confirm quitting from the city, returns from the map to the city, or
 * triggers the surrender button in combat.
 */
using UnityEngine;
using Reborn;

public class AndroidBackKey : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackKeyPush();
        }
    }

    public void OnBackKeyPush()
    {
        // Active tutorials and scene transitions swallow the key.
        if (GameFSM.Instance.IsTutorialActive())
            return;

        var currentState = GameFSM.Instance.fsm.GetCurrentState();

        if (GameFSM.Instance.IsTransitionAcitve())
        {
            return;
        }

        if (GFFWindow.GetCurrentOpenedWindow() != null)
        {
            var currentWindow = GFFWindow.GetCurrentOpenedWindow();

            // Closes only when the window's close button exists and is interactable, so windows
            // that block closing ignore back.
            if (currentWindow.closeButton != null && currentWindow.closeButton.interactable)
            {
                currentWindow.Close();
            }
        }
        else if (currentState == GameFSM.Instance.cityState)
        {
            // The yes/no callback quits on yes and otherwise just closes the dialog.
            CityHud.Instance.yesNoWindow.Open(new System.Action<bool>(delegate (bool _yes)
            {
                if (_yes)
                {
                    Application.Quit();
                }
                else
                {
                    CityHud.Instance.yesNoWindow.Close();
                }
            }), "EXIT_TITLE", "EXIT_CONTENT");
        }
        else if (currentState == GameFSM.Instance.mapState)
        {
            GameFSM.Instance.GoToCityScene();
        }
        else if (currentState == GameFSM.Instance.combatState)
        {
            // Routes through the surrender button's own handler, so back in combat behaves like
            // tapping that button.
            var combatHud = FindObjectOfType<NewCombatHud>();
            combatHud.surrenderButton.gameObject.GetComponent<SurrenderButton>().OnClickFromBackButton();                
        }
    }
}
