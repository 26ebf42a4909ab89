/*
 * Wraps Addressables loads as UniRx observables, so callers subscribe to a load's completion
 * instead of attaching callbacks themselves. Every method has the same shape. The Addressables
 * load starts as soon as the method is called, and Observable.Return lifts its handle into a
 * one-value stream. SelectMany then swaps that stream for one built from the handle's Completed
 * event: subscribing attaches a handler and disposing the subscription detaches it. The handle is
 * emitted whether the load succeeded or failed, so subscribers must check its Status, and nothing
 * here releases it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace AddressablesRX
{
    public static class AddressablesRXAssetLoader
    {
        /// <summary>
        /// The load begins when this method runs, not on subscription; subscribing twice attaches
        /// two Completed handlers to the same handle rather than loading twice.
        /// </summary>
        public static IObservable<AsyncOperationHandle<TObject>> LoadAsset<TObject>(AssetReference assetRef)
        {
            // FromEvent only forwards Completed and adds no completion of its own, so the stream
            // stays open after the handle arrives until the subscriber disposes it.
            return Observable.Return(assetRef.LoadAssetAsync<TObject>()).SelectMany(handle => Observable.FromEvent<AsyncOperationHandle<TObject>>(
                asyncOperationHandler => handle.Completed += asyncOperationHandler,
                asyncOperationHandler => handle.Completed -= asyncOperationHandler)
            );
        }

        /// <summary>
        /// Same pattern for an already resolved resource location instead of an AssetReference.
        /// </summary>
        public static IObservable<AsyncOperationHandle<TObject>> LoadAsset<TObject>(IResourceLocation location)
        {
            return Observable.Return(Addressables.LoadAssetAsync<TObject>(location)).SelectMany(handle => Observable.FromEvent<AsyncOperationHandle<TObject>>(
                asyncOperationHandler => handle.Completed += asyncOperationHandler,
                asyncOperationHandler => handle.Completed -= asyncOperationHandler)
            );
        }
        
        /// <summary>
        /// The key can be any value Addressables accepts as a key, such as an address string or a
        /// label.
        /// </summary>
        public static IObservable<AsyncOperationHandle<TObject>> LoadAsset<TObject>(object key)
        {
            return Observable.Return(Addressables.LoadAssetAsync<TObject>(key)).SelectMany(handle => Observable.FromEvent<AsyncOperationHandle<TObject>>(
                asyncOperationHandler => handle.Completed += asyncOperationHandler,
                asyncOperationHandler => handle.Completed -= asyncOperationHandler)
            );
        }
        
        /// <summary>
        /// Loads every location into one handle whose Result is a list; callback is handed to
        /// Addressables and runs for each asset as it loads.
        /// </summary>
        public static IObservable<AsyncOperationHandle<IList<TObject>>> LoadAssets<TObject>(IList<IResourceLocation> locations, Action<TObject> callback)
        {
            return Observable.Return(Addressables.LoadAssetsAsync<TObject>(locations, callback)).SelectMany(handle => Observable.FromEvent<AsyncOperationHandle<IList<TObject>>>(
                asyncOperationHandler => handle.Completed += asyncOperationHandler,
                asyncOperationHandler => handle.Completed -= asyncOperationHandler)
            );
        }
        
        /// <summary>
        /// releaseDependenciesOnFailure is forwarded unchanged to Addressables, which decides from
        /// it whether already loaded dependencies are released when the operation fails.
        /// </summary>
        public static IObservable<AsyncOperationHandle<IList<TObject>>> LoadAssets<TObject>(IList<IResourceLocation> locations, Action<TObject> callback, bool releaseDependenciesOnFailure)
        {
            return Observable.Return(Addressables.LoadAssetsAsync<TObject>(locations, callback, releaseDependenciesOnFailure)).SelectMany(handle => Observable.FromEvent<AsyncOperationHandle<IList<TObject>>>(
                asyncOperationHandler => handle.Completed += asyncOperationHandler,
                asyncOperationHandler => handle.Completed -= asyncOperationHandler)
            );
        }
        
        /// <summary>
        /// mode tells Addressables how the locations found for each key are combined, for example
        /// as a union or an intersection.
        /// </summary>
        public static IObservable<AsyncOperationHandle<IList<TObject>>> LoadAssets<TObject>(IEnumerable keys, Action<TObject> callback, Addressables.MergeMode mode)
        {
            return Observable.Return(Addressables.LoadAssetsAsync<TObject>(keys, callback, mode)).SelectMany(handle => Observable.FromEvent<AsyncOperationHandle<IList<TObject>>>(
                asyncOperationHandler => handle.Completed += asyncOperationHandler,
                asyncOperationHandler => handle.Completed -= asyncOperationHandler)
            );
        }
        
        /// <summary>
        /// Combines the keys overload with the failure release flag; both are forwarded unchanged.
        /// </summary>
        public static IObservable<AsyncOperationHandle<IList<TObject>>> LoadAssets<TObject>(IEnumerable keys, Action<TObject> callback, Addressables.MergeMode mode, bool releaseDependenciesOnFailure)
        {
            return Observable.Return(Addressables.LoadAssetsAsync<TObject>(keys, callback, mode, releaseDependenciesOnFailure)).SelectMany(handle => Observable.FromEvent<AsyncOperationHandle<IList<TObject>>>(
                asyncOperationHandler => handle.Completed += asyncOperationHandler,
                asyncOperationHandler => handle.Completed -= asyncOperationHandler)
            );
        }
        
        /// <summary>
        /// A single key, such as a label, that may resolve to many assets.
        /// </summary>
        public static IObservable<AsyncOperationHandle<IList<TObject>>> LoadAssets<TObject>(object key, Action<TObject> callback)
        {
            return Observable.Return(Addressables.LoadAssetsAsync<TObject>(key, callback)).SelectMany(handle => Observable.FromEvent<AsyncOperationHandle<IList<TObject>>>(
                asyncOperationHandler => handle.Completed += asyncOperationHandler,
                asyncOperationHandler => handle.Completed -= asyncOperationHandler)
            );
        }

        public static IObservable<AsyncOperationHandle<IList<TObject>>> LoadAssets<TObject>(object key, Action<TObject> callback, bool releaseDependenciesOnFailure)
        {
            return Observable.Return(Addressables.LoadAssetsAsync<TObject>(key, callback, releaseDependenciesOnFailure)).SelectMany(handle => Observable.FromEvent<AsyncOperationHandle<IList<TObject>>>(
                asyncOperationHandler => handle.Completed += asyncOperationHandler,
                asyncOperationHandler => handle.Completed -= asyncOperationHandler)
            );
        }
        
    }
}
