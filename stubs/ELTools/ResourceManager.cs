// Stand-in for the maker's ELTools asset-bundle manager: a bundle is a folder under root, its assets blank stand-ins of its files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ELTools
{
    public class ResourceManager : MonoBehaviour
    {
        class ClonePool
        {
            public int capacity;
            public readonly Stack<GameObject> free = new Stack<GameObject>();
        }

        public bool inited;
        string root;
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        readonly Dictionary<string, ClonePool> pools = new Dictionary<string, ClonePool>();
        readonly Dictionary<object, HashSet<string>> held = new Dictionary<object, HashSet<string>>();
        readonly Dictionary<GameObject, object> clones = new Dictionary<GameObject, object>();

        public static ResourceManager CreateInstance(GameObject host, string root)
        {
            ResourceManager mgr = host.AddComponent<ResourceManager>();
            mgr.root = root;
            return mgr;
        }

        public void Init() { inited = Directory.Exists(root); }

        public bool RequestAllAssetsFromBundles(string[] bundles, object requester, Action<string> cb = null)
        {
            foreach (string bundle in bundles)
            {
                if (GetAssets(bundle, requester, null) == null) return false;
                if (cb != null) cb(bundle);
            }
            return true;
        }

        public bool RequestAssetsFromBundle(string bundle, string[] assetNames, Type[] types, object requester, Action<string, string[], Type[]> cb = null)
        {
            if (!Hold(requester, bundle)) return false;
            for (int i = 0; i < assetNames.Length; i++) Load(bundle, assetNames[i], types == null ? null : types[i]);
            if (cb != null) cb(bundle, assetNames, types);
            return true;
        }

        public Object GetAsset(string bundle, string asset, Type type, object requester)
        {
            return Hold(requester, bundle) ? Load(bundle, asset, type) : null;
        }

        /// <summary>Every asset of the bundle of that type (any type when null); null when there is no such bundle.</summary>
        public Object[] GetAssets(string bundle, object requester, Type type)
        {
            if (!Hold(requester, bundle)) return null;
            return Directory.GetFiles(Path.Combine(root, bundle))
                .Select(f => Load(bundle, Path.GetFileNameWithoutExtension(f), type)).Where(a => a != null).ToArray();
        }

        public void SetClonePoolCapacity(string bundle, string asset, int capacity) { Pool(bundle, asset).capacity = capacity; }

        public GameObject CloneAsset(string bundle, string asset, object requester)
        {
            GameObject clone = null;
            Stack<GameObject> free = Pool(bundle, asset).free;
            while (!clone && free.Count > 0) clone = free.Pop();
            if (!clone)
            {
                GameObject prefab = GetAsset(bundle, asset, typeof(GameObject), requester) as GameObject;
                if (!prefab) return null;
                clone = Instantiate(prefab, null);
            }
            clones[clone] = requester;
            return clone;
        }

        public void ReturnClones(string bundle, string asset, GameObject[] returned)
        {
            foreach (GameObject clone in returned) ReturnCloneOne(bundle, asset, clone, false);
        }

        /// <summary>Back into the pool, under this manager and inactive, up to its capacity; destroyed past it or when isExtra.</summary>
        public void ReturnCloneOne(string bundle, string asset, GameObject clone, bool isExtra)
        {
            clones.Remove(clone);
            ClonePool pool = Pool(bundle, asset);
            if (isExtra || pool.free.Count >= pool.capacity)
            {
                Destroy(clone);
                return;
            }
            clone.SetActive(false);
            clone.transform.SetParent(transform, false);
            pool.free.Push(clone);
        }

        public void ReturnBundleByName(object requester, string bundle, bool unloadAll)
        {
            HashSet<string> bundles;
            if (held.TryGetValue(requester, out bundles)) bundles.Remove(bundle);
        }

        /// <summary>Drops the requester's bundles and destroys its clones; loading is immediate here, so there is no request to cancel.</summary>
        public void ReturnAllByRequester(object requester, bool cancelRequest, bool unloadAll)
        {
            held.Remove(requester);
            foreach (GameObject clone in clones.Where(c => Equals(c.Value, requester)).Select(c => c.Key).ToList())
            {
                clones.Remove(clone);
                Destroy(clone);
            }
        }

        bool Hold(object requester, string bundle)
        {
            if (!Directory.Exists(Path.Combine(root, bundle))) return false;
            HashSet<string> bundles;
            if (!held.TryGetValue(requester, out bundles)) held[requester] = bundles = new HashSet<string>();
            bundles.Add(bundle);
            return true;
        }

        ClonePool Pool(string bundle, string asset)
        {
            ClonePool pool;
            if (!pools.TryGetValue(bundle + "/" + asset, out pool)) pools[bundle + "/" + asset] = pool = new ClonePool();
            return pool;
        }

        /// <summary>A GameObject (inactive, so nothing shows) for a prefab or when the type asked is GameObject or none, else a Texture2D; null when the file is absent or not of that type.</summary>
        Object Load(string bundle, string asset, Type type)
        {
            string file = Directory.GetFiles(Path.Combine(root, bundle)).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == asset);
            if (file == null) return null;
            bool prefab = type == null || type == typeof(GameObject) || file.EndsWith(".prefab");
            string key = prefab ? file : file + ":texture";
            Object obj;
            if (!assets.TryGetValue(key, out obj) || !obj)
            {
                if (prefab)
                {
                    GameObject go = new GameObject(asset);
                    go.SetActive(false);
                    obj = go;
                }
                else
                    obj = new Texture2D(1, 1) { name = asset };
                assets[key] = obj;
            }
            return type == null || type.IsInstanceOfType(obj) ? obj : null;
        }
    }
}
