using System;

namespace Network
{
	/// <summary>
	/// Marks a JSON message class with the ids of the packet carrying it and the JSON message's own ids.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class JsonMessageAttribute : Attribute
	{
		public byte IdMain { get; private set; }

		public byte IdSub { get; private set; }

		public byte idMainJson { get; private set; }

		public byte idSubJson { get; private set; }

		public JsonMessageAttribute(byte idMain, byte idSub, byte idMainJson, byte idSubJson)
		{
			IdMain = idMain;
			IdSub = idSub;
			this.idMainJson = idMainJson;
			this.idSubJson = idSubJson;
		}
	}
}
