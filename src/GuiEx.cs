/*
 * Wraps Unity Toggle and Button components with a typed payload and pools list items cloned from a
 * prefab. GuiToggle and GuiButton subscribe in Init and forward each change or click, along with
 * the wrapper itself, to the callback, so a handler can read the Value set through SetValue. The
 * GetItem extensions reuse the item at index when the list already has one. Otherwise they clone
 * the prefab with GetInstanceSameParent, wrap it if needed and append it, so a screen can fill
 * rows by walking indices from zero.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

namespace BAT
{

    public class GuiToggle<T>
    {
        private Action<GuiToggle<T>, bool> _callback;

        public T Value { get; private set; }

        public Toggle ToggleComp { get; private set; }

        /// <summary>
        /// Call once per wrapper, because each call adds another listener. OnInit runs after the
        /// listener is attached so subclasses can set up.
        /// </summary>
        public void Init(Toggle toggle, Action<GuiToggle<T>, bool> callback)
        {
            _callback = callback;
            ToggleComp = toggle;
            ToggleComp.onValueChanged.AddListener(OnValueChanged);
            OnInit();
        }

        protected virtual void OnInit()
        {

        }

        /// <summary>
        /// OnSetValue runs after Value is stored, so subclass overrides see the new value.
        /// </summary>
        public void SetValue(T value)
        {
            Value = value;
            OnSetValue();
        }

        protected virtual void OnSetValue()
        {

        }

        private void OnValueChanged(bool isOn)
        {
            if (_callback != null)
            {
                _callback(this, isOn);
            }
        }
    }

    /// <summary>
    /// Same pattern as GuiToggle, forwarding clicks instead of value changes.
    /// </summary>
    public class GuiButton<T>
    {
        private Action<GuiButton<T>> _callback;

        public T Value { get; private set; }

        public Button ButtonComp { get; private set; }

        public void Init(Button button, Action<GuiButton<T>> callback)
        {
            _callback = callback;
            ButtonComp = button;
            ButtonComp.onClick.AddListener(OnClick);
            OnInit();
        }

        protected virtual void OnInit()
        {

        }

        public void SetValue(T value)
        {
            Value = value;
            OnSetValue();
        }

        protected virtual void OnSetValue()
        {

        }

        private void OnClick()
        {
            if (_callback != null)
            {
                _callback(this);
            }
        }
    }

    public static class GuiExtensions
    {
        /// <summary>
        /// Always activates the item, whether it was reused or newly cloned.
        /// </summary>
        public static T GetItem<T>(this IList<T> items, T prefab, int index) where T : Component
        {
            T item = items.GetItem(prefab, index, true);
            item.gameObject.SetActive(true);
            return item;
        }

        /// <summary>
        /// Indices are expected to arrive in order: any index at or beyond Count appends one new
        /// item at the end, so with Count 2 and index 5 the new item lands at position 2.
        /// isActivate only reaches the clone; reused items keep their active state.
        /// </summary>
        public static T GetItem<T>(this IList<T> items, T prefab, int index, bool isActivate) 
            where T : Component
        {
            T item;
            if (items.Count > index)
            {
                item = items[index];
            }
            else
            {
                item = prefab.GetInstanceSameParent(isActivate);
                items.Add(item);
            }
            return item;
        }

        /// <summary>
        /// Same pooling as above, but a new clone is wrapped and initialized with the callback;
        /// reused wrappers keep the callback they were created with.
        /// </summary>
        public static GuiToggle<T> GetItem<T>(this IList<GuiToggle<T>> items, 
            Toggle prefab, Action<GuiToggle<T>, bool> callback, int index, bool isActivate)
        {
            GuiToggle<T> item;
            if (items.Count > index)
            {
                item = items[index];
            }
            else
            {
                var itemComp = prefab.GetInstanceSameParent(isActivate);
                item = new GuiToggle<T>();
                item.Init(itemComp, callback);
                items.Add(item);
            }
            return item;
        }

        public static GuiButton<T> GetItem<T>(this IList<GuiButton<T>> items,
            Button prefab, Action<GuiButton<T>> callback, int index, bool isActivate)
        {
            GuiButton<T> item;
            if (items.Count > index)
            {
                item = items[index];
            }
            else
            {
                var itemComp = prefab.GetInstanceSameParent(isActivate);
                item = new GuiButton<T>();
                item.Init(itemComp, callback);
                items.Add(item);
            }
            return item;
        }
    }
}
