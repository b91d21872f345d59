// Stand-in for AndroidPermissionCallback (Android permissions plug-in): what to call when a permission is answered.
using System;

public class AndroidPermissionCallback
{
    private readonly Action<string> onGranted;

    public AndroidPermissionCallback(Action<string> onGrantedCallback, Action<string> onDeniedCallback)
    {
        onGranted = onGrantedCallback;
    }

    public void OnPermissionGranted(string permissionName)
    {
        if (onGranted != null)
        {
            onGranted(permissionName);
        }
    }
}
