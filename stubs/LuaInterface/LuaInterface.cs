// Stands in for uLua's LuaInterface names (LuaState, LuaFunction, LuaRegistrationHelper, [LuaGlobal]) over NLua.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace LuaInterface
{
	// A delegate type, so NLua hands a Lua function to C# parameters of this type (through LuaCall); Call/Dispose are extensions.
	public delegate object[] LuaFunction(params object[] args);

	public class LuaCall : NLua.Method.LuaDelegate
	{
		public object[] CallFunction(object[] args) { return Function == null ? null : Function.Call(args); }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class LuaGlobalAttribute : Attribute { }

	public static class LuaRegistrationHelper
	{
		public static void TaggedStaticMethods(LuaState lua, Type type)
		{
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
				if (m.IsDefined(typeof(LuaGlobalAttribute), false)) lua.lua.RegisterFunction(m.Name, m);
		}
	}

	// Scripts are read by the game's ResourceManager.LoadLuaFile (the lua bundle, or Resources on the pc path): DoFile("config/main.lua")
	// reads config/main.lua.txt, require "config/x" reads config/x.lua.txt.
	public class LuaState
	{
		internal readonly NLua.Lua lua = new NLua.Lua();

		public LuaState()
		{
			lua.RegisterLuaDelegateType(typeof(LuaFunction), typeof(LuaCall));
			lua.LoadCLRPackage();
			lua.DoString("luanet.load_assembly('" + typeof(LuaState).Assembly.GetName().Name + "')");
			lua.RegisterFunction("package.resource_searcher", this, typeof(LuaState).GetMethod("Search", BindingFlags.NonPublic | BindingFlags.Instance));
			lua.DoString("table.insert(package.searchers, 2, package.resource_searcher)");
		}

		static string Text(string name)
		{
			TextAsset t = ResourceManager.inst.LoadLuaFile(name);
			return t == null ? null : t.text;
		}

		object Search(string module)
		{
			string name = module.Replace('.', '/') + ".lua", text = Text(name);
			return text == null ? "\n\tno resource '" + name + "'" : lua.LoadString(text, name);
		}

		public object[] DoFile(string fileName)
		{
			return lua.DoString(Text(fileName) ?? throw new FileNotFoundException("no Lua resource", fileName), fileName);
		}

		public object[] DoString(string chunk) { return lua.DoString(chunk); }

		public LuaFunction GetFunction(string name)
		{
			NLua.LuaFunction f = lua[name] as NLua.LuaFunction;
			return f == null ? null : new LuaCall { Function = f }.CallFunction;
		}
	}
}

public static class LuaFunctionExtensions
{
	public static object[] Call(this LuaInterface.LuaFunction f, params object[] args) { return f(args); }

	public static void Dispose(this LuaInterface.LuaFunction f)
	{
		NLua.LuaFunction fn = ((LuaInterface.LuaCall)f.Target).Function;
		if (fn != null) fn.Dispose();
	}
}
