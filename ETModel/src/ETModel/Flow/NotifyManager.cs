namespace ETModel
{
	/// <summary>
	/// Raises a named notification: the event of that name runs on Game.EventSystem (nothing
	/// happens when no handler is registered for it).
	/// </summary>
	public static class NotifyManager
	{
		public static void Notify(string name)
		{
			Game.EventSystem.Run(name);
		}
	}
}
