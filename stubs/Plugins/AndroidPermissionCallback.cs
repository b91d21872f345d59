// Stand-in for AndroidPermissionCallback (Android permissions plug-in): what to call when a permission is answered.
using System;

public class AndroidPermissionCallback
{
    private readonly Action<string> onGranted;
    private readonly Action<string> onDenied;

    public AndroidPermissionCallback(Action<string> onGrantedCallback, Action<string> onDeniedCallback)
    {
        onGranted = onGrantedCallback;
        onDenied = onDeniedCallback;
    }

    public void OnPermissionGranted(string permissionName)
    {
        if (onGranted != null)
        {
            onGranted(permissionName);
        }
    }

    public void OnPermissionDenied(string permissionName)
    {
        if (onDenied != null)
        {
            onDenied(permissionName);
        }
    }
}
