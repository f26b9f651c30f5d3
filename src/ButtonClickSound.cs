/*
 * Plays the "ButtonClick" sound through the shared SoundManager when doClick is invoked.
 */
using UnityEngine;


public class ButtonClickSound : MonoBehaviour {

    public void doClick()
    {
        SoundManager.instance.playSound("ButtonClick");
    }
}
