namespace ETModel
{
	/// <summary>
	/// Holds the connection to the game server once one is made (nothing in this build makes one).
	/// </summary>
	public class NetOuterComponent : Component
	{
		public Session GameSession { get; set; }
	}

	/// <summary>
	/// A connection to a server, as an entity.
	/// </summary>
	public sealed class Session : Entity
	{
	}

	/// <summary>
	/// Scene marker added before Lua starts; the message dispatch itself lives on the Lua side.
	/// </summary>
	public class MessageDispatherComponent : Component
	{
	}

	/// <summary>
	/// Scene marker added before Lua starts, next to MessageDispatherComponent.
	/// </summary>
	public class DispatherLuaMessageComponent : Component
	{
	}
}
