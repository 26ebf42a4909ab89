// Stand-in for Unity Addressables (UnityEngine.ResourceManagement): operation handles and resource locations (plain stand-in of the engine's asset system).
using System;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    /// <summary>
    /// The handle of a load. Every load of this stand-in finishes at once, so a Completed handler
    /// is called as soon as it is added.
    /// </summary>
    public struct AsyncOperationHandle<TObject>
    {
        private readonly TObject m_Result;
        private readonly AsyncOperationStatus m_Status;

        internal AsyncOperationHandle(AsyncOperationStatus status, TObject result)
        {
            m_Status = status;
            m_Result = result;
        }

        public AsyncOperationStatus Status => m_Status;

        /// <summary>The loaded asset; default (null) when the load failed.</summary>
        public TObject Result => m_Result;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (value != null && m_Status != AsyncOperationStatus.None)
                    value(this);
            }
            remove
            {
                // Handlers are called when added, so none is kept.
            }
        }
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    /// <summary>Where an asset is; this stand-in loads it by its PrimaryKey (the registered address).</summary>
    public interface IResourceLocation
    {
        string PrimaryKey { get; }
    }
}
