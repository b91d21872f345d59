// Stand-in for AndroidPermissionsManager (Android permissions plug-in): a desktop grants every permission; requests are logged.
using StandIns;
using UnityEngine;

public static class AndroidPermissionsManager
{
    public static bool IsPermissionGranted(string permissionName)
    {
        return true;
    }

    /// <summary>
    /// Each permission is answered granted on a later frame, as after the system dialog.
    /// </summary>
    public static void RequestPermission(string[] permissionNames, AndroidPermissionCallback callback)
    {
        foreach (var name in permissionNames)
        {
            Debug.Log("Android permissions: " + name + " requested, granted");
        }
        LaterFrame.Run(() =>
        {
            foreach (var name in permissionNames)
            {
                callback.OnPermissionGranted(name);
            }
        });
    }
}
