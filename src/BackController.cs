/*
 * On each Escape press, closes any open dialogs and currency panels; only when neither was open
 * does it fall back to closing the tutorial widget, moving through the front-end screens, or
 * asking the player to confirm quitting.
 */
using UnityEngine;

public class BackController : MonoBehaviour 
{
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Both checks below always run, so one press can close dialogs and the currency panel
            // together, and either one being closed stops any further navigation on that press.
            bool openDialog = false;

            if (DialogManager.Instance() != null && DialogManager.Instance().IsShowing())
            {
                DialogManager.Instance().CloseAll();
                openDialog = true;
            }

            if (GameCurrencyController.Instance() != null && GameCurrencyController.Instance().IsShowing())
            {
                GameCurrencyController.Instance().CloseAll();
                openDialog = true;
            }

            if (!openDialog)
            {
                if (MetaGameTutorialWidget.Instance() != null && MetaGameTutorialWidget.Instance().IsShowing())
                {
                    // We can't close the thing that causes us to progress through the tutorial.
                    // Really it shouldn't be popped up in the first place, but its a WIP.
                    MetaGameTutorialWidget.Instance().ForceClose();
                    // Returning here leaves the screen stack untouched for this press.
                    return;
                }
                else if (FrontEndStateController.Instance() != null
                    && GameStateDataController.Instance().IsStageInProgress()
                    && TimeData.Instance().GetTimeRemaining() > 0.0f)
                {
                    // While a stage is in progress with time left, the Back action depends on the
                    // screen. The mission screen asks to confirm quitting, the leaderboard screen
                    // ignores the key, and any other screen pops one level if the stack has
                    // entries, or otherwise transitions to the mission screen.
                    if (FrontEndStateController.Instance().IsAtScreen("MissionScreen"))
                    {
                        DialogManager.Instance().ShowConfirmQuitDialog();
                    }
                    else if (FrontEndStateController.Instance().IsAtScreen("LeaderboardScreen"))
                    {
                        // We currently don't want this one to drop back
                        return;
                    }
                    else if (FrontEndStateController.Instance().GetStackSize() > 0)
                    {
                        FrontEndStateController.Instance().PopScreen();
                    }
                    else
                    {
                        FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
                    }
                }
                else if (DialogManager.Instance() != null)
                {
                    // Reached when no stage is running or its time has run out, so asking to quit
                    // is the default Back action.
                    DialogManager.Instance().ShowConfirmQuitDialog();
                }
            }
        }
    }
}
