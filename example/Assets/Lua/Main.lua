-- The Lua side that the C# calls: each function prints what it got and does no more.

function Main()
	print("Main")
end

function StartFirst(body)
	print("StartFirst", body)
end

function StartLogin(body)
	print("StartLogin", body)
end

function StartGame(body)
	print("StartGame", body)
end

function AddLuaComponentHelper(obj)
	print("AddLuaComponentHelper", obj)
end

PageManager = {}

function PageManager.ShowPage(pageName, bgType, arguments)
	print("PageManager.ShowPage", pageName, bgType, arguments)
end

function PageManager.HidePage(pageName)
	print("PageManager.HidePage", pageName)
end

function PageManager.ReplacePage(pageName, bgType, arguments)
	print("PageManager.ReplacePage", pageName, bgType, arguments)
end

function PageManager.HideAllPage()
	print("PageManager.HideAllPage")
end

function PageManager.GetPage(pageName)
	print("PageManager.GetPage", pageName)
	return nil
end

Network = {}

function Network.Start()
	print("Network.Start")
end

function Network.Unload()
	print("Network.Unload")
end

function Network.OnSocket(name, code, buffer)
	print("Network.OnSocket", name, code, buffer)
end

SoundMgr = {}

function SoundMgr.OnButtonOnClicked(soundName)
	print("SoundMgr.OnButtonOnClicked", soundName)
end

function SoundMgr.OnToggleClicked(soundName)
	print("SoundMgr.OnToggleClicked", soundName)
end
