using LuaInterface;

namespace Lunity
{
	/// <summary>
	/// Registers every C# class bound for Lua with a LuaState.
	/// </summary>
	public static class LuaBinder
	{
		public static void Bind(LuaState L)
		{
			ETModel_BRDataManagerWrap.Register(L);
			ETModel_CommonManagerWrap.Register(L);
			ETModel_ChannelSortUtilWrap.Register(L);
			ReferenceCollectorWrap.Register(L);
			OnPressListenerWrap.Register(L);
			ParticleSystemDelayControllerWrap.Register(L);
		}
	}
}
