namespace Eldeto.Util
{
	/// <summary>
	/// String helpers.
	/// </summary>
	public static class UtilString
	{
		/// <summary>The text in lower case, culture-independent; null stays null.</summary>
		public static string ConvertToLower(this string text)
		{
			return text == null ? null : text.ToLowerInvariant();
		}
	}
}
