// Stand-in for ToLua's LuaState, over MoonSharp's Script: runs Lua text and files, and holds the
// class tables that the wraps register (BeginClass/RegFunction/RegVar/EndClass, static libs).
// C# objects in Lua are userdata read through ObjectDescriptor: a key is looked up among the
// functions and vars registered for the object's runtime type, then its base types'.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Loaders;
using MoonSharp.Interpreter.Platforms;

namespace LuaInterface
{
	public class LuaState : IDisposable
	{
		sealed class Var
		{
			public LuaCSFunction Get;
			public LuaCSFunction Set;
		}

		sealed class ClassInfo
		{
			public Type Type;
			public Type BaseType;
			public Table Table;
			public readonly Dictionary<string, DynValue> Functions = new Dictionary<string, DynValue>();
			public readonly Dictionary<string, Var> Vars = new Dictionary<string, Var>();
		}

		readonly Dictionary<Type, ClassInfo> classes = new Dictionary<Type, ClassInfo>();
		ClassInfo current;

		/// <summary>The MoonSharp interpreter behind this state.</summary>
		public Script Script { get; private set; }

		internal readonly IUserDataDescriptor Descriptor;

		static LuaState()
		{
			// MoonSharp takes any loaded UnityEngine assembly for the real engine: it would limit
			// io/os and look for scripts through Unity's Resources (printing that it can't). Lua
			// here gets the standard platform and reads files from disk, as native Lua does.
			TextWriter console = Console.Out;
			Console.SetOut(TextWriter.Null);
			try
			{
				Script.GlobalOptions.Platform = new StandardPlatformAccessor();
				Script.DefaultOptions.ScriptLoader = new FileSystemScriptLoader();
			}
			finally
			{
				Console.SetOut(console);
			}
		}

		public LuaState()
		{
			Script = new Script();
			Script.Options.DebugPrint = s => UnityEngine.Debug.Log(s);
			Descriptor = new ObjectDescriptor(this);
		}

		public void Start()
		{
		}

		public void DoString(string chunk, string chunkName = "LuaState.DoString")
		{
			try
			{
				Script.DoString(chunk, null, chunkName);
			}
			catch (InterpreterException e)
			{
				throw new LuaException(e.DecoratedMessage ?? e.Message, e);
			}
		}

		/// <summary>Reads the file and runs it.</summary>
		public void DoFile(string fileName)
		{
			DoString(File.ReadAllText(fileName), fileName);
		}

		/// <summary>A global by its dotted name, as a C# value; setting pushes a C# value there.</summary>
		public object this[string fullPath]
		{
			get
			{
				string[] names = fullPath.Split('.');
				DynValue v = DynValue.NewTable(Script.Globals);
				foreach (string n in names)
				{
					if (v.Type != DataType.Table)
					{
						return null;
					}
					v = v.Table.Get(n);
				}
				return ToLua.ToObjectValue(v);
			}
			set
			{
				int dot = fullPath.LastIndexOf('.');
				Table owner = dot < 0 ? Script.Globals : TableAt(fullPath.Substring(0, dot));
				owner.Set(fullPath.Substring(dot + 1), ToLua.ToDynValue(this, value));
			}
		}

		/// <summary>Opens the class table of t under name (default: t's full name, dots nesting tables).</summary>
		public void BeginClass(Type t, Type baseType, string name = null)
		{
			ClassInfo info;
			if (!classes.TryGetValue(t, out info))
			{
				info = new ClassInfo { Type = t };
				classes[t] = info;
			}
			info.BaseType = baseType;
			Open(info, name ?? t.FullName.Replace('+', '.'));
		}

		public void EndClass()
		{
			current = null;
		}

		/// <summary>Opens a table of static functions and vars (a static class) under name.</summary>
		public void BeginStaticLibs(string name)
		{
			Open(new ClassInfo(), name);
		}

		public void EndStaticLibs()
		{
			current = null;
		}

		public void RegFunction(string name, LuaCSFunction func)
		{
			ClassInfo info = Current();
			DynValue f = DynValue.NewCallback(new CallbackFunction((ctx, args) => Call(func, args.GetArray(0)), name));
			info.Functions[name] = f;
			info.Table.Set(name, f);
		}

		/// <summary>A var read through get and written through set; a null set makes it read-only.</summary>
		public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
		{
			Current().Vars[name] = new Var { Get = get, Set = set };
		}

		public void Dispose()
		{
			classes.Clear();
			current = null;
			Script = null;
		}

		ClassInfo Current()
		{
			if (current == null)
			{
				throw new LuaException("RegFunction/RegVar outside BeginClass or BeginStaticLibs");
			}
			return current;
		}

		void Open(ClassInfo info, string name)
		{
			if (info.Table == null)
			{
				info.Table = TableAt(name);
				Table meta = new Table(Script);
				meta.Set("__index", DynValue.NewCallback((ctx, args) => StaticGet(info, args[0], args[1])));
				meta.Set("__newindex", DynValue.NewCallback((ctx, args) => StaticSet(info, args[0], args[1], args[2])));
				info.Table.MetaTable = meta;
			}
			current = info;
		}

		/// <summary>The table at a dotted global name, making the missing ones.</summary>
		Table TableAt(string fullPath)
		{
			Table t = Script.Globals;
			foreach (string n in fullPath.Split('.'))
			{
				DynValue v = t.RawGet(n);
				if (v == null || v.Type != DataType.Table)
				{
					v = DynValue.NewTable(Script);
					t.Set(n, v);
				}
				t = v.Table;
			}
			return t;
		}

