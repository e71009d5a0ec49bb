// Stand-in for ToLua's ToLua class: reads C# values from the current call's Lua stack and pushes
// C# values onto it. C# objects become MoonSharp userdata read through LuaState's registrations;
// numbers, strings, booleans and enums (as their number) become plain Lua values; arrays become
// Lua sequences; a delegate made from a Lua function goes back as that function.
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using MoonSharp.Interpreter;

namespace LuaInterface
{
	public static class ToLua
	{
		static readonly ConditionalWeakTable<Delegate, LuaDelegateTarget> luaDelegates = new ConditionalWeakTable<Delegate, LuaDelegateTarget>();

		public static void CheckArgsCount(IntPtr L, int count)
		{
			int top = LuaDLL.lua_gettop(L);
			if (top != count)
			{
				throw new LuaException(string.Format("no overload for method takes '{0}' arguments", top));
			}
		}

		/// <summary>A string, or a number's text; nil gives null; anything else is an error.</summary>
		public static string CheckString(IntPtr L, int stackPos)
		{
			DynValue v = CallFrames.Get(L).At(stackPos);
			switch (v.Type)
			{
				case DataType.Nil:
				case DataType.Void:
					return null;
				case DataType.String:
				case DataType.Number:
					return v.CastToString();
				default:
					throw new LuaException(BadArgument(stackPos, "string", v));
			}
		}

		public static object CheckObject<T>(IntPtr L, int stackPos)
		{
			return CheckObject(L, stackPos, typeof(T));
		}

		/// <summary>A C# object of that type, or nil (null); any other value is an error.</summary>
		public static object CheckObject(IntPtr L, int stackPos, Type type)
		{
			DynValue v = CallFrames.Get(L).At(stackPos);
			if (v.IsNil())
			{
				return null;
			}
			if (v.Type == DataType.UserData && v.UserData.Object != null && type.IsInstanceOfType(v.UserData.Object))
			{
				return v.UserData.Object;
			}
			throw new LuaException(BadArgument(stackPos, TypeName(type), v));
		}

		/// <summary>userdata: its object; string, number (double), boolean: boxed; nil: null; table: the Table.</summary>
		public static object ToObject(IntPtr L, int stackPos)
		{
			return ToObjectValue(CallFrames.Get(L).At(stackPos));
		}

		/// <summary>A Lua function as a delegate of type T calling it; nil gives null.</summary>
		public static T CheckDelegate<T>(IntPtr L, int stackPos)
		{
			CallFrame frame = CallFrames.Get(L);
			DynValue v = frame.At(stackPos);
			if (v.IsNil())
			{
				return default(T);
			}
			if (v.Type == DataType.Function || v.Type == DataType.ClrFunction)
			{
				return (T)(object)MakeDelegate(typeof(T), frame.State, v);
			}
			if (v.Type == DataType.UserData && v.UserData.Object is T)
			{
				return (T)v.UserData.Object;
			}
			throw new LuaException(BadArgument(stackPos, TypeName(typeof(T)), v));
		}

		/// <summary>A Lua sequence of T objects (or a pushed T[]) as a T[]; nil gives null.</summary>
		public static T[] CheckObjectArray<T>(IntPtr L, int stackPos)
		{
			DynValue v = CallFrames.Get(L).At(stackPos);
			if (v.IsNil())
			{
				return null;
			}
			if (v.Type == DataType.UserData && v.UserData.Object is T[])
			{
				return (T[])v.UserData.Object;
			}
			if (v.Type != DataType.Table)
			{
				throw new LuaException(BadArgument(stackPos, TypeName(typeof(T)) + "[]", v));
			}
			int n = v.Table.Length;
			T[] result = new T[n];
			for (int i = 1; i <= n; i++)
			{
				DynValue item = v.Table.Get(i);
				object o = ToObjectValue(item);
				if (o != null && !(o is T))
				{
					throw new LuaException(BadArgument(stackPos, TypeName(typeof(T)) + "[]", item));
				}
				result[i - 1] = o == null ? default(T) : (T)o;
			}
			return result;
		}

