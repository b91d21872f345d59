/// <summary>
/// Camera roll permission values start at 1, and IBoard is the clipboard contract.
/// </summary>
public enum CameraRollPermissionStatus
{
    restricted = 1,
    denied = 2,
    authorized = 3
}

internal interface IBoard {
	void SetText(string str);
	string GetText();
}
