namespace ETModel
{
	/// <summary>
	/// What VersionManager.GetHotFixMode finds when comparing the remote and local app versions.
	/// </summary>
	public enum HotFixMode
	{
		/// <summary>A version record is missing (its download failed).</summary>
		Error,
		HasFullApp_ForceUpdate,
		HasFullApp_AlternativeUpdate,
		/// <summary>Same app version: only resources are updated.</summary>
		ResUpdateMode,
		/// <summary>The installed app is newer than the remote one.</summary>
		TestMode,
	}
}
