/*
 * Lets callers inject input: a forced key answers one matching GetKeyDown and then clears itself,
 * while a forced mouse button keeps answering GetMouseButtonUp until clearForce.
 */
using System;
using UnityEngine;

public static class CustomInput {

	public static Nullable<int> forceMouseButton;
	public static string forceKeyPress;

	public static bool GetMouseButtonUp (int button) {
		if (forceMouseButton == button) {
			return true;
		}
		return Input.GetMouseButtonUp (button);
	}

	public static void clearForce () {
		forceMouseButton = null;
		forceKeyPress = null;
	}

	public static bool GetKeyDown (string key) {
		if (forceKeyPress == key) {
			forceKeyPress = null;
			return true;
		} else {
			return Input.GetKeyDown (key);
		}
	}

}
