/*
 * Connects the shop's buttons to in-app purchases through Unibiller and credits the Account when a
 * purchase completes. Start registers the event handlers, initialises the biller and caches its
 * item array. Each Buy, Coins or SpecialOffer method starts a purchase at one array position, and
 * onPurchased later maps the purchased id to a PurchasableItems entry and adds its Amount to Money
 * or Diamonds. The remaining methods trade ads, a shared page or in-game money for fuel or
 * rewards; the purchase and refuel paths save the Account through MiniSave and refresh the shown
 * balance.
 */
using UnityEngine;

using System.Collections.Generic;         

public class UnibillManager : MonoBehaviour {
    [System.Serializable]
	public class PackItem{
		public string Name;
        public PackType packType;
		public int Amount;
		public float Price;
	}

    public enum PackType { Money, Diamonds};
    public Account account;

    public List<PackItem> PurchasableItems = new List<PackItem>(); 

    /// <summary>
    /// Filled in Start. The Buy methods index it, so they need Start to have run and need at least
    /// 16 entries for the last offer.
    /// </summary>
    private PurchasableItem[] items;
    
	void Start() {
        // Without the inventory resource, the object is disabled before any handler is attached,
        // so no purchase is credited here.
        if (Resources.Load("unibillInventory.json") == null) {
            Debug.LogError("You must define your purchasable inventory within the inventory editor!");
            gameObject.SetActive(false);
            return;
        }
        Unibiller.onBillerReady += onBillerReady;
        Unibiller.onTransactionsRestored += onTransactionsRestored;
        Unibiller.onPurchaseCancelled += onCancelled;
		Unibiller.onPurchaseFailed += onFailed;
        Unibiller.onPurchaseCompleteEvent += onPurchased;
		
		// Finally, initialise Unibill.
        Unibiller.Initialise();

        items = Unibiller.AllPurchasableItems;

        if (account == null)
        {
			account = FindObjectOfType(typeof(Account)) as Account;
        }
	}
	
	// Unibiller's events outlive the scene: a destroyed manager must not credit purchases again.
	void OnDestroy() {
        Unibiller.onBillerReady -= onBillerReady;
        Unibiller.onTransactionsRestored -= onTransactionsRestored;
        Unibiller.onPurchaseCancelled -= onCancelled;
        Unibiller.onPurchaseFailed -= onFailed;
        Unibiller.onPurchaseCompleteEvent -= onPurchased;
	}

	/// <summary>
	/// Biller readiness is ignored; items are read right after Initialise.
	/// </summary>
	private void onBillerReady(UnibillState state) {
	}
	
	private void onTransactionsRestored(bool success) {
		Debug.Log("Transactions restored.");
	}
	
	/// Event handler called when a purchase completes.
	private void onPurchased(PurchaseEvent e) {

        Debug.Log("Purchase OK: " + e.PurchasedItem.Id);
        Debug.Log(string.Format("{0} has now been purchased {1} times.", e.PurchasedItem.name,
                                        Unibiller.GetPurchaseCount(e.PurchasedItem)));

        if (account == null)
        {
			account = FindObjectOfType(typeof(Account)) as Account;
        }


        // Each id is compared exactly, so "21_p1" does not also match "21_p10". Ids 21_p1 to
        // 21_p16 read PurchasableItems positions 0 to 15, and some of them also set Ads.
        if (e.PurchasedItem.Id == "21_p1")
        {
            Account.instance.Money += PurchasableItems[0].Amount;
        }
        if (e.PurchasedItem.Id == "21_p2")
        {
            Account.instance.Money += PurchasableItems[1].Amount;
        }
        if (e.PurchasedItem.Id == "21_p3")
        {
            Account.instance.Ads = true;
            Account.instance.Money += PurchasableItems[2].Amount;
        }
        if (e.PurchasedItem.Id == "21_p4")
        {
            Account.instance.Ads = true;
            Account.instance.Money += PurchasableItems[3].Amount;
        }
        if (e.PurchasedItem.Id == "21_p5")
        {
            Account.instance.Ads = true;
            Account.instance.Money += PurchasableItems[4].Amount;
        }
        if (e.PurchasedItem.Id == "21_p6")
        {
            Account.instance.Ads = true;
            Account.instance.Money += PurchasableItems[5].Amount;
        }

        // From 21_p7 to 21_p13, and at 21_p16, the Amount goes to Diamonds; the other ids add to
        // Money.
        if (e.PurchasedItem.Id == "21_p7")
        {
            Account.instance.Diamonds += PurchasableItems[6].Amount;
        }
        if (e.PurchasedItem.Id == "21_p8")
        {
            
            
            Account.instance.Diamonds += PurchasableItems[7].Amount;
        }
        if (e.PurchasedItem.Id == "21_p9")
        {
            Account.instance.Ads = true;
            Account.instance.Diamonds += PurchasableItems[8].Amount;
        }
        if (e.PurchasedItem.Id == "21_p10")
        {
            Account.instance.Ads = true;
            Account.instance.Diamonds += PurchasableItems[9].Amount;
        }
        if (e.PurchasedItem.Id == "21_p11")
        {
            Account.instance.Ads = true;
            Account.instance.Diamonds += PurchasableItems[10].Amount;
        }
        if (e.PurchasedItem.Id == "21_p12")
        {
            Account.instance.Ads = true;
            Account.instance.Diamonds += PurchasableItems[11].Amount;
        }
        if (e.PurchasedItem.Id == "21_p13")
        {
            Account.instance.Ads = true;
            Account.instance.Diamonds += PurchasableItems[12].Amount;
        }
        if (e.PurchasedItem.Id == "21_p14")
        {
            Account.instance.Ads = true;
            Account.instance.Money += PurchasableItems[13].Amount;
        }

        if (e.PurchasedItem.Id == "21_p15")
        {
            Account.instance.Ads = true;
            Account.instance.Money += PurchasableItems[14].Amount;
        }
        if (e.PurchasedItem.Id == "21_p16")
        {
            Account.instance.Ads = true;
            Account.instance.Diamonds += PurchasableItems[15].Amount;
        }
        
        // Saved once after crediting, whichever id matched, including none.
        Account.instance.MiniSave();

        // In scenes without an InterfaceManager, the credits are refreshed through the Garage
        // found in the scene instead.
        if (InterfaceManager.instance != null)
        {
            InterfaceManager.instance.topBar.UpdateTopBar();	
        }
        else
        {
			((Garage)FindObjectOfType(typeof(Garage))).SetCredits();
        }
	}
	