		DynValue StaticGet(ClassInfo info, DynValue table, DynValue key)
		{
			if (key.Type != DataType.String)
			{
				return DynValue.Nil;
			}
			DynValue f;
			Var var;
			if (Find(info, key.String, out f, out var))
			{
				if (f != null)
				{
					return f;
				}
				// Slot 1 is the object; read on the class table there is none.
				return Call(var.Get, new[] { DynValue.Nil }).ToScalar();
			}
			return DynValue.Nil;
		}

		DynValue StaticSet(ClassInfo info, DynValue table, DynValue key, DynValue value)
		{
			DynValue f;
			Var var;
			if (key.Type == DataType.String && Find(info, key.String, out f, out var) && var != null)
			{
				SetVar(var, key.String, DynValue.Nil, value);
			}
			else
			{
				table.Table.Set(key, value);
			}
			return DynValue.Void;
		}

		void SetVar(Var var, string name, DynValue target, DynValue value)
		{
			if (var.Set == null)
			{
				throw new ScriptRuntimeException(string.Format("property '{0}' is read-only", name));
			}
			Call(var.Set, new[] { target, value });
		}

		/// <summary>Looks name up in info's registrations, then in its base types'.</summary>
		bool Find(ClassInfo info, string name, out DynValue function, out Var var)
		{
			function = null;
			var = null;
			if (info.Functions.TryGetValue(name, out function))
			{
				return true;
			}
			if (info.Vars.TryGetValue(name, out var))
			{
				return true;
			}
			if (info.Type == null)
			{
				return false;
			}
			return FindInType(info.BaseType ?? info.Type.BaseType, name, out function, out var);
		}

		bool FindInType(Type type, string name, out DynValue function, out Var var)
		{
			function = null;
			var = null;
			for (Type t = type; t != null; )
			{
				ClassInfo info;
				if (classes.TryGetValue(t, out info))
				{
					return Find(info, name, out function, out var);
				}
				t = t.BaseType;
			}
			return false;
		}

		/// <summary>Calls a C# function with args as its stack, returning what it says it returned.</summary>
		internal DynValue Call(LuaCSFunction func, IList<DynValue> args)
		{
			CallFrame frame = new CallFrame(this, args);
			IntPtr L = CallFrames.Open(frame);
			int n;
			try
			{
				n = func(L);
			}
			catch (ScriptRuntimeException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new ScriptRuntimeException(e.Message);
			}
			finally
			{
				CallFrames.Close(L);
			}
			if (frame.Error != null)
			{
				throw new ScriptRuntimeException(frame.Error);
			}
			n = Math.Min(Math.Max(n, 0), frame.Stack.Count);
			if (n == 0)
			{
				return DynValue.Void;
			}
			if (n == 1)
			{
				return frame.Stack[frame.Stack.Count - 1];
			}
			return DynValue.NewTuple(frame.Stack.GetRange(frame.Stack.Count - n, n).ToArray());
		}

		/// <summary>How Lua sees a C# object: by the registrations of its type and base types.</summary>
		sealed class ObjectDescriptor : IUserDataDescriptor
		{
			readonly LuaState state;

			public ObjectDescriptor(LuaState state)
			{
				this.state = state;
			}

			public string Name { get { return "LuaInterface.Object"; } }

			public Type Type { get { return typeof(object); } }

			public DynValue Index(Script script, object obj, DynValue index, bool isDirectIndexing)
			{
				if (index.Type != DataType.String)
				{
					return DynValue.Nil;
				}
				string name = index.String;
				DynValue f;
				Var var;
				if (state.FindInType(obj.GetType(), name, out f, out var))
				{
					if (f != null)
					{
						return f;
					}
					return state.Call(var.Get, new[] { UserData.Create(obj, this) }).ToScalar();
				}
				if (obj.GetType().IsValueType)
				{
					FieldInfo field = obj.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
					if (field != null)
					{
						return ToLua.ToDynValue(state, field.GetValue(obj));
					}
					PropertyInfo prop = obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
					if (prop != null && prop.CanRead && prop.GetIndexParameters().Length == 0)
					{
						return ToLua.ToDynValue(state, prop.GetValue(obj, null));
					}
				}
				return DynValue.Nil;
			}

			public bool SetIndex(Script script, object obj, DynValue index, DynValue value, bool isDirectIndexing)
			{
				string name = index.Type == DataType.String ? index.String : index.ToPrintString();
				DynValue f;
				Var var;
				if (index.Type == DataType.String && state.FindInType(obj.GetType(), name, out f, out var) && var != null)
				{
					state.SetVar(var, name, UserData.Create(obj, this), value);
					return true;
				}
				throw new ScriptRuntimeException(string.Format("field or property '{0}' does not exist in {1}", name, obj.GetType().FullName));
			}

			public string AsString(object obj)
			{
				return obj == null ? "null" : obj.ToString();
			}

			/// <summary>Registered functions named __eq, __tostring (any "__" name) act as metamethods.</summary>
			public DynValue MetaIndex(Script script, object obj, string metaname)
			{
				DynValue f;
				Var var;
				if (state.FindInType(obj.GetType(), metaname, out f, out var) && f != null)
				{
					return f;
				}
				return null;
			}

			public bool IsTypeCompatible(Type type, object obj)
			{
				return obj != null && type.IsInstanceOfType(obj);
			}
		}
	}
}
