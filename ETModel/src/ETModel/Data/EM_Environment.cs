namespace ETModel
{
	/// <summary>
	/// Server environment of a build; every one but Online downloads from the beta prefix.
	/// </summary>
	public enum EM_Environment
	{
		Online,
		OuterBeta,
	}
}