	private void onCancelled(PurchasableItem item) {
		Debug.Log("Purchase cancelled: " + item.Id);
	}
	
	private void onFailed(PurchasableItem item) {
		Debug.Log("Purchase failed: " + item.Id);
	}
    

    /// <summary>
    /// The Buy methods select by position in the biller's array, while onPurchased credits by id.
    /// items[0] must therefore be the item with id 21_p1, items[1] 21_p2, and so on, for each
    /// button to credit its own pack.
    /// </summary>
    public void BuyPack1()
    {
        Unibiller.initiatePurchase(items[0]);
    }

    public void BuyPack2()
    {
        Unibiller.initiatePurchase(items[1]);
    }

    public void BuyPack3()
    {
        Unibiller.initiatePurchase(items[2]);
    }

    public void BuyPack4()
    {
        Unibiller.initiatePurchase(items[3]);
    }

    public void BuyPack5()
    {
        Unibiller.initiatePurchase(items[4]);
    }

    public void BuyPack6()
    {
        Unibiller.initiatePurchase(items[5]);
    }

    public void BuyCoins1()
    {
        Unibiller.initiatePurchase(items[6]);
    }

    public void BuyCoins2()
    {
        Unibiller.initiatePurchase(items[7]);
    }

    public void BuyCoins3()
    {
        Unibiller.initiatePurchase(items[8]);
    }

    public void BuyCoins4()
    {
        Unibiller.initiatePurchase(items[9]);
    }

    public void BuyCoins5()
    {
        Unibiller.initiatePurchase(items[10]);
    }

    public void BuyCoins6()
    {
        Unibiller.initiatePurchase(items[11]);
    }

    public void SpecialOffer1()
    {
        Unibiller.initiatePurchase(items[12]);
    }

    public void SpecialOffer2()
    {
        Unibiller.initiatePurchase(items[13]);
    }

    public void SpecialOffer3()
    {
        Unibiller.initiatePurchase(items[14]);
    }

    public void SpecialOffer4()
    {
        Unibiller.initiatePurchase(items[15]);
    }


    /// <summary>
    /// Each ad helper sets videoState before calling VideoAd; that value is the only thing that
    /// tells the three ad rewards apart here.
    /// </summary>
    public void DoubleRewardForAd()
    {
        Account.instance.videoState = Account.VideoState.DoubleReward;
        Account.instance.VideoAd();
    }

    public void RefuelForAd()
    {
        Account.instance.videoState = Account.VideoState.Fuel;
        Account.instance.VideoAd();
    }

    /// <summary>
    /// Opens the page, stores a PlayerPrefs flag and fills fuel to 10 without any charge, then
    /// closes whichever shop is open in the current scene.
    /// </summary>
    public void RefuelForFacebook()
    {
        Application.OpenURL("https://www.facebook.com/ExampleStudioPage");
        PlayerPrefs.SetInt("FacebookRefuel", 1);
        Account.instance.Fuel = 10;
        Account.instance.MiniSave();
        Account.instance.topBar.UpdateTopBar();

        if (Garage.instance != null) Garage.instance.CloseFuelShop();

        if (InterfaceManager.instance != null)
        {
            InterfaceManager.instance.CloseShop();
        }
    }

    public void CoinsForAd()
    {
        Account.instance.videoState = Account.VideoState.FreeMoney;
        Account.instance.VideoAd();
    }

    public void RefuelForCash()
    {
        // Money must stay above zero after paying: with 500 and a price of 500 the difference is
        // 0, so the player is sent to the shop instead.
        if (Account.instance.Money - Account.instance.GetFuelPrice() > 0)
        {
            Account.instance.Money -= Account.instance.GetFuelPrice();
            // Fuel is set to 10 rather than increased.
            Account.instance.Fuel = 10;
            Account.instance.MiniSave();
            Account.instance.topBar.UpdateTopBar();

            if (Garage.instance != null) Garage.instance.CloseFuelShop();

            if (InterfaceManager.instance != null)
            {
                InterfaceManager.instance.CloseShop();
            }
        }
        else
        {
            // Both checks run, so a scene with both Garage and InterfaceManager opens both
            // go-to-shop panels.
            if (Garage.instance != null) Garage.instance.OpenGoToShop();

            if (InterfaceManager.instance != null)
            {
                InterfaceManager.instance.OpenGoToShop();
            }
        }
    }
}
