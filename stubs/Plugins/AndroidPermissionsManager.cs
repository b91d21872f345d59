// Stand-in for AndroidPermissionsManager (Android permissions plug-in): a desktop grants every permission; requests are recorded and logged.
using System.Collections.Generic;
using StandIns;
using UnityEngine;

public static class AndroidPermissionsManager
{
    public static readonly List<string> Requested = new List<string>();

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
            Requested.Add(name);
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
