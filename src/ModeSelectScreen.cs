/*
 * Menu screen whose buttons route to other front-end screens. Option1 and Option2 both go to the
 * character screen, Option3 swaps to the profile select screen, and Option4 opens an external UI.
 * Awake starts it hidden, and enabling or disabling it also toggles its whole hierarchy; enabling
 * also plays the slider-open animation.
 */
using System;
using UnityEngine;

public class ModeSelectScreen : MonoBehaviour
{
	void Awake()
	{
		gameObject.SetActive(false);
	}
	
	public void OnEnable()
	{
		gameObject.SetActive(true);
		GameObjectUtils.EnableRecursive(transform, true);
		FrontEndAnimations.Instance().OpenSlider(true);		
	}

	void OnDisable()
	{
		gameObject.SetActive(false);
		GameObjectUtils.EnableRecursive(transform, false);
	}

	public void OnButtonPressed(String buttonName)
	{
		if(buttonName == "Option1")
		{
			ExitToCharacterScreen();
		}
		else if(buttonName == "Option2")
		{
			ExitToCharacterScreen();
		}
		else if(buttonName == "Option3")
		{
			// If the target screen is not found, this screen stays active and nothing changes.
			ProfileSelectScreen screen = FrontEndScreens.Instance().GetScreen<ProfileSelectScreen>();
			if(screen != null)
			{
				gameObject.SetActive(false);
				screen.gameObject.SetActive(true);
			}
		}
		else if(buttonName == "Option4")
		{
			CrystalUnityBasic.Instance.ActivateUi(CrystalUnityBasic.ActivateUiType.StandardUi);
		}
	}
	
	void ExitToCharacterScreen()
	{
		CharacterScreen screen = FrontEndScreens.Instance().GetScreen<CharacterScreen>();
		if(screen != null)
		{
			// The camera and case animations start before the screens are swapped.
			FrontEndAnimations.Instance().MoveCameraFromLidToCentreScreen(true, false);
			FrontEndAnimations.Instance().OpenCase(true, false);
			gameObject.SetActive(false);
			screen.gameObject.SetActive(true);
		}
	}
}
