using System;

namespace Network
{
	/// <summary>
	/// Marks a message class with its main and sub ids.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class MessageAttribute : Attribute
	{
		public byte IdMain { get; private set; }

		public byte IdSub { get; private set; }

		public MessageAttribute(byte idMain, byte idSub)
		{
			IdMain = idMain;
			IdSub = idSub;
		}
	}
}