		/// <summary>
		/// Enums go to Lua as their number here, unlike ToLua, which pushes an enum value as
		/// userdata.
		/// </summary>
		public static void Push(IntPtr L, Enum e)
		{
			CallFrames.Get(L).Push(ToDynValue(null, e));
		}

		/// <summary>A destroyed (or null) object goes to Lua as nil.</summary>
		public static void Push(IntPtr L, UnityEngine.Object obj)
		{
			CallFrame frame = CallFrames.Get(L);
			frame.Push(ToDynValue(frame.State, obj));
		}

		public static void Push(IntPtr L, Delegate d)
		{
			CallFrame frame = CallFrames.Get(L);
			frame.Push(ToDynValue(frame.State, d));
		}

		/// <summary>
		/// The array is copied into a new Lua sequence starting at index 1, so Lua's writes to it
		/// never reach the C# array; ToLua instead pushes the array itself as userdata.
		/// </summary>
		public static void Push(IntPtr L, Array array)
		{
			CallFrame frame = CallFrames.Get(L);
			frame.Push(ToDynValue(frame.State, array));
		}

		public static void PushObject(IntPtr L, object obj)
		{
			CallFrame frame = CallFrames.Get(L);
			frame.Push(ToDynValue(frame.State, obj));
		}

		public static void PushSealed<T>(IntPtr L, T obj)
		{
			PushObject(L, obj);
		}

		/// <summary>A struct as userdata whose public fields and properties read by name.</summary>
		public static void PushValue<T>(IntPtr L, T value) where T : struct
		{
			CallFrame frame = CallFrames.Get(L);
			frame.Push(UserData.Create(value, frame.State.Descriptor));
		}

		/// <summary>__tostring: pushes slot 1's ToString().</summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int op_ToString(IntPtr L)
		{
			object o = ToObject(L, 1);
			LuaDLL.lua_pushstring(L, o == null ? "null" : o.ToString());
			return 1;
		}

		internal static string BadArgument(int stackPos, string expected, DynValue got)
		{
			string gotName = got.Type == DataType.UserData && got.UserData.Object != null
				? TypeName(got.UserData.Object.GetType())
				: (got.Type == DataType.Void ? "no value" : got.Type.ToLuaTypeString());
			return string.Format("bad argument #{0} ({1} expected, got {2})", stackPos, expected, gotName);
		}

		static string TypeName(Type t)
		{
			if (!t.IsGenericType)
			{
				return t.FullName ?? t.Name;
			}
			string name = t.GetGenericTypeDefinition().FullName;
			name = name.Substring(0, name.IndexOf('`'));
			return name + "<" + string.Join(",", Array.ConvertAll(t.GetGenericArguments(), TypeName)) + ">";
		}

		internal static object ToObjectValue(DynValue v)
		{
			if (v == null || v.IsNil())
			{
				return null;
			}
			if (v.Type == DataType.UserData)
			{
				return v.UserData.Object;
			}
			return v.ToObject();
		}

		/// <summary>A C# value as a Lua value; state may be null only for values that need no userdata.</summary>
		internal static DynValue ToDynValue(LuaState state, object o)
		{
			if (o == null)
			{
				return DynValue.Nil;
			}
			DynValue dv = o as DynValue;
			if (dv != null)
			{
				return dv;
			}
			UnityEngine.Object uo = o as UnityEngine.Object;
			if (!ReferenceEquals(uo, null) && uo == null)
			{
				return DynValue.Nil;
			}
			if (o is string)
			{
				return DynValue.NewString((string)o);
			}
			if (o is bool)
			{
				return DynValue.NewBoolean((bool)o);
			}
			if (o is Enum)
			{
				return DynValue.NewNumber(Convert.ToDouble(o));
			}
			if (o is char)
			{
				return DynValue.NewString(o.ToString());
			}
			if (o is sbyte || o is byte || o is short || o is ushort || o is int || o is uint
				|| o is long || o is ulong || o is float || o is double || o is decimal)
			{
				return DynValue.NewNumber(Convert.ToDouble(o));
			}
			Delegate d = o as Delegate;
			if (d != null)
			{
				LuaDelegateTarget target;
				if (d.GetInvocationList().Length == 1 && luaDelegates.TryGetValue(d, out target))
				{
					return target.Function;
				}
				return DynValue.NewCallback(new CallbackFunction((ctx, args) => CallDelegate(state, d, args), d.Method.Name));
			}
			Array array = o as Array;
			if (array != null)
			{
				Table t = new Table(state.Script);
				int i = 1;
				foreach (object item in array)
				{
					t.Set(i++, ToDynValue(state, item));
				}
				return DynValue.NewTable(t);
			}
			if (o is Table)
			{
				return DynValue.NewTable((Table)o);
			}
			return UserData.Create(o, state.Descriptor);
		}

