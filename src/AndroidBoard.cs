/*
 * Implements the clipboard interface on Android by calling static setText and getText on a Java
 * class through Unity's AndroidJavaClass bridge, logging each set.
 */
using UnityEngine;

internal class AndroidBoard : IBoard {

	#region State

	private AndroidJavaClass clipboard = new AndroidJavaClass("jp.ne.donuts.uniclipboard.Clipboard");

	#endregion

	#region Service methods

	public void SetText(string str) {
		Debug.Log("Set Text At AndroidBoard: " + str);
		clipboard.CallStatic("setText", str);
	}

	public string GetText() {
		return clipboard.CallStatic<string>("getText");
	}

	#endregion
}
