// Stand-in for UniClipboard (clipboard plug-in): the clipboard as a plain string, logged.
using UnityEngine;

public static class UniClipboard
{
    private static string text = string.Empty;

    public static void SetText(string str)
    {
        text = str;
        Debug.Log("Clipboard: " + str);
    }

    public static string GetText()
    {
        return text;
    }
}
