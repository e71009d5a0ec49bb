using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Lunity;

namespace ETModel
{
    /// <summary>
    /// Extension helpers that attach a plain System.Action to Unity UI events and scene callbacks.
    /// </summary>
    [LuaCallCS]
    public static class ActionHelper
    {
        /// <summary>
        /// 添加监听
        /// </summary>
        /// <param name="buttonClickedEvent"></param>
        /// <param name="action"></param>
        public static void Add(this Button.ButtonClickedEvent buttonClickedEvent, System.Action action)
        {
            // The listener is the action's own Invoke, so Remove with the same action finds it.
            buttonClickedEvent.AddListener(action.Invoke);
        }

        /// <summary>
        /// 移除监听
        /// </summary>
        /// <param name="buttonClickedEvent"></param>
        /// <param name="action"></param>
        public static void Remove(this Button.ButtonClickedEvent buttonClickedEvent, System.Action action)
        {
            buttonClickedEvent.RemoveListener(action.Invoke);
        }

        /// <summary>
        /// 添加监听
        /// </summary>
        /// <param name="inputFieldSubmitEvent"></param>
        /// <param name="action"></param>
        public static void Add(this InputField.SubmitEvent inputFieldSubmitEvent, System.Action<string> action)
        {
            // The handler receives the field's text when the event fires.
            inputFieldSubmitEvent.AddListener(action.Invoke);
        }

        /// <summary>
        /// 移除监听
        /// </summary>
        /// <param name="inputFieldSubmitEvent"></param>
        /// <param name="action"></param>
        public static void Remove(this InputField.SubmitEvent inputFieldSubmitEvent, System.Action<string> action)
        {
            inputFieldSubmitEvent.RemoveListener(action.Invoke);
        }

        /// <summary>
        /// 添加监听
        /// </summary>
        /// <param name="toggleEvent"></param>
        /// <param name="action"></param>
        public static void Add(this Toggle.ToggleEvent toggleEvent, System.Action<bool> action)
        {
            // The handler receives the toggle's new on or off state.
            toggleEvent.AddListener(action.Invoke);
        }

        /// <summary>
        /// 移除监听
        /// </summary>
        /// <param name="toggleEvent"></param>
        /// <param name="action"></param>
        public static void Remove(this Toggle.ToggleEvent toggleEvent, System.Action<bool> action)
        {
            toggleEvent.RemoveListener(action.Invoke);
        }

        /// <summary>
        /// 添加监听
        /// </summary>
        /// <param name="inputFieldValueChangedEvent"></param>
        /// <param name="action"></param>
        public static void Add(this InputField.OnChangeEvent inputFieldValueChangedEvent, System.Action<string> action)
        {
            // The handler receives the field's text after each change.
            inputFieldValueChangedEvent.AddListener(delegate (string arg)
            {
                action.Invoke(arg);
            });
        }

        /// <summary>
        /// 添加监听
        /// </summary>
        /// <param name="dropDownEvent"></param>
        /// <param name="action"></param>
        public static void Add(this Dropdown.DropdownEvent dropDownEvent, System.Action<int> action)
        {
            // The handler receives the index of the selected option.
            dropDownEvent.AddListener(action.Invoke);
        }

        /// <summary>
        /// 移除监听
        /// </summary>
        /// <param name="dropDownEvent"></param>
        /// <param name="action"></param>
        public static void Remove(this Dropdown.DropdownEvent dropDownEvent, System.Action<int> action)
        {
            dropDownEvent.RemoveListener(action.Invoke);
        }

        /// <summary>
        /// 添加监听
        /// </summary>
        /// <param name="customDropdownEvent"></param>
        /// <param name="action"></param>
        public static void Add(this CustomDropdown.CustomDropdownEvent customDropdownEvent, System.Action<int> action)
        {
            customDropdownEvent.AddListener(action.Invoke);
        }

        /// <summary>
        /// 移除监听
        /// </summary>
        /// <param name="customDropdownEvent"></param>
        /// <param name="action"></param>
        public static void Remove(this CustomDropdown.CustomDropdownEvent customDropdownEvent, System.Action<int> action)
        {
            customDropdownEvent.RemoveListener(action.Invoke);
        }
        //==================================================================
        /// <summary>
        /// 添加场景加载完成回调
        /// </summary>
        /// <param name="action"></param>
        public static void SceneLoaded(System.Action<UnityEngine.SceneManagement.Scene, LoadSceneMode> action)
        {
            // Each call subscribes another handler, and nothing in this class unsubscribes it.
            // Calling this twice runs the action twice on every scene load.
            SceneManager.sceneLoaded += delegate (UnityEngine.SceneManagement.Scene arg1, LoadSceneMode arg2)
            {
                action.Invoke(arg1, arg2);
            };
        }

        /// <summary>
        /// 添加场景卸载完成回调
        /// </summary>
        /// <param name="action"></param>
        public static void SceneUnLoaded(System.Action<UnityEngine.SceneManagement.Scene> action)
        {
            // As with SceneLoaded, every call adds a handler that stays subscribed, so repeated
            // calls repeat the action on each unload.
            SceneManager.sceneUnloaded += delegate (UnityEngine.SceneManagement.Scene arg1)
            {
                action.Invoke(arg1);
            };
        }
    }
}
