/*
 * Static entry points that Lua scripts call into C# through. The helpers fetch managers from the
 * AppFacade singleton, forward UI events and DOTween updates to LuaFunction callbacks, set sorting
 * orders, layers, shaders and materials, and read and write files under Util.DataPath. Three
 * static fields hold state that several calls share: a cached root Canvas used by RootSize and the
 * blur-mask setup, a cached EL_BlurScreen used by both StartGradualBlur and StopGradualBlur, and
 * one RenderTexture reused by every CaptureCamera call. Most helpers return early on a null target
 * or callback, and the rest assume valid arguments.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.IO;
using System.Reflection;
using LuaInterface;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine.EventSystems;

namespace BelmeRio
{
	public static class LuaHelper
	{
		/// <summary>
		/// 获取AppFacade.
		/// </summary>
		public static AppFacade GetAppFacade() {
			return AppFacade.Instance;
		}

        // 得到运行项目的类型,兼容编辑器模式
        public static System.Type GetType(string classname) {
            // Looks the name up only in the executing assembly, so classname must be the
            // namespace-qualified name; Assembly.GetType returns null when nothing matches.
            Assembly assb = Assembly.GetExecutingAssembly();
            Type t = assb.GetType(classname);
            if (t == null) 
                t = assb.GetType(classname);
            
            return t;
        }

		public static ResourceManager GetResManager()
		{
			// Managers are looked up by string name on every call, so the name must match the one
			// each manager was registered under in AppFacade.
			return AppFacade.Instance.GetManager<ResourceManager> ("ResourceManager");
		}

		public static NetworkManager GetNetManager()
		{
			return AppFacade.Instance.GetManager<NetworkManager> ("NetworkManager");
		}

		public static GameManager GetGameManager()
		{
			return AppFacade.Instance.GetManager<GameManager> ("GameManager");
		}

		public static UIManager GetUIManager()
		{
			return AppFacade.Instance.GetManager<UIManager> ("UIManager");
		}

		public static GameSceneManager GetSceneManager()
		{
			return AppFacade.Instance.GetManager<GameSceneManager> ("GameSceneManager");
		}

		public static float GetScreenRate()
		{
			// Multiplying by 1.0f forces float division: 1920x1080 gives about 1.778, where
			// integer division would give 1.
			return (Screen.width * 1.0f) / Screen.height;
		}

		public static ConfigManager GetConfigManager()
		{
			return AppFacade.Instance.GetManager<ConfigManager> ("ConfigManager");
		}

		public static SoundManager GetSoundManager()
		{
			return AppFacade.Instance.GetManager<SoundManager> ("SoundManager");
		}

		public static void OnCallLuaFunc(LuaByteBuffer data, LuaFunction func)
		{
			// The callback runs before the length is logged, and the log reads data.buffer whether
			// or not func is null.
			if (func != null) func.Call (data);
			Debug.LogWarning ("OnCallLuaFunc length:>>" + data.buffer.Length);
		}

		public static void OnJsonCallFunc(string data, LuaFunction func)
		{
			Debug.LogWarning ("OnJsonCallback data:>>" + data + " lenght:>>" + data.Length);
			if (func != null) func.Call(data);
		}

		public static LuaBehaviour AddLuaBehaviour(GameObject go) {
			return go.AddComponent<LuaBehaviour>();
		}

		public static void CreateFileFolder(string path) {
			if (!Directory.Exists (path)) {
				Directory.CreateDirectory (path);
			}
		}

		/// <summary>
		/// Tweens a float from cur to target over dur seconds and writes it into the Text on obj,
		/// followed by constChar, on every update; for example 37.9 shows as "37".
		/// </summary>
		public static void SetValueDoTween(GameObject obj, float cur, float target, float dur, string constChar = "", bool isper = false) {
			if (!obj) {
				return;
			}

			// The Text is fetched once, before the tween starts; the setter checks only that obj
			// still exists.
			Text txt = obj.GetComponent<Text> ();
			DG.Tweening.DOTween.To (new DOSetter<float> ((float value) => {
				if (obj) {
					double i = Math.Floor (value);
					if(isper){
						// Worked example: 12.345 becomes floor(1234.5) = 1234, then 12.34.
						i = Math.Floor (value * 100f) / 100f;
					}
					txt.text = i.ToString () + constChar;
				}
			}), cur, target, dur);
		}

		public static bool IsOnAndriod() {
			// True only when the platform is Android; any exception from the check is swallowed
			// and treated as false.
			try {
				if (Application.platform == RuntimePlatform.Android) {
					return true;
				}
			} catch (Exception ex) {
			}
			return false;
		}

		/// <summary>
		/// Creates an empty game object.
		/// </summary>
		/// <returns>The empty game object.</returns>
		public static GameObject CreateEmpty(string name) 
		{
			return new GameObject (name);
		}

		public static bool IsNetConnect() {
			return Application.internetReachability != NetworkReachability.NotReachable;
		}

		public static bool IsIphone () {
			return false;
		}

		public static void GetRenders(GameObject father, int order) {
			// Only direct children are visited, not deeper descendants; each SpriteRenderer found
			// goes to sorting layer id 0 with the given order.
			for(int i = 0; i < father.transform.childCount; i++) {
				SpriteRenderer sr = father.transform.GetChild (i).GetComponent<SpriteRenderer> ();
				if (sr != null) {
					sr.sortingLayerID = 0;
					sr.sortingOrder = order;
				}
			}
		}

		public static void SetCanvasScaler(GameObject root, int typeId) {
			var cs = root.GetComponent<CanvasScaler> ();
			//先设置一边
			switch (typeId) {
				//横版
				case 1:
					cs.referenceResolution = new Vector2(1280f, 720f);
					Screen.orientation = ScreenOrientation.LandscapeLeft;
					break;
				//竖版
				case 2:
					cs.referenceResolution = new Vector2(720f, 1280f);
					Screen.orientation = ScreenOrientation.Portrait;
					break;
			}
		}

		public static bool IsUnityEditor() {
			return false;
		}

		public static bool isUnityOrWin() {
			return false;
		}

		public static bool IsActionOnUI() {
			//支持多点触控返回true；没有触摸时查鼠标（pointerId -1）
			if (EventSystem.current.IsPointerOverGameObject(Input.touchCount>0?Input.GetTouch(0).fingerId:-1))
			{
				return true;
			}
			return false;
		}

		public static bool ClickOnPlot() {
			PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
			// Raycasts at the first touch, or at screen point (0,0) when there is no touch, so
			// mouse-only input is always tested at the corner.
			eventDataCurrentPosition.position = new Vector2(Input.touchCount>0?Input.GetTouch(0).position.x:0, Input.touchCount>0?Input.GetTouch(0).position.y : 0);
			List<RaycastResult> result = new List<RaycastResult>();
			EventSystem.current.RaycastAll(eventDataCurrentPosition, result);

			// RaycastAll sorts its results, so index 0 is the topmost hit; the result is true only
			// when that hit is named "icon" and its grandparent is named "UIPlot".
			if (result.Count > 0) {
				if (result [0].gameObject.name == "icon") {
					if (result [0].gameObject.transform.parent.parent.name == "UIPlot") {
						return true;
					}
				}
				return false;
			} else {
				return false;
			}
		}

		public static int GetUICount() {
			PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
			eventDataCurrentPosition.position = new Vector2(Input.touchCount>0?Input.GetTouch(0).position.x:0, Input.touchCount>0?Input.GetTouch(0).position.y : 0);
			List<RaycastResult> result = new List<RaycastResult>();
			EventSystem.current.RaycastAll(eventDataCurrentPosition, result);
			// Counts every UI raycast hit at the same point that ClickOnPlot uses.
			return result.Count;
		}

		public static Vector2 GetVector2(float x, float y)
		{
			return new Vector2 (x, y);
		}

		public static Vector3 GetVector3(float x, float y, float z)
		{
			return new Vector3 (x, y, z);
		}

		public static Vector3Int GetVector3Int(Vector3 pos) {
			// Each component is floored: 2.5 becomes 2.
			int x =  Mathf.FloorToInt(pos.x);
			int y = Mathf.FloorToInt(pos.y);
			int z = Mathf.FloorToInt(pos.z);
			return new Vector3Int (x, y, z);
		}

		public static void AddSliderEvent(Slider slider, LuaFunction luafunc)
		{
			if (slider == null || luafunc == null)
				return;

			// Adds a listener without removing earlier ones, so calling this twice on one slider
			// calls Lua twice per change.
			slider.onValueChanged.AddListener((value) => {
				luafunc.Call(value);
			});
		}

		public static void AddButtonEvent(GameObject button, LuaFunction luafunc)
		{
			if (button == null || luafunc == null)
				return;

			// The SoundEffectHelper is fetched once here, so one added after registration is not
			// seen by this click handler.
			SoundEffectHelper luaBtnInfo = button.GetComponent<SoundEffectHelper>();

			// Clearing the listeners first makes repeated calls replace the handler instead of
			// stacking; the GameObject must carry a Button.
			button.GetComponent<Button>().onClick.RemoveAllListeners();
			button.GetComponent<Button>().onClick.AddListener(() => {
				// The sound plays on each click, before the Lua handler runs.
				if(luaBtnInfo != null) {
					AppFacade.Instance.GetManager<LuaManager>("LuaManager").CallFunction("SoundMgr.OnButtonOnClicked", luaBtnInfo.soundName);
				}

				passFunc(button, luafunc);
			});
		}

		public static void passFunc(GameObject button, LuaFunction luafunc) {
			luafunc.Call(button);
		}

		public static void RemoveSliderEvent(Slider slider)
		{
			if (slider == null)
				return;

			slider.onValueChanged.RemoveAllListeners ();
		}

		public static void SetDropDownOptions(Dropdown dropdown, LuaTable luaTable)
		{
			if (dropdown == null)
				return;

			// Options are cleared first, so the Lua table replaces the whole list.
			dropdown.options.Clear ();

			int tableLength = luaTable.Length;
			List<string> tmpDropDownStrings = new List<string>();
			for (int i = 0; i < tableLength; ++i)
			{
				// Lua tables are 1-based, hence i + 1: a table of length 3 reads keys 1, 2 and 3,
				// and each value is turned into text with Convert.ToString.
				tmpDropDownStrings.Add(Convert.ToString(luaTable[i + 1]));
			}

			dropdown.AddOptions(tmpDropDownStrings);
		}

		public static void SetDropDownCallback(Dropdown dropdown, LuaFunction luafunc)
		{
			if (dropdown == null || luafunc == null)
				return;

			// The callback receives the selected option's index; listeners stack across repeated
			// calls.
			dropdown.onValueChanged.AddListener((int value) => {
				luafunc.Call(value);
			});
		}

		/// <summary>
		/// 将某个物体下面的所有子物体的Image组件都设置成灰色
		/// </summary>
		public static void SetObjectGray(GameObject obj, bool isSet) 
		{      
			// Passing true includes inactive children, so hidden images are grayed too; setting
			// the material to null puts back the Graphic's default material.
			var imgComp = obj.GetComponentsInChildren<Image> (true);
			foreach (Image comp in imgComp) {
				if (isSet) {
					comp.material = Resources.Load("Material/GrayMaterial") as Material;
				} else {
					comp.material = null;
				}
			}
		}

		public static Vector2 GetScreenSize()
		{
			return new Vector2(Screen.width, Screen.height);
		}

		public static void DebugPos(string msg, Vector3 pos)
		{
			Debug.Log(msg + pos);
		}

		public static void ToggleAddListener(Toggle toggle, LuaFunction luafunc)
		{
			if (toggle == null || luafunc == null)
				return;


			toggle.onValueChanged.AddListener((bool value) => {
				// Unlike AddButtonEvent, the SoundEffectHelper is looked up on every change, and
				// the sound plays for both on and off before the Lua callback.
				SoundEffectHelper luaToggleInfo = toggle.gameObject.GetComponent<SoundEffectHelper>();
				if(luaToggleInfo != null) {
					AppFacade.Instance.GetManager<LuaManager>("LuaManager").CallFunction("SoundMgr.OnToggleClicked", luaToggleInfo.soundName);
				}

				luafunc.Call(value);
			});

		}
			
		/// <summary>
		/// 设置显示层级为UI
		/// </summary>
		public static void SetObjInUILayer(GameObject obj)
		{
			Transform[] trans = obj.GetComponentsInChildren<Transform>(true);
			foreach (var item in trans)
			{
				// Layer 5 is Unity's built-in UI layer; every descendant, inactive ones included,
				// is moved to it.
				item.gameObject.layer = 5;
			}
		}

		public static int GetUIOrder(UnityEngine.GameObject obj){
            UIDepth uiDepth = obj.GetComponent<UIDepth> ();
			// 0 is returned when no UIDepth is found, so callers cannot tell a missing component
			// from an order of 0.
			if (uiDepth == null) {
				return 0;
			}
			return uiDepth.order;
		}

		public static int GetUIOrderInParent (GameObject obj){
			// GetComponentInParent checks obj itself first, then its ancestors.
			UIDepth uiDepth = obj.GetComponentInParent<UIDepth> ();
			if (uiDepth == null) {
				return 0;
			}
			return uiDepth.order;
		}

		public static void SetUIOrder(GameObject obj, int order) {
			UIDepth uiDepth = obj.GetComponent<UIDepth> ();
			if (uiDepth == null) {
				uiDepth = obj.AddComponent<UIDepth> ();
			}

			// UpdateOrder runs only when the stored order actually changes.
			if (order != uiDepth.order) {
				uiDepth.order = order;
				uiDepth.UpdateOrder ();
			}
		}

		public static void SetObjUIOrder(GameObject obj, int order)
		{
			// 因为有的模块（比如战术）是顺序创建的，会导致相对order失效，这里刷新一下
			SetObjInUILayer (obj);
			EL_RelativeOrderController relativeOrderController = obj.GetComponent<EL_RelativeOrderController>();
			if (relativeOrderController != null)
			{
				relativeOrderController.Refresh(order);
			}
			else
			{
				UIDepth uiDepth = obj.GetComponent<UIDepth>();
				if (uiDepth == null)
				{
					uiDepth = obj.AddComponent<UIDepth>();
					// Only a UIDepth created here gets isUI set to false; an existing one keeps
					// its own setting.
					uiDepth.isUI = false;
				}

				if (order != uiDepth.order)
				{
					uiDepth.order = order;
					uiDepth.UpdateOrder();
				}
			}
		}

		public static string LoadChatFileFromDisk(int playerID, string file) {
			string folder = "/ChatRecord/"+playerID;
			// For playerID 42 and file "abc" this reads Util.DataPath + "/ChatRecord/42/abc.cr".
			string filename = string.Format("{0}/{1}.cr", folder, file);
			// The player folder is created as a side effect even when no file exists, and a
			// missing file yields an empty string.
			if (!Directory.Exists(Util.DataPath + folder)) {
				Directory.CreateDirectory(Util.DataPath + folder);
			}

			if (File.Exists(Util.DataPath + filename)) {
				return File.ReadAllText(Util.DataPath + filename);
			}
			return string.Empty;
		}

		public static Sprite CaptureCamera(Camera camera)
		{
			// The capture rectangle uses the current screen size, while rt keeps the size it had
			// when the class was first initialized.
			Rect rect = new Rect(0, 0, Screen.width, Screen.height);
			// 前景 
			Camera mainCamera = Camera.main;
			// The main camera renders into rt first and the given camera renders after it, so its
			// output is drawn on top.
			mainCamera.targetTexture = rt;
			mainCamera.Render();
			camera.targetTexture = rt;
			camera.Render();
			RenderTexture.active = rt;
			Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);

			// ReadPixels copies from RenderTexture.active, which is why rt is made active before
			// reading.
			screenShot.ReadPixels(rect, 0, 0);
			screenShot.Apply();

			// Both target textures and the active texture are reset so the cameras render to the
			// screen again.
			camera.targetTexture = null;
			mainCamera.targetTexture = null;
			RenderTexture.active = null;

			return Sprite.Create(screenShot, rect, new Vector2(0.5f, 0.5f));
		}

		public static void ObjAddEventListener(GameObject obj, EventTriggerListenerType type, LuaFunction callback)
		{
			if (obj == null || callback == null)
				return;

			// The BaseEventData is dropped; Lua receives only the GameObject.
			EventTriggerListener.AddListenerCSharp (type, delegate(GameObject go, BaseEventData data) {
				callback.Call(go);
			}, obj);
		}

		/// <summary>
		/// 设备唯一码
		/// </summary>
		public static string GetDeviceUniqueIdentifier(){
			return SystemInfo.deviceUniqueIdentifier;
		}

		/// <summary>
		/// Cached Canvas of the object tagged "UIRoot"; Unity's null check is also true after
		/// destruction, so a destroyed canvas triggers a new search.
		/// </summary>
		private static Canvas m_rootCanvas = null;

		public static Vector2 RootSize()
		{
			if (m_rootCanvas == null)
			{
				GameObject rootUI = GameObject.FindGameObjectWithTag("UIRoot");
				if (rootUI)
				{
					m_rootCanvas = rootUI.GetComponent<Canvas>();
				}
			}

			if (m_rootCanvas)
			{
				// Dividing the pixel size by the scale factor gives the size in canvas units:
				// 2560x1440 at scale 2 gives 1280x720.
				return new Vector2(m_rootCanvas.pixelRect.width, m_rootCanvas.pixelRect.height) / m_rootCanvas.scaleFactor;
			}

			return Vector2.zero;
		}

		/// <summary>
		/// Found lazily on the object tagged "UICamera" and shared by the start and stop calls;
		/// while it stays missing, each call searches and logs an error again.
		/// </summary>
		private static EL_BlurScreen m_blurScreenComp;

		public static void StartGradualBlur(string imageName, Image img, LuaFunction afterCapture, float blurTime, int intensity, int blurRadius, float samplerRate, Color fadeTo)
		{
			if (img == null)
				return;

			if (m_blurScreenComp == null)
			{
				GameObject uiCamera = GameObject.FindGameObjectWithTag("UICamera");
				if (uiCamera)
				{
					m_blurScreenComp = uiCamera.GetComponent<EL_BlurScreen>();
				}

				if (m_blurScreenComp == null)
				{
					Debug.LogError("错误！找不到虚化脚本！！");
				}
			}

			if (m_blurScreenComp)
			{
				m_blurScreenComp.StartGradualBlur(imageName, img, fadeTo, afterCapture, blurTime, intensity, blurRadius, samplerRate);
			}
		}

		public static void StartGradualBlurWithBlurMask(Transform pt, LuaFunction afterCapture, float blurTime, int intensity, int blurRadius, float samplerRate, Color fadeTo)
		{
			if (pt == null)
				return;

			// Reuses a child named "BLUR_LAYER" or creates one, so repeated calls keep a single
			// blur image under pt.
			Transform blurMaskTransform = pt.Find("BLUR_LAYER");
			Image img = null;

			if (blurMaskTransform != null)
			{
				img = blurMaskTransform.GetComponent<Image>();
			}
			else
			{
				GameObject blurLayerObj = new GameObject ("BLUR_LAYER");
				blurLayerObj.transform.SetParent (pt);
				img = blurLayerObj.AddComponent<Image> ();
				// A new blur image does not take raycasts, so clicks pass through it, and being
				// the first sibling it draws behind its siblings.
				img.raycastTarget = false;
				blurLayerObj.transform.SetAsFirstSibling ();
			}
			if (img != null) {
				img.rectTransform.localPosition = Vector3.zero;
				img.rectTransform.localScale = Vector3.one;
				// The image is sized to the root canvas size before blurring; if no root canvas is
				// found this is zero.
				img.rectTransform.sizeDelta = RootSize();
				StartGradualBlur (string.Empty, img, afterCapture, blurTime, intensity, blurRadius, samplerRate, fadeTo);
			}
		}

		public static void ShowColorMask(Transform pt, Color color) {
			if (pt == null)
				return;

			Transform maskTransform = pt.Find("BLACK_MASK");
			Image img = null;

			if (maskTransform != null)
			{
				img = maskTransform.GetComponent<Image>();
			}
			else
			{
				GameObject maskObj = new GameObject ("BLACK_MASK", typeof(Image));
				maskObj.transform.SetParent (pt);
				img = maskObj.GetComponent<Image> ();
				// Unlike the blur layer, this mask takes raycasts, so it blocks clicks to UI drawn
				// behind it.
				img.raycastTarget = true;
				maskObj.transform.SetAsFirstSibling ();
			}
			// The colour is set on every call, so this also recolours an existing mask.
			img.color = color;
		}

		public static void StopGradualBlur()
		{
			if (m_blurScreenComp == null)
			{
				GameObject uiCamera = GameObject.FindGameObjectWithTag("UICamera");
				if (uiCamera)
				{
					m_blurScreenComp = uiCamera.GetComponent<EL_BlurScreen>();
				}

				if (m_blurScreenComp == null)
				{
					Debug.LogError("错误！找不到虚化脚本！！");
				}
			}

			if (m_blurScreenComp)
			{
				m_blurScreenComp.StopBlur();
			}
		}

		/**
		 *  传递 方法名 回调 参数列表
		 */
		public static string CallCSLite(string fName, LuaFunction luaCallback, params object[] args) {
			// Dispatches on fName and returns a string result; unknown names and branches without
			// a result return an empty string.
			if (fName == "GetSceneName") {

				return SceneManager.GetActiveScene ().name;
			} else if (fName == "OpenURL") {

				string url = args [0].ToString ();
				// URLs of three characters or fewer are not opened.
				if (url.Length > 3) {
					Application.OpenURL (url);
				}

			} else if (fName == "ExistImg") {

				string url = args [0].ToString ();
				string fileName = args [1].ToString ();

			} else if (fName == "DoTweenTo") {

				var cur = float.Parse(args [0].ToString ());
				var target = float.Parse (args [1].ToString ());
				var dur = float.Parse (args [2].ToString ());
				var id = args [3].ToString ();
				LuaFunction afterCallback = null;
				// The fifth argument, when given, must be a LuaFunction; it runs when the sequence
				// completes.
				if (args.Length >= 5) {
					afterCallback = (LuaFunction)args [4];
				}
				Sequence sequence = DOTween.Sequence ();
				Tweener to = DOTween.To (new DOSetter<float> ((float val) => {
					luaCallback.Call (val);
				}), cur, target, dur);
				sequence.Append (to);
				sequence.OnComplete(() => {
					if(afterCallback != null) {
						afterCallback.Call();
					}
				});
				// Both the sequence and the inner tween get the id, so DOTween calls by id reach
				// both; the id is returned to the caller.
				sequence.id = id;
				to.id = id;
				return id;
			} else if (fName == "ChangeLayer") {
				var targetGobj = args[0] as GameObject;
				int layer = int.Parse (args [1].ToString ());

				if (targetGobj != null) {
					// Without includeInactive, inactive children keep their old layer.
					var tfs = targetGobj.GetComponentsInChildren<Transform> ();
					for (int i = 0; i < tfs.Length; i++) {
						tfs [i].gameObject.layer = layer;
					}

					var gc = targetGobj.GetComponent<GraphicRaycaster> ();
					if (gc) {
						// The GraphicRaycaster stays enabled only when the new layer is 5, the UI
						// layer.
						gc.enabled = layer == 5;
					}
				}
			} else if (fName == "SetRawImage") {
				var targetObj = args[0] as GameObject;
				var raw = targetObj.GetComponent<RawImage> ();
				if (raw == null) {
					return string.Empty;
				}
				var bundleName = args [1].ToString ();
				var assetName = args [2].ToString ();
				var managerName = args [3];

				// Result codes: "0" when the asset loads as a Texture2D and is applied, "-1" when
				// it does not, empty string when there is no RawImage.
				UnityEngine.Object asset = GetResManager ().GetAsset (bundleName, assetName, typeof(Texture2D), managerName);
				Texture2D tex2 = asset as Texture2D;
				if (tex2 != null) {
					raw.texture = tex2;
					return "0";
				} else {
					return "-1";
				}
			}

			return string.Empty;
		}

		public static void SetButtonClick(GameObject button, LuaFunction onClick)
		{
			// Does nothing when there is no Button; otherwise it replaces all click listeners with
			// this one, with no click sound.
			Button btnComp = button.GetComponent<Button>();
			if(null != btnComp) {
				btnComp.onClick.RemoveAllListeners();
				btnComp.onClick.AddListener(()=> {
					onClick.Call(button);
				});
			}
		}

		public static Material[] MakeMaskableForParticles(GameObject go)
		{
			List<Material> targetMaterials = new List<Material>();
			Renderer[] renders = go.GetComponentsInChildren<Renderer>(true);
			foreach(Renderer r in renders)
			{
				// Reading Renderer.material gives each renderer its own material instance,
				// including renderers on inactive children.
				targetMaterials.Add(r.material);
			}
			return targetMaterials.ToArray();
		}

		public static void WriteLog(string filename, string content, bool overwrite = false)
		{
			// Ignores all its arguments and only logs a message.
			Debug.Log("暂未支持 WriteLog ");
		}

		/// <summary>
		/// Sets the sprites gray.
		/// </summary>
		/// <param name="obj">Obj.</param>
		public static void SetSpritesGray(GameObject obj, bool isSet)
		{
			// Uses the same shader as MakeMaskableForSprites, so the gray and maskable keywords
			// can both be set on one material.
			string grayShaderName = "Sprites/SpriteMaskableGray";
			SpriteRenderer[] spRenders = obj.GetComponentsInChildren<SpriteRenderer>(true);
			foreach (var item in spRenders)
			{
				Material mat = item.material;
				if (mat.shader.name != grayShaderName) {
					mat.shader = Shader.Find (grayShaderName);
				}
				if (isSet)
				{
					mat.EnableKeyword("_MAKEGRAY_ON");
				} else
				{
					mat.DisableKeyword("_MAKEGRAY_ON");
				}
			}
		}

		/// <summary>
		/// Return material list from go and its children. (For Sprites)
		/// </summary>
		public static Material[] MakeMaskableForSprites(GameObject go)
		{
			// Defaults to turning masking on.
			return MakeMaskableForSprites (go, true);
		}

		public static Material[] MakeMaskableForSprites(GameObject go, bool maskable) 
		{
			string grayShaderName = "Sprites/SpriteMaskableGray";
			List<Material> targetMaterials = new List<Material>();
			SpriteRenderer[] spRenders = go.GetComponentsInChildren<SpriteRenderer>(true);
			foreach (var item in spRenders)
			{
				Material mat = item.material;
				if (mat.shader.name != grayShaderName) {
					mat.shader = Shader.Find (grayShaderName);
				}
				if (maskable) {
					mat.EnableKeyword ("_MASKABLE_ON");
				} else {
					mat.DisableKeyword ("_MASKABLE_ON");
				}
				targetMaterials.Add (mat);
			}
			return targetMaterials.ToArray ();
		}

		/// <summary>
		/// Resets the lua behaviour, or removes it when it has no lua class.
		/// </summary>
		/// <param name="obj">Object.</param>
		public static void ResLuaBehaviour(GameObject obj)
		{
			if (obj == null)
				return;
			
			var luaBehaviour = obj.GetComponent<LuaBehaviour>();
			if(luaBehaviour != null) {
				// A behaviour that still has a Lua class is reset in place; otherwise the
				// component is destroyed.
				var luaClass = luaBehaviour.GetLuaClass();
				if (luaClass != null) {
					luaBehaviour.ResetLuaInstance();
				} else {
					GameObject.Destroy (luaBehaviour);
				}
			}
		}

		public static void RebuildLayout(RectTransform rt)
		{
			LayoutRebuilder.ForceRebuildLayoutImmediate(rt);
		}

		public static Material[] ReplaceShader(GameObject go, string shaderName)
		{
			List<Material> targetMaterials = new List<Material>();
			Renderer[] renders = go.GetComponentsInChildren<Renderer>(true);
			foreach(Renderer r in renders)
			{
				// Both reads of r.material return the same per-renderer instance, and that
				// instance is what gets returned.
				r.material.shader = Shader.Find(shaderName);
				targetMaterials.Add(r.material);
			}
			return targetMaterials.ToArray();
		}
		/// <summary>
		/// Adds the input field event.
		/// </summary>
		public static void AddInputFieldEvent(InputField inputField, LuaFunction onValueChange, LuaFunction onEditEnd)
		{
			// Either callback may be null and is then not registered; listeners stack across
			// repeated calls.
			if ( null != onValueChange)
			{
				inputField.onValueChanged.AddListener((value) =>
					{
						onValueChange.Call(value);
					});
			}

			if (null != onEditEnd)
			{
				inputField.onEndEdit.AddListener((value) =>
					{
						onEditEnd.Call(value);
					});
			}
		}

		public static Material[] ReplaceShaderForUI(GameObject go, string shaderName)
		{
			List<Material> targetMaterials = new List<Material>();
			MaskableGraphic[] images = go.GetComponentsInChildren<MaskableGraphic>(true);
			foreach (MaskableGraphic i in images)
			{
				// Each graphic gets its own new Material, so later changes to one do not affect
				// the others.
				i.material = new Material(Shader.Find(shaderName));
				targetMaterials.Add(i.material);
			}
			return targetMaterials.ToArray();
		}

		public static Tweener PlaySliderAnimation(Slider slider, float endValue, float duration, LuaFunction onUpdate, LuaFunction onComplete)
		{
			DG.Tweening.Tweener tweener =  DG.Tweening.ShortcutExtensions46.DOValue(slider, endValue, duration);
			if (null != onUpdate)
			{
				DG.Tweening.TweenSettingsExtensions.OnUpdate(tweener, () =>
					{
						onUpdate.Call(slider);
					}
				);
			}

			if (null != onComplete)
			{
				// After onComplete runs, both LuaFunctions are disposed, so Lua must not reuse
				// those function references; without onComplete, onUpdate is never disposed here.
				DG.Tweening.TweenSettingsExtensions.OnComplete(tweener, () =>
					{
						onComplete.Call(slider);
						if (null != onUpdate)
						{
							onUpdate.Dispose();
						}
						onComplete.Dispose();
					}
				);
			}
			return tweener;
		}

		/// <summary>
		/// Writes the bytes to disk.
		/// </summary>
		/// <param name="filename">Filename.</param>
		/// <param name="bytes">Bytes.</param>
		public static void WriteBytesToDisk(string filename, byte[] bytes)
		{
			// For "a/b/c.bin" the loop creates the folders for "a" and "a/b"; the last segment is
			// the file name and is skipped.
			if (filename.Contains("/")) {

				string[] subPaths = filename.Split ('/');
				string subFolder = Util.DataPath;

				for (int i = 0; i < subPaths.Length - 1; i++) {

					subFolder += "/";
					subFolder += subPaths [i]; 

					if (!Directory.Exists (subFolder)) {
						Directory.CreateDirectory (subFolder);
					}
				}
			}

			string fileSavePath = Util.DataPath + filename;
			// Write failures are logged, not thrown.
			try {
				File.WriteAllBytes(fileSavePath, bytes);
			} catch (System.Exception e) {
				UnityEngine.Debug.LogError ("WriteBytesToDisk Fail: " + e);
			}
		}

		public static void RemoveFileFromDisk(string filename)
		{
			string fullpath = Util.DataPath + filename;
			// A missing file or directory is silently ignored, and the directory delete is
			// recursive.
			if (File.Exists (fullpath)) {
				File.Delete (fullpath);
			}
		}

		public static void RemoveDirectoryFromDisk(string pathName)
		{
			string fullpath = Util.DataPath + pathName;

			if (Directory.Exists (fullpath)) {
				Directory.Delete (fullpath,true);
			}
		}

		public static string[] GetAllFilenamesInDirectory(string pathName) {
			string fullpath = Util.DataPath + pathName;

			if(Directory.Exists(fullpath)){
				DirectoryInfo dir = new DirectoryInfo(fullpath);
				// Only top-level file names are returned, without paths; a missing directory gives
				// null rather than an empty array.
				FileInfo[] fis = dir.GetFiles();
				int len = fis.Length;
				string[] result = new string[len];
				for(int i=0; i< len; i++){
					result[i] = fis[i].Name;
				}
				return result;
			}else{
				return null;
			}
		}
		/// <summary>
		/// Loads the bytes from disk.
		/// </summary>
		/// <returns>The bytes from disk.</returns>
		/// <param name="filename">Filename.</param>
		public static byte[] LoadBytesFromDisk(string filename)
		{
			string fullPath = Util.DataPath + filename;

			// Returns null when the file is missing.
			if (File.Exists (fullPath)) {
				return File.ReadAllBytes (fullPath);
			}
			return null;
		}

		/// <summary>
		/// Loads the lua bytes from disk.
		/// </summary>
		/// <returns>The lua bytes from disk.</returns>
		/// <param name="filename">Filename.</param>
		public static LuaByteBuffer LoadLuaBytesFromDisk(string filename)
		{
			byte[] bytes = LoadBytesFromDisk (filename);
			// A missing file becomes an empty buffer, so Lua always gets a LuaByteBuffer.
			if (bytes == null) {
				bytes = new byte[]{ };
			}
				
			return new LuaByteBuffer (bytes);
		}

		/// <summary>
		/// Sets the obj layer hierarchy.
		/// </summary>
		/// <param name="go">Go.</param>
		/// <param name="layerName">Layer name.</param>
		public static void SetObjLayerHierarchy(GameObject go, string layerName)
		{
			// The layer comes from its name, and inactive children are included.
			int layer = LayerMask.NameToLayer(layerName);
			Transform[] trans = go.GetComponentsInChildren<Transform>(true);
			foreach (var item in trans)
			{
				item.gameObject.layer = layer;
			}
		}

		public static Tweener MatDoProperty(Material mat, string property, float fromValue, float toValue, float duration)
		{
			// The property id is computed once and reused by every tween update.
			int id = Shader.PropertyToID(property);
			return DG.Tweening.DOTween.To((float value) =>
				{
					mat.SetFloat(id, value);
				}, fromValue, toValue, duration);
		}

		public static string GetUidByNum(string numStr)
		{
			long uidnum = long.Parse(numStr);
			// The parity of the number goes into bit 32 and is ORed with a fixed constant and the
			// number itself: for "7", 7 % 2 = 1, so 1 << 32 = 4294967296 is set.
			long svrid = uidnum % 2;
			uidnum = (0x0001FC0000000000L | (svrid << 32)) | (uidnum);
			return uidnum.ToString();
		}

		public static void AddCallbackForScrollRect(ScrollRect scrollRect, LuaFunction func)
		{
			// ScrollRect passes its normalized scroll position as a Vector2.
			scrollRect.onValueChanged.AddListener((value) =>
				{
					func.Call(value);
				});
		}

		public static int GetRuntimePlatform()
		{
			// Codes: 1 for Android, 2 for iPhone, 3 for the Windows editor, 0 for any other
			// platform.
			if (Application.platform == RuntimePlatform.Android)
			{
				return 1;
			}
			else if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				return 2;
			}
			else if(Application.platform == RuntimePlatform.WindowsEditor)
			{
				return 3;
			}

			return 0;
		}

		public static void WebRequest(string url)
		{
			// The request is sent and not awaited; its result is never read.
			var req = UnityEngine.Networking.UnityWebRequest.Get(url);
			req.Send();
		}

		public static void RemoveAlphaTexture(Image img) {
			// The alpha texture is cleared only when the sprite carries a split alpha texture.
			if (img && img.sprite.associatedAlphaSplitTexture) {
				img.canvasRenderer.SetAlphaTexture (null);
			}
		}

		public static void WarmUpSVC(ShaderVariantCollection svc)
		{
			svc.WarmUp ();
		}

		/// <summary>
		/// Created once, at class initialization, at the screen size of that moment with no depth
		/// buffer; every CaptureCamera call reuses it.
		/// </summary>
		private static RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 0);

		public static void RefreshRelativeOrder(GameObject obj, int order)
		{
			if(obj != null)
			{
				EL_RelativeOrderController relativeOrderController = obj.GetComponent<EL_RelativeOrderController>();
				if(relativeOrderController)
				{
					relativeOrderController.Refresh(order);
				}
			}
		}
        public static void RefreshRelativeOrder(Image img,int offset)
        {
            if(img !=null)
            {
                EL_RelativeOrderController relativeOrderController = img.GetComponent<EL_RelativeOrderController>();
                if(relativeOrderController)
                {
                        // The order is relative to the image's canvas: a canvas sortingOrder of 10
                        // with offset 2 gives 12.
                        int order=  img.canvas.sortingOrder+offset;
                        relativeOrderController.Refresh(order);
                }
            }
        }
		/// <summary>
		/// Requests the sprite from URL.
		/// </summary>
		/// <param name="monoBehaviour">Mono behaviour.</param>
		/// <param name="url">URL.</param>
		/// <param name="luaCallback">Lua callback.</param>
		public static void RequestSpriteFromURL(MonoBehaviour monoBehaviour, string url, LuaFunction luaCallback)
		{
			if(monoBehaviour != null && luaCallback != null)
			{
				// The coroutine runs on the given MonoBehaviour, so it stops if that behaviour is
				// disabled or destroyed.
				monoBehaviour.StartCoroutine(RequestTextureFromURL(url, luaCallback));
			}
		}

		/// <summary>
		/// Requests the texture from URL.
		/// </summary>
		/// <returns>The request coroutine.</returns>
		/// <param name="url">URL.</param>
		/// <param name="luaCallback">Lua callback.</param>
		private static IEnumerator RequestTextureFromURL(string url, LuaFunction luaCallback)
		{
            // The using block disposes the request when the coroutine ends.
            using (UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequestTexture.GetTexture(url))
            {
                yield return www.Send();

                // On a network error the message is only logged and the Lua callback is never
                // called.
                if (www.isNetworkError)
                {
                    Debug.Log(www.error);
                }
                else
                {
                    Texture2D texture = UnityEngine.Networking.DownloadHandlerTexture.GetContent(www);
                    if (texture != null)
                    {
                        // The sprite covers the whole texture with a centred pivot.
                        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                        if (sprite != null)
                        {
                            luaCallback.Call(sprite);
                        }
                    }
                }
            }
		}

		public static void SetUIByWorldPos(Canvas canvas, Vector3 point, RectTransform rect)
		{
			Vector2 viewpos;
			// The world point is projected with Camera.main, then mapped into the canvas rect
			// using the canvas's worldCamera, which is null for an overlay canvas.
			RectTransformUtility.ScreenPointToLocalPointInRectangle (canvas.transform as RectTransform,Camera.main.WorldToScreenPoint(point), canvas.worldCamera,out viewpos);
			// The point is local to the canvas RectTransform, so it matches anchoredPosition only
			// when rect is a direct child anchored at the canvas pivot.
			rect.anchoredPosition = viewpos;
		}
	}
}
