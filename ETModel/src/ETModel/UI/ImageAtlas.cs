using System.Collections.Generic;
using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// A set of sprites kept on a prefab, fetched by sprite name.
	/// </summary>
	public class ImageAtlas : MonoBehaviour
	{
		public List<Sprite> Sprites = new List<Sprite>();

		private Dictionary<string, Sprite> mSpriteDict;

		/// <summary>
		/// Null when no sprite has that name; with repeated names the first one wins. Works on a
		/// loaded prefab too (its Awake never runs): the lookup is built on the first call.
		/// </summary>
		public Sprite Get(string spriteName)
		{
			if (mSpriteDict == null)
			{
				mSpriteDict = new Dictionary<string, Sprite>();
				foreach (Sprite sprite in Sprites)
				{
					if (sprite != null && !mSpriteDict.ContainsKey(sprite.name))
					{
						mSpriteDict.Add(sprite.name, sprite);
					}
				}
			}

			Sprite found;
			mSpriteDict.TryGetValue(spriteName ?? "", out found);
			return found;
		}
	}
}
