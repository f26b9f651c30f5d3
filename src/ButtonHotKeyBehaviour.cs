/*
 * Binds hotKey to the button on this GameObject. Start bolds the hotkey in the label, and Update
 * clicks the button by name when the key goes down while no modal is displayed.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using UnityEngine.UI;

public class ButtonHotKeyBehaviour : MonoBehaviour {

    public string hotKey;
    public bool highlightInLabel = true;
	// Use this for initialization
	void Start () {

        if (!highlightInLabel)
            return;

        var button = Context.instance.uiManager.getButton(gameObject.name);

        var label = button.GetComponentInChildren<Text>().text;

        // hotKey is used as a regex pattern, matched without regard to case, and only the first
        // match is wrapped, e.g. "e" on "End Turn" gives "<b>E</b>nd Turn".
        var regex = new Regex("(" + hotKey + ")", RegexOptions.IgnoreCase);
        
        button.GetComponentInChildren<Text>().text = regex.Replace(label, "<b>$1</b>", 1);



	}

    void Update()
    {
        if (Context.instance.isModalDisplayed())
            return;

        if (CustomInput.GetKeyDown(hotKey))
        {
            Context.instance.uiManager.clickButton(gameObject.name);
        }
    }
}
