/*
 * Finds systems and event handlers in the added assemblies by reflection, and drives the
 * components that ComponentFactory registers. Each new component's InstanceId goes into
 * allComponents and into the start, update and late-update queues. Update and LateUpdate walk
 * those queues and run the systems kept for the component's exact type. A component disposed
 * through Remove is dropped from a queue the next time that queue reaches it. Run passes a named
 * event to every handler whose AEvent shape matches the arguments given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ETModel
{
	/// <summary>
	/// Key under which Add keeps an assembly; adding again under the same key replaces the kept
	/// one.
	/// </summary>
	public enum DLLType
	{
		Model,
	}

	/// <summary>
	/// Marks a class that EventSystem.Add instantiates as an Awake/Start/Update/LateUpdate system.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ObjectSystemAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks an AEvent handler run by EventSystem.Run(type, ...).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class EventAttribute : Attribute
	{
		/// <summary>
		/// The event name Run looks handlers up by; one class may carry several of these
		/// attributes.
		/// </summary>
		public string Type { get; }

		public EventAttribute(string type)
		{
			this.Type = type;
		}
	}

	internal interface ISystem
	{
		/// <summary>
		/// The exact component type the system serves; a system for a base class is not run for
		/// derived types, since lookup uses component.GetType().
		/// </summary>
		Type Type();
	}

	internal interface IAwakeSystem : ISystem
	{
		void Run(object self);
	}

	internal interface IAwakeSystem<A> : ISystem
	{
		void Run(object self, A a);
	}

	internal interface IStartSystem : ISystem
	{
		void Run(object self);
	}

	internal interface IUpdateSystem : ISystem
	{
		void Run(object self);
	}

	internal interface ILateUpdateSystem : ISystem
	{
		void Run(object self);
	}

	public abstract class AwakeSystem<T> : IAwakeSystem
	{
		Type ISystem.Type() { return typeof(T); }
		/// <summary>
		/// The cast holds because SystemsOf returns only systems kept under the component's own
		/// type.
		/// </summary>
		void IAwakeSystem.Run(object self) { this.Awake((T)self); }
		public abstract void Awake(T self);
	}

	public abstract class AwakeSystem<T, A> : IAwakeSystem<A>
	{
		Type ISystem.Type() { return typeof(T); }
		/// <summary>
		/// Reached only through Awake&lt;A&gt; with the same A, so a Create whose argument type
		/// differs runs no such system.
		/// </summary>
		void IAwakeSystem<A>.Run(object self, A a) { this.Awake((T)self, a); }
		public abstract void Awake(T self, A a);
	}

	public abstract class StartSystem<T> : IStartSystem
	{
		Type ISystem.Type() { return typeof(T); }
		void IStartSystem.Run(object self) { this.Start((T)self); }
		public abstract void Start(T self);
	}

	public abstract class UpdateSystem<T> : IUpdateSystem
	{
		Type ISystem.Type() { return typeof(T); }
		void IUpdateSystem.Run(object self) { this.Update((T)self); }
		public abstract void Update(T self);
	}

	public abstract class LateUpdateSystem<T> : ILateUpdateSystem
	{
		Type ISystem.Type() { return typeof(T); }
		void ILateUpdateSystem.Run(object self) { this.LateUpdate((T)self); }
		public abstract void LateUpdate(T self);
	}

	public abstract class AEvent
	{
		public abstract void Run();
	}

	public abstract class AEvent<A>
	{
		public abstract void Run(A a);
	}

	public abstract class AEvent<A, B>
	{
		public abstract void Run(A a, B b);
	}

	/// <summary>
	/// Holds the systems and event handlers found in the added assemblies and the live components.
	/// Systems match a component's exact type. A throwing system or handler is logged and the
	/// others still run.
	/// </summary>
	public sealed class EventSystem
	{
		private readonly Dictionary<DLLType, Assembly> assemblies = new Dictionary<DLLType, Assembly>();
		private readonly Dictionary<Type, List<ISystem>> systems = new Dictionary<Type, List<ISystem>>();
		private readonly Dictionary<string, List<object>> events = new Dictionary<string, List<object>>();
		/// <summary>
		/// Live components by InstanceId; the queues hold only ids, so a removed component leaves
		/// them lazily in RunQueue.
		/// </summary>
		private readonly Dictionary<long, Component> allComponents = new Dictionary<long, Component>();
		/// <summary>
		/// Not re-queued after a run, so each component's Start runs at most once.
		/// </summary>
		private readonly Queue<long> starts = new Queue<long>();
		private readonly Queue<long> updates = new Queue<long>();
		private readonly Queue<long> lateUpdates = new Queue<long>();

		/// <summary>
		/// Keeps the assembly under dllType and collects again, from all kept assemblies, every
		/// [ObjectSystem] system and [Event] handler.
		/// </summary>
		public void Add(DLLType dllType, Assembly assembly)
		{
			this.assemblies[dllType] = assembly;
			// Each Add rebuilds both maps from every kept assembly, so all systems and handlers
			// are created anew and earlier instances are dropped.
			this.systems.Clear();
			this.events.Clear();

			foreach (Assembly asm in this.assemblies.Values)
			{
				foreach (Type type in asm.GetTypes())
				{
					// Abstract types, including the generic system and AEvent bases, are skipped
					// because Activator cannot create them.
					if (type.IsAbstract)
					{
						continue;
					}

					if (type.IsDefined(typeof(ObjectSystemAttribute), false))
					{
						// A class marked [ObjectSystem] that does not implement ISystem gives null
						// here and is left out.
						ISystem system = Activator.CreateInstance(type) as ISystem;
						if (system != null)
						{
							AddTo(this.systems, system.Type(), system);
						}
					}

					object handler = null;
					foreach (EventAttribute attribute in type.GetCustomAttributes(typeof(EventAttribute), false))
					{
						// Created once per class and shared by all its event names, so state in a
						// handler is common to them.
						handler = handler ?? Activator.CreateInstance(type);
						AddTo(this.events, attribute.Type, handler);
					}
				}
			}
		}

		public Type[] GetTypes(DLLType dllType)
		{
			Assembly assembly;
			// An unknown key gives an empty array.
			return this.assemblies.TryGetValue(dllType, out assembly) ? assembly.GetTypes() : new Type[0];
		}

		/// <summary>
		/// Every live component is queued for Start (once), Update and LateUpdate; whether it has
		/// such a system is looked up when they run, so systems added later still apply.
		/// </summary>
		public void Register(Component component)
		{
			this.allComponents[component.InstanceId] = component;
			this.starts.Enqueue(component.InstanceId);
			this.updates.Enqueue(component.InstanceId);
			this.lateUpdates.Enqueue(component.InstanceId);
		}

		public void Remove(long instanceId)
		{
			this.allComponents.Remove(instanceId);
		}

		public void Awake(Component component)
		{
			foreach (IAwakeSystem system in this.SystemsOf<IAwakeSystem>(component))
			{
				system.Run(component);
			}
		}

		public void Awake<A>(Component component, A a)
		{
			foreach (IAwakeSystem<A> system in this.SystemsOf<IAwakeSystem<A>>(component))
			{
				system.Run(component, a);
			}
		}

		/// <summary>
		/// Runs Start for components made since the last call, then Update for those alive. A
		/// component made during this call is started and updated from the next call on.
		/// </summary>
		public void Update()
		{
			// Start first, so a component created in the previous frame runs Start before its
			// first Update in the same call.
			this.RunQueue<IStartSystem>(this.starts, false, (s, c) => s.Run(c));
			this.RunQueue<IUpdateSystem>(this.updates, true, (s, c) => s.Run(c));
		}

		public void LateUpdate()
		{
			this.RunQueue<ILateUpdateSystem>(this.lateUpdates, true, (s, c) => s.Run(c));
		}

		public void Run(string type)
		{
			foreach (object handler in this.HandlersOf(type))
			{
				AEvent e = handler as AEvent;
				if (this.CheckHandler(type, handler, e != null))
				{
					try
					{
						e.Run();
					}
					catch (Exception ex)
					{
						Log.Exp($"event {type} exp:", ex);
					}
				}
			}
		}

		public void Run<A>(string type, A a)
		{
			foreach (object handler in this.HandlersOf(type))
			{
				AEvent<A> e = handler as AEvent<A>;
				if (this.CheckHandler(type, handler, e != null))
				{
					try
					{
						e.Run(a);
					}
					catch (Exception ex)
					{
						Log.Exp($"event {type} exp:", ex);
					}
				}
			}
		}

		public void Run<A, B>(string type, A a, B b)
		{
			foreach (object handler in this.HandlersOf(type))
			{
				AEvent<A, B> e = handler as AEvent<A, B>;
				if (this.CheckHandler(type, handler, e != null))
				{
					try
					{
						e.Run(a, b);
					}
					catch (Exception ex)
					{
						Log.Exp($"event {type} exp:", ex);
					}
				}
			}
		}

		private object[] HandlersOf(string type)
		{
			List<object> list;
			// A copy, so a handler that adds handlers or calls Add does not break the loop in Run.
			return this.events.TryGetValue(type, out list) ? list.ToArray() : new object[0];
		}

		private bool CheckHandler(string type, object handler, bool matches)
		{
			if (!matches)
			{
				// A handler of another arity or argument types is logged on every such Run and
				// skipped.
				Log.Error($"event {type}: {handler.GetType().Name} does not take these arguments");
			}
			return matches;
		}

		private T[] SystemsOf<T>(Component component) where T : class
		{
			List<ISystem> list;
			if (!this.systems.TryGetValue(component.GetType(), out list))
			{
				return new T[0];
			}
			// One type's list mixes every kind of system; OfType keeps only the kind asked for.
			// Example: a type with Awake and Update systems yields one entry for IUpdateSystem.
			return list.OfType<T>().ToArray();
		}

		private void RunQueue<T>(Queue<long> queue, bool keep, Action<T, Component> run) where T : class
		{
			// Only the ids present at the start are handled. Example: 3 ids and one component
			// created by a system means 3 runs now, with the re-queued ids and the new one waiting
			// for the next call.
			int count = queue.Count;
			while (count-- > 0)
			{
				long instanceId = queue.Dequeue();
				Component component;
				if (!this.allComponents.TryGetValue(instanceId, out component))
				{
					continue;
				}
				if (keep)
				{
					// Re-queued at the back before its systems run, keeping it for the next call.
					queue.Enqueue(instanceId);
				}
				foreach (T system in this.SystemsOf<T>(component))
				{
					try
					{
						run(system, component);
					}
					catch (Exception e)
					{
						Log.Exp($"{typeof(T).Name} {component.GetType().Name} exp:", e);
					}
				}
			}
		}

		private static void AddTo<K, V>(Dictionary<K, List<V>> map, K key, V value)
		{
			List<V> list;
			if (!map.TryGetValue(key, out list))
			{
				list = new List<V>();
				map.Add(key, list);
			}
			list.Add(value);
		}
	}
}
