/*
 * Sells and restores the no-ads product. NoAds and RestoreTransactions ask BillingStore, whose
 * answers come back to OnPurchase and OnRestore. When either answer names _noAdsProductId,
 * NoAdsConfirmed saves the flag, tells AdsController and hides the shop buttons. Start hides those
 * buttons at launch when the saved flag is already set.
 */
using System;
using UnityEngine;

namespace Obnerix
{
    /// <summary>
    /// The no-ads purchase, through the store's billing. The purchase counts only once the
    /// store confirms it; the confirmation is saved, so it holds after a restart.
    /// </summary>
    public class IAPController : MonoSingleton<IAPController>
    {
        [SerializeField] private string _noAdsProductId = "noads";

        public static bool NoAdsPurchased
        {
            // Reads 0 when the flag was never saved or its check fails, so only a confirmed,
            // unedited save counts as bought.
            get { return SavingData.GetData("NoAdsPurchased") == 1; }
        }

        private void Start()
        {
            if (NoAdsPurchased)
            {
                MonoSingleton<GUIController>.Instance.HideIAPButtons();
            }
        }

        public void NoAds()
        {
            BillingStore.Purchase(_noAdsProductId, OnPurchase);
        }

        public void RestoreTransactions()
        {
            BillingStore.Restore(OnRestore);
        }

        private void OnPurchase(string productId, bool success)
        {
            if (success && productId == _noAdsProductId)
            {
                NoAdsConfirmed();
            }
        }

        private void OnRestore(string[] ownedProducts)
        {
            // A null list, or one without the product, leaves everything as it was; a restore
            // never clears the flag.
            if (ownedProducts != null && Array.IndexOf(ownedProducts, _noAdsProductId) >= 0)
            {
                NoAdsConfirmed();
            }
        }

        private void NoAdsConfirmed()
        {
            // Saved first, so AdsController and GUIController already see NoAdsPurchased as true
            // when they are told.
            SavingData.SetData("NoAdsPurchased", 1);
            MonoSingleton<AdsController>.Instance.OnNoAds();
            MonoSingleton<GUIController>.Instance.HideIAPButtons();
        }
    }
}
