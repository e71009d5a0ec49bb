/*
 * Groups a bundle name, asset name, expected type and context object into one value.
 */
using System;

namespace ETModel
{
    public struct AssetBundleParam
    {
        public string assetBundleName;
        public string assetName;
        public Type type;
        /// <summary>
        /// Any object; the struct itself places no constraint on it.
        /// </summary>
        public object context;
    }
}
