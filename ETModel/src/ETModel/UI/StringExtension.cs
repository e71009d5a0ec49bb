namespace ETModel
{
	/// <summary>
	/// Extension methods for strings.
	/// </summary>
	public static class StringExtension
	{
		/// <summary>
		/// string.IsNullOrEmpty as an instance-style call; safe on a null string.
		/// </summary>
		public static bool IsNullOrEmpty(this string s)
		{
			return string.IsNullOrEmpty(s);
		}
	}
}