		/// <summary>A Lua value as a C# value of the given type.</summary>
		internal static object ToCSharp(LuaState state, DynValue v, Type type)
		{
			if (type == typeof(void))
			{
				return null;
			}
			if (v == null || v.IsNil())
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type == typeof(DynValue))
			{
				return v;
			}
			if (typeof(Delegate).IsAssignableFrom(type) && (v.Type == DataType.Function || v.Type == DataType.ClrFunction))
			{
				return MakeDelegate(type, state, v);
			}
			object o = ToObjectValue(v);
			if (type.IsInstanceOfType(o))
			{
				return o;
			}
			Type target = Nullable.GetUnderlyingType(type) ?? type;
			if (target.IsEnum && v.Type == DataType.Number)
			{
				return Enum.ToObject(target, (long)v.Number);
			}
			if (target == typeof(string) && v.Type == DataType.Number)
			{
				return v.CastToString();
			}
			if (target.IsPrimitive && v.Type == DataType.Number)
			{
				return Convert.ChangeType(v.Number, target);
			}
			throw new LuaException(string.Format("cannot convert a Lua {0} to {1}", v.Type.ToLuaTypeString(), TypeName(type)));
		}

		static DynValue CallDelegate(LuaState state, Delegate d, CallbackArguments args)
		{
			ParameterInfo[] ps = d.GetType().GetMethod("Invoke").GetParameters();
			object[] values = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				values[i] = ToCSharp(state, args.RawGet(i, true) ?? DynValue.Nil, ps[i].ParameterType);
			}
			object result;
			try
			{
				result = d.DynamicInvoke(values);
			}
			catch (TargetInvocationException e)
			{
				throw new ScriptRuntimeException(e.InnerException.Message);
			}
			return ToDynValue(state, result);
		}

		internal static Delegate MakeDelegate(Type delegateType, LuaState state, DynValue function)
		{
			MethodInfo invoke = delegateType.GetMethod("Invoke");
			ParameterInfo[] ps = invoke.GetParameters();
			ParameterExpression[] parameters = new ParameterExpression[ps.Length];
			Expression[] boxed = new Expression[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				parameters[i] = Expression.Parameter(ps[i].ParameterType, ps[i].Name);
				boxed[i] = Expression.Convert(parameters[i], typeof(object));
			}
			LuaDelegateTarget target = new LuaDelegateTarget(state, function, invoke.ReturnType);
			Expression call = Expression.Call(Expression.Constant(target), typeof(LuaDelegateTarget).GetMethod("Call"),
				Expression.NewArrayInit(typeof(object), boxed));
			Expression body = invoke.ReturnType == typeof(void) ? call : Expression.Convert(call, invoke.ReturnType);
			Delegate d = Expression.Lambda(delegateType, body, parameters).Compile();
			luaDelegates.Add(d, target);
			return d;
		}
	}

	/// <summary>What a delegate made from a Lua function calls.</summary>
	internal sealed class LuaDelegateTarget
	{
		readonly LuaState state;
		readonly Type returnType;
		internal readonly DynValue Function;

		internal LuaDelegateTarget(LuaState state, DynValue function, Type returnType)
		{
			this.state = state;
			this.returnType = returnType;
			Function = function;
		}

		public object Call(object[] args)
		{
			DynValue[] values = new DynValue[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				values[i] = ToLua.ToDynValue(state, args[i]);
			}
			DynValue result;
			try
			{
				result = state.Script.Call(Function, values);
			}
			catch (InterpreterException e)
			{
				throw new LuaException(e.DecoratedMessage ?? e.Message, e);
			}
			return ToLua.ToCSharp(state, result.ToScalar(), returnType);
		}
	}
}
