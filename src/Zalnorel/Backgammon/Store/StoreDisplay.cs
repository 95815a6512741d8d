#region

using UnityEngine;

#endregion

namespace Zalnorel.Backgammon.Store
{
    /// <summary>
    /// A store tab that always shows the same PlayFab store, set up by its owner.
    /// </summary>
    public class StoreDisplay : DynamicStoreDisplay
    {
        [SerializeField] ItemStoreType storeType;

        public void SetupStoreDisplay()
        {
            Show(storeType);
        }
    }
}
