// Stand-in for Unity Addressables (UnityEngine.AddressableAssets): loads by address from assets the host registered (plain stand-in of the engine's asset system).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets
{
    /// <summary>
    /// Loads finish at once. An address that is not registered, or whose asset is not a T, gives
    /// a Failed handle with a null Result.
    /// </summary>
    public static class Addressables
    {
        public enum MergeMode
        {
            None = 0,
            UseFirst = 0,
            Union = 1,
            Intersection = 2
        }

        private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        /// <summary>Stand-in only: makes the asset loadable under the address (replacing any before).</summary>
        public static void Register(string address, Object asset)
        {
            s_Assets[address] = asset;
        }

        /// <summary>Stand-in only: forgets every registered asset (tests).</summary>
        public static void Reset()
        {
            s_Assets.Clear();
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            if (TryFind(key, out TObject asset))
                return new AsyncOperationHandle<TObject>(AsyncOperationStatus.Succeeded, asset);
            Debug.LogError($"[Addressables] No asset of type {typeof(TObject).Name} at key '{key}'.");
            return new AsyncOperationHandle<TObject>(AsyncOperationStatus.Failed, default(TObject));
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(IResourceLocation location)
        {
            return LoadAssetAsync<TObject>(location?.PrimaryKey);
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(IList<IResourceLocation> locations, Action<TObject> callback)
        {
            return LoadAssetsAsync(locations, callback, true);
        }

        /// <summary>Every location must load, else the handle fails.</summary>
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(IList<IResourceLocation> locations, Action<TObject> callback, bool releaseDependenciesOnFailure)
        {
            var keys = new List<object>();
            if (locations != null)
            {
                foreach (IResourceLocation location in locations)
                    keys.Add(location?.PrimaryKey);
            }
            return LoadAssetsAsync(keys, callback, MergeMode.Intersection, releaseDependenciesOnFailure);
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(IEnumerable keys, Action<TObject> callback, MergeMode mode)
        {
            return LoadAssetsAsync(keys, callback, mode, true);
        }

        /// <summary>
        /// UseFirst: the assets of the first key that has any; Union: the assets of any key;
        /// Intersection: every key must have an asset (each address holds one asset here).
        /// </summary>
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(IEnumerable keys, Action<TObject> callback, MergeMode mode, bool releaseDependenciesOnFailure)
        {
            var found = new List<TObject>();
            bool missing = false;
            if (keys != null)
            {
                foreach (object key in keys)
                {
                    if (TryFind(key, out TObject asset))
                    {
                        if (!found.Contains(asset))
                            found.Add(asset);
                        if (mode == MergeMode.UseFirst)
                            break;
                    }
                    else
                    {
                        missing = true;
                    }
                }
            }
            if (found.Count == 0 || (mode == MergeMode.Intersection && missing))
                return Failed<IList<TObject>>(keys);
            return Succeeded<TObject>(found, callback);
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            return LoadAssetsAsync(key, callback, true);
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback, bool releaseDependenciesOnFailure)
        {
            if (!TryFind(key, out TObject asset))
                return Failed<IList<TObject>>(key);
            return Succeeded<TObject>(new List<TObject> { asset }, callback);
        }

        private static AsyncOperationHandle<IList<TObject>> Succeeded<TObject>(List<TObject> assets, Action<TObject> callback)
        {
            // The callback runs for each asset before the handle is handed back (and so before
            // any Completed handler).
            if (callback != null)
            {
                foreach (TObject asset in assets)
                    callback(asset);
            }
            return new AsyncOperationHandle<IList<TObject>>(AsyncOperationStatus.Succeeded, assets);
        }

        private static AsyncOperationHandle<T> Failed<T>(object key)
        {
            Debug.LogError($"[Addressables] Could not load the assets of key '{key}'.");
            return new AsyncOperationHandle<T>(AsyncOperationStatus.Failed, default(T));
        }

        private static bool TryFind<TObject>(object key, out TObject asset)
        {
            asset = default(TObject);
            string address = key as string;
            if (address == null && key is AssetReference reference)
                address = reference.AssetGUID;
            if (address == null || !s_Assets.TryGetValue(address, out Object found))
                return false;
            if (found is TObject typed)
            {
                asset = typed;
                return true;
            }
            return false;
        }
    }

    /// <summary>A reference to an addressable asset; this stand-in loads it by its GUID as an address.</summary>
    public class AssetReference
    {
        public AssetReference(string guid)
        {
            AssetGUID = guid;
        }

        public string AssetGUID { get; }

        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            return Addressables.LoadAssetAsync<TObject>(AssetGUID);
        }
    }

    public class AssetReferenceGameObject : AssetReference
    {
        public AssetReferenceGameObject(string guid) : base(guid)
        {
        }
    }
}
