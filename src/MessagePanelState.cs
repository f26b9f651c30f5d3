using UnityEngine;
using UnityEngine.UI;

/// <summary>State for the message panel</summary>
public class MessagePanelState : PanelState {
	public GameObject messageEntryPF;
	
	/// <summary>Add a message entry to the panel and scroll to it</summary>
	/// <param name="message">The message text</param>
	/// <param name="type">The type of message, used to pick the icon</param>
	public void addMessage(string message, MessageEntryType type) {
		GameObject entry = Instantiate<GameObject>(messageEntryPF);
		entry.GetComponent<Transform>().SetParent(context.uiManager.getPanel("MessagePanelContents").GetComponent<Transform>());
		Text entryText = entry.GetComponentInChildren<Text>();
		entryText.text = message;
		// Force a layout pass so the new entry's height counts before the scroll position is set;
		// scrolling first would stop short of the new entry.
		Canvas.ForceUpdateCanvases();
		// A vertical normalized position of 0 is the bottom of the scroll view, where the newest
		// entry sits.
		GetComponent<ScrollRect>().verticalNormalizedPosition = 0f;
		
		// Find the icon image among the entry's children
		Image icon = null;
		foreach(Transform child in entry.transform) {
			if(child.GetComponent<Image>()) {
				icon = child.GetComponent<Image>();
				break;
			}
		}
		// The entry prefab needs an Image child, or icon stays null and this line throws.
		icon.sprite = AssetManager.instance.getMessageIcon(type);
	}
}
