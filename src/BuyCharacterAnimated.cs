/*
 * Buy-character window that hides the gameplay HUD while it is open. It sets the HideAll animator
 * flag on the opened GameplayInterface in Awake and again at the end of the frame after Start,
 * closes an opened BuddyPopUp window if one is found, and clears the flag on Close.
 */
using System.Collections;
using UnityEngine;

public class BuyCharacterAnimated : DRARITEC.DormeNo.UI.BuyCharacter
{
    private void HideAllGameplayInterface(bool isHide)
    {
        var gameplay = UIController.OpenedInterface as DRARITEC.DormeNo.UI.GameplayInterface;
        // Does nothing when the opened interface is not a GameplayInterface.
        if (gameplay != null)
        {
             gameplay.GetComponent<Animator>().SetBool("HideAll", isHide);
        }
    }

    public override void Awake()
    {
        base.Awake();
        HideAllGameplayInterface(true);
    }

    private IEnumerator WaitAndDisableGamePlayInterface()
    {
        yield return new WaitForEndOfFrame();
        HideAllGameplayInterface(true);
    }

    public override void Start() 
    {
        base.Start();
        StartCoroutine(WaitAndDisableGamePlayInterface());
        
        var buddy = UIController.GetOpenedWindowByName("BuddyPopUp");
        if (buddy != null)
        {
            buddy.Close();
        }
    }

	public override void Close()
	{
        base.Close();
        HideAllGameplayInterface(false);
	}

}
