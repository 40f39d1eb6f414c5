/*
 * Exposes the Common class to Lua through the ToLua binding layer: Register declares a Lua class
 * with six callable methods, a __tostring handler, four numeric constants and a read-only
 * GetInstance property. Each callback reads its arguments from the Lua stack by position, with
 * slot 1 always holding the Common receiver. It then calls the matching C# method, pushes one
 * return value and reports 1 as the result count. Exceptions raised while checking or calling are
 * turned into Lua errors by toluaL_exception rather than left to escape into native code.
 */
using System;
using LuaInterface;

public class CommonWrap
{
	public static void Register(LuaState L)
	{
		// Everything registered from here until EndClass goes into this class table, so new
		// entries have to be added before EndClass.
		L.BeginClass(typeof(Common), typeof(object), null);
		L.RegFunction("FindChildGameObjectByName", new LuaCSFunction(CommonWrap.FindChildGameObjectByName));
		L.RegFunction("IEScaleUp", new LuaCSFunction(CommonWrap.IEScaleUp));
		L.RegFunction("IEScaleDown", new LuaCSFunction(CommonWrap.IEScaleDown));
		L.RegFunction("IEColorChange_Slow", new LuaCSFunction(CommonWrap.IEColorChange_Slow));
		L.RegFunction("IEAlphaChange_Slow", new LuaCSFunction(CommonWrap.IEAlphaChange_Slow));
		L.RegFunction("IEUIAlphaChange_Show", new LuaCSFunction(CommonWrap.IEUIAlphaChange_Show));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		// The constants are passed as doubles, and the long decimals are float values widened to
		// double; 0.2f, for example, becomes 0.200000002980232.
		L.RegConstant("ScaleUpRate", 1.5);
		L.RegConstant("ScaleUpTime", 0.200000002980232);
		L.RegConstant("ScaleDownRate", 0.800000011920929);
		L.RegConstant("ScaleDownTime", 0.5);
		// A null setter leaves GetInstance readable from Lua with no setter registered.
		L.RegVar("GetInstance", new LuaCSFunction(CommonWrap.get_GetInstance), null);
		L.EndClass();
	}

