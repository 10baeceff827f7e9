/*
 * Shows the gem slot only after an unfinished solo level; otherwise it has the camera shrink and
 * delete after 2.9 seconds.
 */
using UnityEngine;

public class startSlot : MonoBehaviour {
    public slot slot;
    public void BeginSlot()
    {

        print("slots completed: " + LevelController.GetCurrLevel().completed.ToString());

        if (!GameManager.isMultiplayer && !GameManager.lastLevelWasCompleted)
        {
            slot.gameObject.SetActive(true);
        }
        else
        {
            slot.loonyCam.DelayedShrinkAndDelete(2.9f);
        }

    }
}
