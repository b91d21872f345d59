using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

public class iOSUtilsManager : UnityEngine.MonoBehaviour {
	public static iOSUtilsManager Instance { get; private set; }

#if UNITY_IOS
    [DllImport("__Internal")]
    static extern bool _OpenURL(string url);

    [DllImport("__Internal")]
    static extern void _GetServerPingTime(string serverUrlString, double maxTimeOut);

    [DllImport("__Internal")]
    static extern bool _IsDeviceJailbroken();

    [DllImport("__Internal")]
    static extern void _CopyToClipboard(string text);

    [DllImport("__Internal")]
    static extern System.IntPtr _GetApplicationVersion();

    [DllImport("__Internal")]
    static extern System.IntPtr _GetApplicationBuildVersion();

    [DllImport("__Internal")]
    static extern bool _IsDevelopmentBuild();

    [DllImport("__Internal")]
    static extern System.IntPtr _GetUIDID();

    [DllImport("__Internal")]
    static extern System.IntPtr _GetCameraRollPermissionStatus();

    [DllImport("__Internal")]
    static extern void _SaveImageToPhotoAlbum(string filePath);

    [DllImport("__Internal")]
    static extern void _ShowSystemAlert(string title, string message, string cancelButton, string okButton);
    
    [DllImport("__Internal")]
    static extern System.IntPtr _IsEnableNotification();
    
    [DllImport("__Internal")]
    static extern bool _IsLaunchFromPushNotification();

    [DllImport("__Internal")]
    static extern System.IntPtr _GetIDFA();
#endif

    void Awake()
    {
        Instance = this;
        name = "iOSUtilsManager";
    }

	public static bool OpenURL(string url)
	{
#if UNITY_IOS
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return _OpenURL(url);
		}
#endif
		return false;
	}

    public void GetServerPingTime(string url, double maxTimeOut)
    {
#if UNITY_IOS
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _GetServerPingTime(url, maxTimeOut);
        }
#endif
    }
    
	public bool IsDeviceJailbroken()
	{
#if UNITY_IOS
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return _IsDeviceJailbroken();
        }
#endif
		return false;
	}

	public static void CopyToClipboard(string text)
	{
#if UNITY_IOS
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _CopyToClipboard(text);
        }
#endif
	}

	public static string GetAppVersion()
	{
#if UNITY_IOS
	if (Application.platform == RuntimePlatform.IPhonePlayer)
    {
        System.IntPtr ptr = _GetApplicationVersion();
        if (ptr != System.IntPtr.Zero)
			return Marshal.PtrToStringAuto(ptr);
    }
#endif
		return string.Empty;
	}

	public static string GetAppBuildVersion()
	{
#if UNITY_IOS
	if (Application.platform == RuntimePlatform.IPhonePlayer)
    {
        System.IntPtr ptr = _GetApplicationBuildVersion();
        if (ptr != System.IntPtr.Zero)
			return Marshal.PtrToStringAuto(ptr);
    }
#endif
		return string.Empty;
	}

	public static bool IsDevelopmentBuild()
	{
#if UNITY_IOS
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return _IsDevelopmentBuild();
        }
#endif
	    return false;
	}

	public static string GetUID()
	{
#if UNITY_IOS
	    if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			IntPtr uidPtr = _GetUIDID();

			if (uidPtr != IntPtr.Zero)
			{
				return Marshal.PtrToStringAuto(uidPtr);
			}
		}
#endif

		return SystemInfo.deviceUniqueIdentifier;
	}

	public CameraRollPermissionStatus GetCameraRollPermissionStatus()
	{
#if UNITY_IOS
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IntPtr statusPtr = _GetCameraRollPermissionStatus();
            if (statusPtr != IntPtr.Zero)
                {
                        string status = Marshal.PtrToStringAuto(statusPtr);
                        if (status.Equals("authorized"))
                                return CameraRollPermissionStatus.authorized;
                        else if (status.Equals("restricted"))
                                return CameraRollPermissionStatus.restricted;
                }
        }
#endif
		return CameraRollPermissionStatus.denied;
	}

	public void SaveImageToPhotoAlbum(string path)
	{
#if UNITY_IOS
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _SaveImageToPhotoAlbum(path);
        }
#endif
	}

	public void ShowSystemAlert(string title, string message, string cancelButton , string okButton = null)
	{
#if UNITY_IOS
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _ShowSystemAlert(title, message, cancelButton, okButton);
        }
#endif
	}
    
    public static string IsEnableNotification()
    {
#if UNITY_IOS
	if (Application.platform == RuntimePlatform.IPhonePlayer)
    {
        System.IntPtr ptr = _IsEnableNotification();
        if (ptr != System.IntPtr.Zero)
			return Marshal.PtrToStringAuto(ptr);
    }
#endif
		return string.Empty;
    }
    
    public static bool IsLaunchFromPushNotification()
	{
#if UNITY_IOS
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return _IsLaunchFromPushNotification();
        }
#endif
		return false;
    }

	public static string GetIDFA()
	{
#if UNITY_IOS
	if (Application.platform == RuntimePlatform.IPhonePlayer)
    {
        System.IntPtr ptr = _GetIDFA();
        if (ptr != System.IntPtr.Zero)
			return Marshal.PtrToStringAuto(ptr);
    }
#endif
		return string.Empty;
	}
}
