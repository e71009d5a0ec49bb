using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// The download settings asset (Resources/Config/VersionSetter): which environment the build
	/// talks to and the CDN prefix of each, ending with '/'.
	/// </summary>
	public class VersionSetting : ScriptableObject
	{
		public EM_Environment Environment = EM_Environment.Online;

		public string UrlPrefix = "";

		public string UrlPrefix_BETA = "";
	}
}
