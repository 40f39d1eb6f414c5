/*
 * Forwards requests to show, hide, replace and fetch pages to the Lua-side PageManager through
 * Util.CallMethod. It also holds per-page completion callbacks until that side reports back. Each
 * request method first stores a pending LoadUIRequest keyed by page name, then makes the Lua call.
 * HideAllPage uses the fixed key "HideAllPage". CallBack(pageName) later removes that entry and
 * runs its C# action, then its Lua function.
 */
using LuaInterface;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeRio
{
	public class UIManager : BaseManager
	{

		/// <summary>
		/// Carries both callback kinds, so C# and Lua callers share one pending slot per page name.
		/// </summary>
		private class LoadUIRequest
		{
			public string pageName;//请求加载的UI名字
			public LuaFunction luaFunc;//打开UI时的回调方法，交给C#层
			public System.Action sharpFunc;
		};

		//加载请求
		Dictionary<string, LoadUIRequest> m_LoadRequests = new Dictionary<string, LoadUIRequest>();

		public UIManager()
		{

		}

		/// <summary>
		/// 显示一页
		/// </summary>
		/// <param name="pageName">页面名称</param>
		/// <param name="bgType">背景类型</param>
		/// <param name="arguments">参数</param>
		public void ShowPage(string pageName, int bgType = 0, LuaTable arguments = null, Action action = null, LuaFunction func = null)
		{
			// The request is stored before the Lua call, so a CallBack made during that call still
			// finds it.
			createRequest(pageName, action, func);
			Util.CallMethod("PageManager", "ShowPage", pageName, bgType, arguments);
		}

		/// <summary>
		/// 关闭一页
		/// </summary>
		/// <param name="pageName">页面名称</param>
		public void HidePage(string pageName, System.Action action = null, LuaFunction func = null)
		{
			createRequest(pageName, action, func);
			Util.CallMethod("PageManager", "HidePage", pageName);
		}

		/// <summary>
		/// 替换页面，用于关闭其他所有页面，并显示一页。
		/// </summary>
		/// <param name="targetPageName"></param>
		public void ReplacePage(string targetPageName, int bgType = 0, LuaTable arguments = null, Action action = null, LuaFunction func = null)
		{
			createRequest(targetPageName, action, func);
			Util.CallMethod("PageManager", "ReplacePage", targetPageName, bgType, arguments);
		}

		/// <summary>
		/// 关闭所有页面
		/// </summary>
		public void HideAllPage(Action action = null, LuaFunction func = null)
		{
			createRequest("HideAllPage", action, func);
			Util.CallMethod("PageManager", "HideAllPage");
		}

		/// <summary>
		/// 获取打开的界面
		/// </summary>
		/// <param name="pageName">页面名称</param>
		public GameObject GetPage(string pageName)
		{
			object[] objs = Util.CallMethod("PageManager", "GetPage", pageName);
			// Only the first Lua return value is used, and the cast throws if it is a non-null
			// value that is not a GameObject.
			return (GameObject)objs[0];
		}

		#region CallBack
		/// <summary>
		/// 创建一个请求
		/// </summary>
		/// <returns></returns>
		private LoadUIRequest createRequest(string pageName, System.Action action = null, LuaFunction func = null)
		{
			LoadUIRequest request = new LoadUIRequest();
			request.pageName = pageName;
			request.luaFunc = func;
			request.sharpFunc = action;
			// A second call before CallBack replaces the pending request for this name.
			m_LoadRequests[pageName] = request;
			return request;
		}

		/// <summary>
		/// 打开UI的回调事件
		/// </summary>
		public void CallBack(string pageName)
		{
			LoadUIRequest request = null;
			// An unknown name, or a second CallBack for the same name after the entry was removed,
			// finds nothing and does nothing.
			if (m_LoadRequests.TryGetValue(pageName, out request))
			{
				m_LoadRequests.Remove(pageName);
				Debug.Log("m_LoadRequests.Remove (" + pageName + ")");
				if (request.sharpFunc != null)
				{
					// The C# action always runs before the Lua function, and each field is cleared
					// after its call.
					request.sharpFunc();
					request.sharpFunc = null;
				}
				if (request.luaFunc != null)
				{
					request.luaFunc.Call();
					request.luaFunc = null;
				}
			}
		}
		#endregion

	};

}
