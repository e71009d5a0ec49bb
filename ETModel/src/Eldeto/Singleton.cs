namespace Eldeto
{
	/// <summary>
	/// One shared instance of T, created on first access (thread-safe). Used both as a base class
	/// (VersionManager : Singleton&lt;VersionManager&gt;) and directly (Singleton&lt;X&gt;.Instance).
	/// </summary>
	public abstract class Singleton<T> where T : class, new()
	{
		private static readonly object s_Lock = new object();
		private static volatile T s_Instance;

		public static T Instance
		{
			get
			{
				if (s_Instance == null)
				{
					lock (s_Lock)
					{
						if (s_Instance == null)
						{
							s_Instance = new T();
						}
					}
				}
				return s_Instance;
			}
		}
	}
}
