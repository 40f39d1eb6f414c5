/*
 * Exposes BelmeRio.GameObjectPool to Lua through ToLua. Register declares the class with
 * AbstractPoolBase as its base and binds Get, Remove, New and __tostring to static callbacks. Each
 * callback reads its arguments from the Lua stack, calls the pool, pushes any result and returns
 * the number of values pushed. Exceptions are passed to toluaL_exception instead of propagating
 * out of the callback.
 */
using System;
using LuaInterface;
using UnityEngine;

public class BelmeRio_GameObjectPoolWrap
{
	public BelmeRio_GameObjectPoolWrap()
	{
	}

	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(BelmeRio.GameObjectPool), typeof(BelmeRio.AbstractPoolBase), null);
		L.RegFunction("Get", new LuaCSFunction(BelmeRio_GameObjectPoolWrap.Get));
		L.RegFunction("Remove", new LuaCSFunction(BelmeRio_GameObjectPoolWrap.Remove));
		L.RegFunction("New", new LuaCSFunction(BelmeRio_GameObjectPoolWrap._CreateBelmeRio_GameObjectPool));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateBelmeRio_GameObjectPool(IntPtr L)
	{
		int result;
		try
		{
			// The argument count picks the constructor values. Two arguments give maxNum 0 and
			// resizeUnit 10, three set maxNum, and four also set resizeUnit. For example,
			// New(prefab, parent, 5) builds a pool with prefab, parent, 5 and 10.
			int num = LuaDLL.lua_gettop(L);
			if (num == 2)
			{
				GameObject gameObject = (GameObject)ToLua.CheckObject(L, 1, typeof(GameObject));
				Transform setTransform = (Transform)ToLua.CheckObject<Transform>(L, 2);
				BelmeRio.GameObjectPool o = new BelmeRio.GameObjectPool(gameObject, setTransform, 0, 10);
				ToLua.PushObject(L, o);
				result = 1;
			}
			else if (num == 3)
			{
				GameObject gameObject2 = (GameObject)ToLua.CheckObject(L, 1, typeof(GameObject));
				Transform setTransform2 = (Transform)ToLua.CheckObject<Transform>(L, 2);
				// luaL_checknumber yields a double, and the int cast drops any fraction, so 5.9
				// becomes 5.
				int maxNum = (int)LuaDLL.luaL_checknumber(L, 3);
				BelmeRio.GameObjectPool o2 = new BelmeRio.GameObjectPool(gameObject2, setTransform2, maxNum, 10);
				ToLua.PushObject(L, o2);
				result = 1;
			}
			else if (num == 4)
			{
				GameObject gameObject3 = (GameObject)ToLua.CheckObject(L, 1, typeof(GameObject));
				Transform setTransform3 = (Transform)ToLua.CheckObject<Transform>(L, 2);
				int maxNum2 = (int)LuaDLL.luaL_checknumber(L, 3);
				int resizeUnit = (int)LuaDLL.luaL_checknumber(L, 4);
				BelmeRio.GameObjectPool o3 = new BelmeRio.GameObjectPool(gameObject3, setTransform3, maxNum2, resizeUnit);
				ToLua.PushObject(L, o3);
				result = 1;
			}
			else
			{
				// Any count other than 2, 3 or 4 raises a Lua error instead of returning a pool.
				result = LuaDLL.luaL_throw(L, "invalid arguments to ctor method: BelmeRio.GameObjectPool.New");
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Get(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			BelmeRio.GameObjectPool gameObjectPool = (BelmeRio.GameObjectPool)ToLua.CheckObject<BelmeRio.GameObjectPool>(L, 1);
			GameObject obj = gameObjectPool.Get();
			// Returning 1 tells Lua that this one pushed GameObject is the call's result.
			ToLua.PushSealed<GameObject>(L, obj);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Remove(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			BelmeRio.GameObjectPool gameObjectPool = (BelmeRio.GameObjectPool)ToLua.CheckObject<BelmeRio.GameObjectPool>(L, 1);
			GameObject removeItem = (GameObject)ToLua.CheckObject(L, 2, typeof(GameObject));
			gameObjectPool.Remove(removeItem);
			// Remove pushes nothing, so it reports zero return values.
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
}
