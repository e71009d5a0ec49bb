using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ETModel
{
	/// <summary>
	/// The project's dropdown, with its own event type for listeners taking the option index.
	/// </summary>
	public class CustomDropdown : Dropdown
	{
		[Serializable]
		public class CustomDropdownEvent : UnityEvent<int>
		{
		}
	}
}
