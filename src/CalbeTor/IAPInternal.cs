/*
 * Lazily created singleton that runs a purchase or restore through Billing and reports the outcome
 * to the handlers registered by IAP. Each setter replaces the previous handler, so only the latest
 * one of each kind is called.
 */
using UnityEngine;

namespace CalbeTor
{
	public class IAPInternal
	{
	    private string currentProductId;
	    private static bool isUserBuy = false;
	    public static bool purchaseLiving { get; private set; }
	    public static bool purchaseCompleted { get; private set; }
	    public static bool restorePurchaseSuccess { get; private set; }
	    public static bool restoreResult { get; private set; }
	    
	    private BuyComplete buyCompleteCallBack;
	    private BuyFailed buyFailedCallBack;
	    
	    private RemoveAdSuccess removeSuccess;

	    private static IAPInternal iapInstance = null;
	    public static IAPInternal instance
	    {
	        get
	        {
	            if (iapInstance == null)
	            {
	                iapInstance = new IAPInternal();
	            }
	            return iapInstance;
	        }

	    }

	    public void SetBuyComplete(BuyComplete callback)
	    {
	        buyCompleteCallBack = callback;
	        Debug.Log("------ Set buyCompleteCallBack");
	    }

	    public void SetBuyFailed(BuyFailed callback)
	    {
	        buyFailedCallBack = callback;
	    }

	    public void SetRemoveSuccess(RemoveAdSuccess callback){
	        removeSuccess = callback;
	    }

		public void BuyProductID(string productId) {
			Answer(Billing.Purchase(productId));
		}
		
		public void Restore_IAP(){
			// Restore counts as paid when Billing.Restore returns one or more entries; an empty
			// result runs the failure path.
			Answer(Billing.Restore().Length > 0);
		}

		// Paid: the removal succeeds. Unpaid: the fail tip and the buy-failed callback.
		void Answer(bool paid) {
			if (paid) {
				if (buyCompleteCallBack != null) buyCompleteCallBack();
				if (removeSuccess != null) removeSuccess();
			} else {
				// The game's own failure reaction runs before the registered buy-failed handler.
				GameProgress.GetInstance().OnBuyFailed();
				if (buyFailedCallBack != null) buyFailedCallBack();
			}
		}
	    

	    private IAPInternal()
	    {
	    }

		/// <summary>
		/// These two flags have no setter in this class other than this reset, so they stay false.
		/// </summary>
		public static void ResetPurchaseForeground(){
			purchaseLiving = false;
			purchaseCompleted = false;
		}
	}

}
