/*
 * Routes key presses to registered handlers through one static table, grouped by key and then by
 * id. Only the most recently registered handler whose GameObject is still alive runs. A single
 * lazily created listener object polls Escape each frame, so Handle is reached by key input only
 * for that key.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using ETModel;
using Lunity;

namespace ETModel
{
    [LuaCallCS]
    public class HelperKeyEvent : MonoBehaviour
    {
        public class ObjectKeyEvent
        {
            public string ID = "";
            /// <summary>
            /// Taken from the static counter when the entry is registered. A larger value means a
            /// later registration, and Handle picks the largest.
            /// </summary>
            public int Index ;
            public UnityEngine.GameObject obj;
            public KeyCode code;
            public System.Action handle;

            public ObjectKeyEvent()
            {
            }

            public ObjectKeyEvent(GameObject obj, KeyCode code, System.Action handle, int index, string id)
            {
                this.ID = id;
                this.obj = obj;
                this.code = code;
                this.handle = handle;
                this.Index = index;
            }
        }
        /// <summary>
        /// Unity's null check treats a destroyed GameObject as null, so CreateListen makes a new
        /// listener if the old one was destroyed.
        /// </summary>
        private static GameObject KeyListenObj = null;
        private static Dictionary<KeyCode, Dictionary<string, ObjectKeyEvent>> mKeyHandleDic = new Dictionary<KeyCode, Dictionary<string, ObjectKeyEvent>>();
        private static int index = 0;

        /// <summary>
        /// Only Escape is polled. Handlers registered for other keys run only when Handle is called
        /// directly.
        /// </summary>
        void Update()
        {
            //返回事件
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                HelperKeyEvent.Handle(KeyCode.Escape);
            }
        }

        private static void CreateListen()
        {
            if (KeyListenObj != null)
            {
                return;
            }
            KeyListenObj = new GameObject("KeyEventListen");
            KeyListenObj.AddComponent<HelperKeyEvent>();
        }

        //注册按键事件
        //id - 标识
        //callFun - 触发事件
        public static void Regist(GameObject obj, string id, KeyCode key, Action callFun)
        {
            //创建监听器
            CreateListen();

            // Each registration, including one that replaces an existing id, gets a new higher
            // index.
            index++;

            ObjectKeyEvent keyEvent = new ObjectKeyEvent(obj, key, callFun, index, id);
            if (mKeyHandleDic.ContainsKey(key) == false)
            {
                Dictionary<string, ObjectKeyEvent> dic = new Dictionary<string, ObjectKeyEvent>();
                dic.Add(keyEvent.ID, keyEvent);
                mKeyHandleDic.Add(key, dic);
            }
            else
            {
                // Registering the same id again replaces the entry and moves it to the top. For
                // example, register A (index 1) and then B (index 2), and Escape runs B; register
                // A again (index 3), and Escape runs A.
                if (mKeyHandleDic[key].ContainsKey(keyEvent.ID))
                {
                    mKeyHandleDic[key].Remove(keyEvent.ID);
                    mKeyHandleDic[key].Add(keyEvent.ID, keyEvent);
                }
                else
                {
                    mKeyHandleDic[key].Add(keyEvent.ID, keyEvent);
                }
            }
        }

        //移除按键事件
        public static void Remove(string id, KeyCode key)
        {
            // Removing a key or id that is not registered does nothing.
            if (mKeyHandleDic.ContainsKey(key) == false) return;
            if (mKeyHandleDic[key].ContainsKey(id) == false) return;
            mKeyHandleDic[key].Remove(id);
        }

        public static void Handle(KeyCode code)
        {
            // Runs at most one handler, the one with the highest index after entries whose
            // GameObject is destroyed are dropped.
            if (mKeyHandleDic.ContainsKey(code) == false) return;
            List<ObjectKeyEvent> remove = new List<ObjectKeyEvent>();

            //清空空的对象
            foreach (ObjectKeyEvent objEvent in mKeyHandleDic[code].Values)
            {
                // Destroyed objects compare equal to null here, so their entries are collected for
                // removal.
                if (objEvent.obj == null)
                {
                    remove.Add(objEvent);
                }
            }
            // Removal happens after the loop because the dictionary cannot change while it is
            // being enumerated.
            foreach (ObjectKeyEvent objEvent in remove)
            {
                mKeyHandleDic[code].Remove(objEvent.ID);
            }

            //获取最大index
            var veiws = mKeyHandleDic[code].OrderByDescending(a => a.Value.Index);
            // With no entries left, FirstOrDefault gives a default pair whose Value is null, so no
            // handler runs.
            if (veiws.FirstOrDefault().Value != null)
            {
                veiws.FirstOrDefault().Value.handle();
            }

        }

    }
}
