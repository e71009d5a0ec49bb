/*
 * Lets Lua test whether a GameObject is null using Unity's overloaded == null comparison.
 */
using UnityEngine;
using Eldeto.Util;
using Lunity;
using Eldeto;

namespace ETModel
{
    public static class UnityEngineObjectExtensionForLua
    {
        public static bool IsNull(this GameObject target) {
            return target == null;
        }
    }
}
