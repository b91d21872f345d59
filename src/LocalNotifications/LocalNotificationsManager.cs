/*
 * Keeps each device's notification permission state inside a JSON blob of user data. While the
 * state is accepted, it asks subscribers to schedule notifications when the app pauses or quits,
 * and it cancels everything when the app resumes. Init loads the saved blob once, and the device's
 * entry is looked up or created on first access to State. Changing State writes the whole blob
 * back through UpdateData. Scheduling and cancelling go to a provider created on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using BAT.Backend;
using UnityEngine;

namespace BAT.LocalNotifications {
    [Serializable]
    public class sLocalNotificationsData {
        public List<sDeviceLocalNotifications> devices = new List<sDeviceLocalNotifications>();
    }

    [Serializable]
    public class sDeviceLocalNotifications {
        public string deviceId;
        public LocalNotificationsState state;
    }

    public class LocalNotificationsManager : Singleton<LocalNotificationsManager> {
        private const string LOCAL_NOTIFICATIONS = "localNotifications";

        public event Action NotificationsCanceled;
        public event Action RegisterNotifications;

        private ILocalNotificationsProvider provider;
        /// <summary>
        /// The only provider created here is the Android one, built on first access.
        /// </summary>
        protected ILocalNotificationsProvider Provider {
            get {
                if(provider != null)
                    return provider;

                provider = new LocalNotificationsProviderAndroid();
                return provider;
            }
        }

        private bool isInited;

        private sDeviceLocalNotifications _deviceState;

        /// <summary>
        /// Both accessors register the device first, so _deviceState is set from then on. Setting
        /// the current value does nothing. A new value sends an analytics event and saves the blob.
        /// </summary>
        public LocalNotificationsState State {
            get {
                RegisterDevice();

                return _deviceState.state;
            }
            set {
                RegisterDevice();
                if(_deviceState.state == value)
                    return;

                _deviceState.state = value;
                 AnalyticsWrapper.DesignEvent("notification", "local", _deviceState.state.ToString());

                UpdateData();
            }
        }

        private sLocalNotificationsData _sData = new sLocalNotificationsData();


        /// <summary>
        /// The entry is cached on first access from whatever _sData holds at that moment, so Init
        /// should run before State is first used. A new device gets state none and is saved only on
        /// the next UpdateData.
        /// </summary>
        void RegisterDevice() {
            if(_deviceState != null) {
                return;
            }
            var deviceId = Backend.BackendManager.GetUniqueId();

            _deviceState = _sData.devices.FirstOrDefault(x => x.deviceId == deviceId);
            if (_deviceState == null) {
                _deviceState = new sDeviceLocalNotifications();
                _deviceState.deviceId = deviceId;
                _deviceState.state = LocalNotificationsState.none;
                _sData.devices.Add(_deviceState);
            }
        }

        private bool isNotificationsSetted;

        /// <summary>
        /// Registration runs once per pause, guarded by isNotificationsSetted. Resuming clears the
        /// guard and cancels all scheduled notifications, which raises NotificationsCanceled.
        /// </summary>
        private void OnApplicationPause(bool isPaused) {
            if(!isInited)
                return;
            if(State != LocalNotificationsState.accepted)
                return;

            if(!isPaused) {
                isNotificationsSetted = false;
                CancelAllNotifications();
                return;
            }
            if(isNotificationsSetted)
                return;
            isNotificationsSetted = true;
            var handler = RegisterNotifications;
            if(handler != null) {
                handler();
            }
        }

        /// <summary>
        /// Registers on quit only if a pause has not already done so.
        /// </summary>
        private void OnApplicationQuit() {
            if(!isInited)
                return;
            if(State != LocalNotificationsState.accepted)
                return;
            if(isNotificationsSetted)
                return;
            isNotificationsSetted = true;
            var handler = RegisterNotifications;
            if(handler != null) {
                handler();
            }
        }

        /// <summary>
        /// Runs once. Missing user data, or a null parse result, leaves the empty default blob in
        /// place.
        /// </summary>
        public void Init() {
            if (isInited) {
                return;
            }
            isInited = true;

            var userData = BackendManager.Instance.GetUserData(LOCAL_NOTIFICATIONS);
            if(userData != null) {
                var data = JsonUtility.FromJson<sLocalNotificationsData>(userData);
                if(data != null) {
                    _sData = data;
                }
            }
        }

        /// <summary>
        /// Goes through the State setter, so it saves and reports only when the state actually
        /// changes.
        /// </summary>
        public void Reset() {
            State = LocalNotificationsState.none;
        }

        public void UpdateData() {
            BackendManager.Instance.UpdateUserData(LOCAL_NOTIFICATIONS, Extensions.ToJson(_sData), false);
        }

        public void InitNotifications() {
            Provider.Init();
        }

        public void ScheduleNotification(DateTime notificationTime, string title, string message) {
            Provider.ScheduleNotification(notificationTime, title, message);
        }

        public void CancelAllNotifications() {
            Provider.CancelAllNotifications();
            var handler = NotificationsCanceled;
            if(handler != null) {
                handler();
            }
        }
    }
}
