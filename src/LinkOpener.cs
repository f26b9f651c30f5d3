/*
 * Opens the given URL with the platform's default handler through Application.OpenURL.
 */
using UnityEngine;

public class LinkOpener : MonoBehaviour {

	public void openLink(string url)
    {
        Application.OpenURL(url);
    }
}
