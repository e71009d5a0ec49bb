using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// Makes and removes one kind of UI for UIComponent; found through [UIFactory(type)].
	/// </summary>
	public interface IUIFactory
	{
		UI Create(Scene scene, string type, GameObject gameObject);
		void Remove(string type);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class UIFactoryAttribute : Attribute
	{
		public string Type { get; }

		public UIFactoryAttribute(string type)
		{
			this.Type = type;
		}
	}

	[ObjectSystem]
	public class UIAwakeSystem : AwakeSystem<UI, GameObject>
	{
		public override void Awake(UI self, GameObject gameObject)
		{
			self.Awake(gameObject);
		}
	}

	/// <summary>
	/// An entity around a panel's GameObject; disposing it destroys the object.
	/// </summary>
	public sealed class UI : Entity
	{
		public GameObject GameObject { get; private set; }

		public void Awake(GameObject gameObject)
		{
			this.GameObject = gameObject;
		}

		public override void Dispose()
		{
			if (this.IsDisposed)
			{
				return;
			}
			base.Dispose();
			if (this.GameObject != null)
			{
				UnityEngine.Object.Destroy(this.GameObject);
			}
			this.GameObject = null;
		}
	}

	[ObjectSystem]
	public class UIComponentAwakeSystem : AwakeSystem<UIComponent>
	{
		public override void Awake(UIComponent self)
		{
			self.Awake();
		}
	}

	/// <summary>
	/// The open UIs by type, one each, made by the [UIFactory] factories of the event system's
	/// Model assembly (so it is added after EventSystem.Add).
	/// </summary>
	public class UIComponent : Component
	{
		private readonly Dictionary<string, IUIFactory> factories = new Dictionary<string, IUIFactory>();
		private readonly Dictionary<string, UI> uis = new Dictionary<string, UI>();

		public void Awake()
		{
			this.factories.Clear();
			this.uis.Clear();
			foreach (Type type in Game.EventSystem.GetTypes(DLLType.Model))
			{
				foreach (UIFactoryAttribute attribute in type.GetCustomAttributes(typeof(UIFactoryAttribute), false))
				{
					this.factories[attribute.Type] = (IUIFactory)Activator.CreateInstance(type);
				}
			}
		}

		/// <summary>
		/// Replaces an open UI of the same type. Null when no factory knows the type or the factory
		/// gives null.
		/// </summary>
		public UI Create(string type)
		{
			IUIFactory factory;
			if (!this.factories.TryGetValue(type, out factory))
			{
				Log.Error($"UIComponent|no UIFactory for {type}");
				return null;
			}
			this.Remove(type);
			UI ui = factory.Create(this.GetParent<Scene>(), type, null);
			if (ui == null)
			{
				return null;
			}
			ui.Parent = this;
			this.uis[type] = ui;
			return ui;
		}

		public UI Get(string type)
		{
			UI ui;
			this.uis.TryGetValue(type, out ui);
			return ui;
		}

		/// <summary>
		/// Disposes the open UI of that type (destroying its object), then tells its factory.
		/// </summary>
		public void Remove(string type)
		{
			UI ui;
			if (!this.uis.TryGetValue(type, out ui))
			{
				return;
			}
			this.uis.Remove(type);
			ui.Dispose();
			this.factories[type].Remove(type);
		}

		public override void Dispose()
		{
			if (this.IsDisposed)
			{
				return;
			}
			foreach (string type in this.uis.Keys.ToArray())
			{
				this.Remove(type);
			}
			base.Dispose();
		}
	}
}
