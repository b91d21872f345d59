/*
 * Clipboard for the editor, reading and writing Unity's system copy buffer.
 */
using UnityEngine;

internal class EditorBoard : IBoard {

	public void SetText(string str) {
		GUIUtility.systemCopyBuffer = str;
	}

	public string GetText() {
		return GUIUtility.systemCopyBuffer;
	}
}
