using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace ETModel
{
	/// <summary>
	/// Shows a picture from the web in an Image. Downloaded pictures are kept under
	/// PathHelper.AppHotfixImagePath, named by the MD5 of their url, and later reads of the same url
	/// come from there.
	/// </summary>
	public static class HelperWebImage
	{
		/// <summary>
		/// Sets the sprite of go's Image from url: at once when cached, otherwise once the download
		/// is done. Only data that reads as an image is cached and shown.
		/// </summary>
		public static void Set(GameObject go, string url)
		{
			if (go == null || string.IsNullOrEmpty(url))
			{
				return;
			}

			string cachePath = PathHelper.AppHotfixImagePath + Utils.MD5Encrypt(url);
			if (File.Exists(cachePath))
			{
				SetSprite(go, url, CreateSprite(File.ReadAllBytes(cachePath)));
				return;
			}

			new TaskRunner().Run(Download(go, url, cachePath), null);
		}

		private static IEnumerator Download(GameObject go, string url, string cachePath)
		{
			using (UnityWebRequest request = UnityWebRequest.Get(url))
			{
				yield return request.SendWebRequest();

				if (request.isNetworkError || request.isHttpError)
				{
					Log.Error($"HelperWebImage|download fail: {url}, {request.responseCode}, {request.error}");
					yield break;
				}

				byte[] data = request.downloadHandler.data;
				Sprite sprite = CreateSprite(data);
				if (sprite == null)
				{
					Log.Error($"HelperWebImage|not an image: {url}");
					yield break;
				}

				try
				{
					Directory.CreateDirectory(PathHelper.AppHotfixImagePath);
					File.WriteAllBytes(cachePath, data);
				}
				catch (Exception e)
				{
					Log.Exp($"HelperWebImage|cache fail: {cachePath}", e);
				}

				SetSprite(go, url, sprite);
			}
		}

		/// <summary>
		/// A sprite covering the whole picture, or null when the data is not a PNG/JPEG.
		/// </summary>
		private static Sprite CreateSprite(byte[] data)
		{
			Texture2D texture = new Texture2D(2, 2);
			if (data == null || !texture.LoadImage(data))
			{
				return null;
			}
			return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		}

		private static void SetSprite(GameObject go, string url, Sprite sprite)
		{
			// The object may have been destroyed while the picture was downloading.
			if (go == null || sprite == null)
			{
				return;
			}

			Image image = go.GetComponent<Image>();
			if (image == null)
			{
				Log.Error($"HelperWebImage|{go.name} has no Image for: {url}");
				return;
			}
			image.sprite = sprite;
		}
	}
}