	/// <summary>
	/// The attribute lets native Lua call this static method under AOT builds, and the int returned
	/// is the number of values pushed onto the Lua stack.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int FindChildGameObjectByName(IntPtr L)
	{
		int result;
		try
		{
			// Exactly three slots are expected, because colon syntax such as
			// common:FindChildGameObjectByName(go, "name") puts the instance in slot 1 ahead of
			// the two real arguments.
			ToLua.CheckArgsCount(L, 3);
			Common common = (Common)ToLua.CheckObject< Common>(L, 1);
			UnityEngine.GameObject gameObj = (UnityEngine.GameObject)ToLua.CheckObject(L, 2, typeof(UnityEngine.GameObject));
			string name = ToLua.CheckString(L, 3);
			UnityEngine.GameObject o = common.FindChildGameObjectByName(gameObj, name);
			ToLua.PushSealed< UnityEngine.GameObject>(L, o);
			result = 1;
		}
		catch (Exception e)
		{
			// The exception becomes a Lua error, and whatever toluaL_exception returns is handed
			// back as this callback's result.
			result = LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int IEScaleUp(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 4);
			Common common = (Common)ToLua.CheckObject< Common>(L, 1);
			UnityEngine.Transform transform = (UnityEngine.Transform)ToLua.CheckObject< UnityEngine.Transform>(L, 2);
			// luaL_checknumber yields a double that is narrowed to float here, so precision beyond
			// float range is lost.
			float scaleup = (float)LuaDLL.luaL_checknumber(L, 3);
			
			float uptime = (float)LuaDLL.luaL_checknumber(L, 4);
			// The enumerator is only created and pushed, not stepped, so the Lua side has to drive
			// or start it for any scaling to happen.
			System.Collections.IEnumerator o = common.IEScaleUp(transform, scaleup, uptime);
			ToLua.Push(L, o);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int IEScaleDown(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 4);
			Common common = (Common)ToLua.CheckObject< Common>(L, 1);
			UnityEngine.Transform transform = (UnityEngine.Transform)ToLua.CheckObject< UnityEngine.Transform>(L, 2);
			float scaledown = (float)LuaDLL.luaL_checknumber(L, 3);
			float downtime = (float)LuaDLL.luaL_checknumber(L, 4);
			System.Collections.IEnumerator o = common.IEScaleDown(transform, scaledown, downtime);
			ToLua.Push(L, o);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int IEColorChange_Slow(IntPtr L)
	{
		int result;
		try
		{
			// The overload is picked by argument count. Five arguments call with bChildrenObj
			// false, six read a boolean from slot 6, and any other count raises a Lua error.
			int num = LuaDLL.lua_gettop(L);
			if (num == 5)
			{
				Common common = (Common)ToLua.CheckObject< Common>(L, 1);
				UnityEngine.UI.Graphic ui = (UnityEngine.UI.Graphic)ToLua.CheckObject< UnityEngine.UI.Graphic>(L, 2);
				UnityEngine.Color color = ToLua.ToColor(L, 3);
				UnityEngine.Color color2 = ToLua.ToColor(L, 4);
				float overTime = (float)LuaDLL.luaL_checknumber(L, 5);
				System.Collections.IEnumerator o = common.IEColorChange_Slow(ui, color, color2, overTime, false);
				ToLua.Push(L, o);
				result = 1;
			}
			else if (num == 6)
			{
				Common common2 = (Common)ToLua.CheckObject< Common>(L, 1);
				UnityEngine.UI.Graphic ui2 = (UnityEngine.UI.Graphic)ToLua.CheckObject< UnityEngine.UI.Graphic>(L, 2);
				UnityEngine.Color color3 = ToLua.ToColor(L, 3);
				UnityEngine.Color color4 = ToLua.ToColor(L, 4);
				float overTime2 = (float)LuaDLL.luaL_checknumber(L, 5);
				bool bChildrenObj = LuaDLL.luaL_checkboolean(L, 6);
				System.Collections.IEnumerator o2 = common2.IEColorChange_Slow(ui2, color3, color4, overTime2, bChildrenObj);
				ToLua.Push(L, o2);
				result = 1;
			}
			else
			{
				// luaL_throw raises a Lua error with this message, and its return value becomes
				// the result.
				result = LuaDLL.luaL_throw(L, "invalid arguments to method: Common.IEColorChange_Slow");
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int IEAlphaChange_Slow(IntPtr L)
	{
		int result;
		try
		{
			int num = LuaDLL.lua_gettop(L);
			// The same count-based dispatch as the colour variant applies. With 5 arguments the
			// children flag defaults to false, with 6 it comes from slot 6.
			if (num == 5)
			{
				Common common = (Common)ToLua.CheckObject< Common>(L, 1);
				UnityEngine.UI.Graphic target = (UnityEngine.UI.Graphic)ToLua.CheckObject< UnityEngine.UI.Graphic>(L, 2);
				float old_alpha = (float)LuaDLL.luaL_checknumber(L, 3);
				float new_alpha = (float)LuaDLL.luaL_checknumber(L, 4);
				float overTime = (float)LuaDLL.luaL_checknumber(L, 5);
				System.Collections.IEnumerator o = common.IEAlphaChange_Slow(target, old_alpha, new_alpha, overTime, false);
				ToLua.Push(L, o);
				result = 1;
			}
			else if (num == 6)
			{
				Common common2 = (Common)ToLua.CheckObject<Common>(L, 1);
				UnityEngine.UI.Graphic target2 = (UnityEngine.UI.Graphic)ToLua.CheckObject< UnityEngine.UI.Graphic>(L, 2);
				float old_alpha2 = (float)LuaDLL.luaL_checknumber(L, 3);
				float new_alpha2 = (float)LuaDLL.luaL_checknumber(L, 4);
				float overTime2 = (float)LuaDLL.luaL_checknumber(L, 5);
				bool bChildrenObj = LuaDLL.luaL_checkboolean(L, 6);
				System.Collections.IEnumerator o2 = common2.IEAlphaChange_Slow(target2, old_alpha2, new_alpha2, overTime2, bChildrenObj);
				ToLua.Push(L, o2);
				result = 1;
			}
			else
			{
				result = LuaDLL.luaL_throw(L, "invalid arguments to method: Common.IEAlphaChange_Slow");
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int IEUIAlphaChange_Show(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 4);
			Common common = (Common)ToLua.CheckObject< Common>(L, 1);
			// This uses the non-generic CheckObject with an explicit Type, and the cast relies on
			// that check having matched CanvasGroup.
			UnityEngine.CanvasGroup cg = (UnityEngine.CanvasGroup)ToLua.CheckObject(L, 2, typeof(UnityEngine.CanvasGroup));
			float old_alpha = (float)LuaDLL.luaL_checknumber(L, 3);
			float new_alpha = (float)LuaDLL.luaL_checknumber(L, 4);
			// No duration argument is passed here, unlike the other alpha method.
			System.Collections.IEnumerator o = common.IEUIAlphaChange_Show(cg, old_alpha, new_alpha);
			ToLua.Push(L, o);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_GetInstance(IntPtr L)
	{
		int result;
		try
		{
			// The static property is read on every access, so Lua always gets its current value
			// rather than a copy cached at registration.
			ToLua.PushObject(L, Common.GetInstance);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}
}
