/*
 * Adds a GameObject extension that reads a keyed reference from its ReferenceCollector, giving
 * every failure a message that names the object and the key.
 */
using System;
using UnityEngine;

namespace ETModel
{
    public static class GameObjectHelper
    {
        public static T Get<T>(this GameObject gameObject, string key) where T : class
        {
            if (gameObject == null)
            {
                throw new Exception($"获取ReferenceCollector key失败, GameObject 为空， key: {key}");
            }

            if (key.IsNullOrEmpty())
            {
                throw new Exception($"获取{gameObject.name}的ReferenceCollector key失败, key 为空");
            }

            try
            {
                return gameObject.GetComponent<ReferenceCollector>().Get<T>(key);
            }
            catch (Exception ex)
            {
                // Wraps any failure, including the object having no ReferenceCollector, and keeps
                // the original as the inner exception.
                throw new Exception($"获取{gameObject.name}的ReferenceCollector key失败, key: {key}", ex);
            }
        }
    }
}
