/*
 * Wraps an ELTools.ResourceManager for C# and Lua callers, with the shared instance found through
 * AppFacade. Initialize creates and initializes the inner manager, rooted at StreamingAssets under
 * Util.DataPathForResManager, then runs the given callback. Until then, request methods return
 * false, getters return null and return methods do nothing. Request methods turn LuaFunction
 * callbacks into delegates. Bundles, assets and clones are tracked by a requester object and
 * handed back through the Return methods or CancleRequest.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

using LuaInterface;
namespace BelmeRio
{
    public class ResourceManager : BaseManager
    {
        /// <summary>
        /// Null until Initialize has run with a non-null callback.
        /// </summary>
        ELTools.ResourceManager elMgr;
        bool useELTools = true;

        public ResourceManager()
        {
        }

        /// <summary>
        /// Facade持有的ResourceManager
        /// </summary>
        public static ResourceManager Instance
        {
            // Looks up the manager registered under "ResourceManager" on each access, so it
            // returns null-like results only if nothing is registered under that name.
            get { return AppFacade.Instance.GetManager<ResourceManager>("ResourceManager"); }
        }

        ELTools.ResourceManager ELResMgr
        {
            get { return elMgr; }
        }

        public void Initialize(string manifestName, Action initOK)
        {
            // Initializes only when there is no inner manager or it reports not inited; later
            // calls do nothing and do not run initOK.
            if (elMgr == null || !elMgr.inited)
            {
                // With a null callback nothing is created, so a callback is required for
                // initialization to happen.
                if (initOK != null)
                {
                    string pathStreamingAsset_PC = System.IO.Path.Combine(Util.DataPathForResManager, "StreamingAssets");
                    // The inner manager is bound to this component's GameObject.
                    elMgr = ELTools.ResourceManager.CreateInstance(gameObject, pathStreamingAsset_PC);

                    elMgr.Init();
                    initOK();
                }
            }
        }

        public static void ResetShader(UnityEngine.Object obj)
        {
        }

        public bool RequestAllAssets(string[] bundles, object requester, LuaFunction bundleCompeteCallback)
        {
            if (elMgr == null)
                return false;

            // The Lua function receives each completed bundle name; without one, the overload
            // without a callback is used.
            if (bundleCompeteCallback != null)
                return ELResMgr.RequestAllAssetsFromBundles(bundles, requester, (abName) =>
                {
                    bundleCompeteCallback.Call(abName);
                });
            else
                return ELResMgr.RequestAllAssetsFromBundles(bundles, requester);
        }

        public bool RequestAssets(string bundle, string[] assets, System.Type[] types, object requester, LuaFunction assetsCompleteCallback)
        {
            if (elMgr == null)
                return false;

            if (assetsCompleteCallback != null)
                return ELResMgr.RequestAssetsFromBundle(bundle, assets, types, requester, (abName, _assets, _types) =>
                {
                    assetsCompleteCallback.Call(abName, _assets, _types);
                });
            else
                return ELResMgr.RequestAssetsFromBundle(bundle, assets, types, requester);
        }

        public UnityEngine.Object GetAsset(string bundle, string asset, System.Type assetType, object requester)
        {
            if (elMgr == null)
                return null;

            return ELResMgr.GetAsset(bundle, asset, assetType, requester);
        }

        public UnityEngine.Object[] GetAssets(string bundle, object requester, System.Type assetType)
        {
            if (elMgr != null)
                return ELResMgr.GetAssets(bundle, requester,assetType);
            else
                return null;
        }

        public void SetAssetCapacity(string bundle, string asset, int capacity)
        {
            if (elMgr != null)
                ELResMgr.SetClonePoolCapacity(bundle, asset, capacity);
        }

        public GameObject CloneAsset(string bundleName, string assetName, object requester)
        {
            if (elMgr == null)
                return null;
            return ELResMgr.CloneAsset(bundleName, assetName, requester);
        }

        public void CancleRequest(object requester)
        {
            // Equivalent to ReturnAllByRequester(requester, true, true): pending requests are
            // cancelled and everything held for the requester is unloaded.
            if (elMgr != null)
                ELResMgr.ReturnAllByRequester(requester, true, true);
        }

        public void ReturnClones(string bundle, string assetName, GameObject[] clones)
        {
            if (elMgr != null && clones != null)
            {
                // Null entries are filtered out, so [a, null, b] returns [a, b], and an all-null
                // array makes no call at all.
                List<GameObject> objList = new List<GameObject>();
                for (int i = 0; i < clones.Length; ++i)
                {
                    if (clones[i] != null)
                    {
                        objList.Add(clones[i]);
                    }
                }

                if (objList.Count > 0)
                {
                    ELResMgr.ReturnClones(bundle, assetName, objList.ToArray());
                }
            }
        }

        public void ReturnCloneOne(string bundle, string assetName, GameObject clone, bool isExtra = false)
        {
            if (elMgr != null && clone != null)
            {
                // isExtra is passed through unchanged to the inner manager.
                ELResMgr.ReturnCloneOne(bundle, assetName, clone, isExtra);
            }
        }

        public void ReturnBundleByName(object requester, string bundle, bool unloadAll = true)
        {
            if (elMgr != null)
            {
                ELResMgr.ReturnBundleByName(requester, bundle, unloadAll);
            }
        }

        public void ReturnAllByRequester(object requester, bool cancelRequest, bool unloadAll)
        {
            if (elMgr != null)
            {
                ELResMgr.ReturnAllByRequester(requester, cancelRequest, unloadAll);
            }
        }

        public void UnloadUnusedAssets()
        {
            // Uses Unity's global unload of unused assets, which does not depend on the inner
            // manager and works even before Initialize.
            Resources.UnloadUnusedAssets();
        }
    }
}
