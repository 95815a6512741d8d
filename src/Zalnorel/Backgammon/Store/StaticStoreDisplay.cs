#region

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

namespace Zalnorel.Backgammon.Store
{
    /// <summary>
    /// A store whose panels are laid out in the scene under the container: once the purchaser is
    /// ready, each panel is given the store's product at its place and DisplayReady is raised.
    /// </summary>
    public class StaticStoreDisplay : StoreDisplayBase
    {
        [SerializeField] ItemStoreType storeType;

        public event Action DisplayReady;

        void Start()
        {
            // Real-money panels read their price from the purchaser, so they wait for it.
            if (Purchaser.IsInitialized)
                Load();
            else
                Purchaser.PurchaserInitialized += Load;
        }

        void OnDestroy()
        {
            Purchaser.PurchaserInitialized -= Load;
        }

        void Load()
        {
            Purchaser.PurchaserInitialized -= Load;
            Init();
            PlayFabManager.GetStore(storesID[storeType], OnStoreLoaded);
        }

        protected override void CreatePanels(List<ProductModel> products)
        {
            List<ProductModel> orderedProducts = ReloadInfo(products);

            for (int i = 0; i < conteiner.childCount && i < orderedProducts.Count; i++)
            {
                IProductDisplay display = conteiner.GetChild(i).GetComponent<IProductDisplay>();
                display.Config(orderedProducts[i], checkout);
            }

            if (DisplayReady != null)
                DisplayReady();
        }
    }
}
