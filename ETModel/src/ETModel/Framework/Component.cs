using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ETModel
{
	/// <summary>
	/// Base of every framework object. InstanceId is non-zero while alive and new on every fetch
	/// from the pool, so a saved id tells whether the object was disposed or reused since.
	/// </summary>
	public abstract class Component : IDisposable
	{
		private static long s_LastId;

		public long InstanceId { get; internal set; }

		public bool IsDisposed
		{
			get
			{
				return this.InstanceId == 0;
			}
		}

		public Component Parent { get; set; }

		internal bool IsFromPool { get; set; }

		protected Component()
		{
			this.InstanceId = NewId();
		}

		internal static long NewId()
		{
			return Interlocked.Increment(ref s_LastId);
		}

		public T GetParent<T>() where T : Component
		{
			return this.Parent as T;
		}

		/// <summary>
		/// Unregisters from the event system, leaves the parent entity (so GetComponent no longer
		/// finds it) and goes back to the pool when it came from there. Later calls do nothing.
		/// </summary>
		public virtual void Dispose()
		{
			if (this.IsDisposed)
			{
				return;
			}

			Game.EventSystem.Remove(this.InstanceId);
			this.InstanceId = 0;

			Entity entity = this.Parent as Entity;
			if (entity != null)
			{
				entity.Detach(this);
			}
			this.Parent = null;

			if (this.IsFromPool)
			{
				Game.ObjectPool.Recycle(this);
			}
		}
	}

	/// <summary>
	/// A component that holds other components, one per type.
	/// </summary>
	public class Entity : Component
	{
		private readonly Dictionary<Type, Component> components = new Dictionary<Type, Component>();

		public long Id { get; set; }

		public Entity()
		{
			this.Id = this.InstanceId;
		}

		public Entity(long id)
		{
			this.Id = id;
		}

		/// <summary>
		/// Creates K through ComponentFactory with this entity as parent (so its Awake system can
		/// use GetParent). Adding a type twice throws.
		/// </summary>
		public K AddComponent<K>() where K : Component, new()
		{
			if (this.components.ContainsKey(typeof(K)))
			{
				throw new Exception($"AddComponent, component already exist: {typeof(K).Name}");
			}
			K component = ComponentFactory.CreateWithParent<K>(this);
			this.components.Add(typeof(K), component);
			return component;
		}

		public K GetComponent<K>() where K : Component
		{
			Component component;
			this.components.TryGetValue(typeof(K), out component);
			return component as K;
		}

		internal void Detach(Component component)
		{
			Component held;
			if (this.components.TryGetValue(component.GetType(), out held) && held == component)
			{
				this.components.Remove(component.GetType());
			}
		}

		/// <summary>
		/// Disposes every component first, then the entity itself.
		/// </summary>
		public override void Dispose()
		{
			if (this.IsDisposed)
			{
				return;
			}

			foreach (Component component in this.components.Values.ToArray())
			{
				component.Dispose();
			}
			this.components.Clear();

			base.Dispose();
		}
	}

	/// <summary>
	/// Disposed components kept by type for reuse.
	/// </summary>
	public class ObjectPool
	{
		private readonly Dictionary<Type, Queue<Component>> pool = new Dictionary<Type, Queue<Component>>();

		/// <summary>
		/// A recycled instance (with a new InstanceId, and Id for entities) or a new one.
		/// </summary>
		public T Fetch<T>() where T : Component, new()
		{
			Queue<Component> queue;
			T component;
			if (this.pool.TryGetValue(typeof(T), out queue) && queue.Count > 0)
			{
				component = (T)queue.Dequeue();
				component.InstanceId = Component.NewId();
				Entity entity = component as Entity;
				if (entity != null)
				{
					entity.Id = component.InstanceId;
				}
			}
			else
			{
				component = new T();
			}
			component.IsFromPool = true;
			return component;
		}

		public void Recycle(Component component)
		{
			Queue<Component> queue;
			if (!this.pool.TryGetValue(component.GetType(), out queue))
			{
				queue = new Queue<Component>();
				this.pool.Add(component.GetType(), queue);
			}
			queue.Enqueue(component);
		}
	}

	/// <summary>
	/// Makes components: fetch from the pool, register with the event system, run Awake systems.
	/// </summary>
	public static class ComponentFactory
	{
		public static T CreateWithParent<T>(Component parent) where T : Component, new()
		{
			T component = Fetch<T>(parent);
			Game.EventSystem.Awake(component);
			return component;
		}

		public static T Create<T>() where T : Component, new()
		{
			return CreateWithParent<T>(null);
		}

		public static T Create<T, A>(A a) where T : Component, new()
		{
			T component = Fetch<T>(null);
			Game.EventSystem.Awake(component, a);
			return component;
		}

		private static T Fetch<T>(Component parent) where T : Component, new()
		{
			T component = Game.ObjectPool.Fetch<T>();
			component.Parent = parent;
			Game.EventSystem.Register(component);
			return component;
		}
	}
}
