/*
 * Keeps a catalogue of purchasable items and the player's persisted coin balance, and drives
 * purchases through a pluggable payment backend. Each item is found by its pay index and holds at
 * most one sub-item per purchase method; AddPaymentItem builds the catalogue,
 * RefreshAvailableProducts prunes and orders it, and OnInitSucceed fills in the backend's price
 * text. A purchase starts in BuyCoins, BuyItem, BuyGiftBag or Pay, which record the current item,
 * sub-item and callback before asking the backend to buy. The backend reports back through
 * OnPurchased, OnPurchaseFailed, OnPurchaseCanceled and OnUpdateSubscriptionDate; successes are
 * only queued, so Update must be called regularly to apply them. Coin changes are written to DB
 * and copied to LocalUser and the cloud user record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameAnalyticsSDK;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GameAnalyticsSDK.Wrapper;

/// <summary>
/// Singleton by convention: the constructor overwrites the static instance, so GetInstance returns
/// whichever object was constructed most recently.
/// </summary>
public class PaymentManager
{
    /// <summary>
    /// Gold has the value 0 and HeartLimit is set explicitly to 3, so the values 1 and 2 have no
    /// name.
    /// </summary>
    public enum PaymentGiveType
    {
        Gold,
        HeartLimit=3
    }

    /// <summary>
    /// Checked by BuyCoins, BuyItem and BuyGiftBag; while it is false they show the PaymentNotReady
    /// message instead of calling Pay.
    /// </summary>
    public bool InitPaymentSDKResult = false;
    /// <summary>
    /// Passed as the cart type to both GameAnalytics business events in PaymentSuccessStatistics.
    /// </summary>
    public string CartType;
    public PayPriority PaymentPriority;

    /// <summary>
    /// One product of a PaymentItem for one purchase method; Order stays 0 until
    /// RefreshAvailableProducts copies the value from the store's product map.
    /// </summary>
    public class PaymentSubItem
    {
        public string ProductId{ get; set;}
        public string PriceStr{get;set;}
        public float Price{get;set;}
        public PurchaseMethod PayType{get;set;}
        public int GiveCoins{get;set;}
        /// <summary>
        /// Read only by OnBuyCoinPackageSuccess, which raises HeartManager.MaxHeartCount to this
        /// value when it is positive and larger than the current maximum.
        /// </summary>
        public int AddMaxHeartCount;
        /// <summary>
        /// Lower values rank first in GetMinOrderSubItem, GetMinSubOrder and GetMinOrderItem.
        /// </summary>
        public int Order{get;set;}
        public string SdkPayType{ get; set; }
        /// <summary>
        /// Back-reference to the owning item, used by Update to reach PayIndex from a resolved
        /// sub-item.
        /// </summary>
        public PaymentItem PayItem;
    }


    /// <summary>
    /// Groups the sub-items sold under one pay index; because SubItems is keyed by purchase method,
    /// an item has at most one sub-item per method.
    /// </summary>
    public class PaymentItem
    {
        public PaymentItem()
        {
            SubItems = new Dictionary<PurchaseMethod, PaymentSubItem>();
        }
        
        public int PayIndex{get;set;}
        public string ItemName{get;set;}
        public Dictionary<PurchaseMethod, PaymentSubItem> SubItems{get;set;}

        public bool CoinPackage { get; set; } //金币礼包

        /// <summary>
        /// Dictionary.Add throws ArgumentException if a sub-item for payType already exists, so
        /// each method can be registered only once per item.
        /// </summary>
        public PaymentSubItem AddPaymentSubItem(string productId, string priceStr, float price, PurchaseMethod payType, int coins)
        {
            PaymentSubItem item = new PaymentSubItem();
            item.ProductId = productId;
            item.PriceStr = priceStr;
            item.Price = price;
            item.GiveCoins = coins;
            item.PayItem = this;
            item.PayType = payType;

            SubItems.Add(payType, item);

            return item;
        }

        /// <summary>
        /// Uses the singleton's current PayingMethod; the dictionary indexer throws
        /// KeyNotFoundException when this item has no sub-item for that method.
        /// </summary>
        public PaymentSubItem GetDefaultSubItem()
        {
            return SubItems[PaymentManager.GetInstance().PayingMethod];
        }

        /// <summary>
        /// Linear scan that keeps the first sub-item seen on ties and returns null for an empty
        /// item; with orders 3, 1, 1 it returns the first sub-item with order 1.
        /// </summary>
        public PaymentSubItem GetMinOrderSubItem()
        {
            PaymentSubItem item = null;
            
            foreach (var sub in SubItems.Values)
            {
                if(item == null)
                {
                    item = sub;
                }
                else
                {
                    if (sub.Order < item.Order)
                    {
                        item = sub;
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// Starts from 9999, so an item with no sub-items, or with all orders at or above 9999,
        /// reports 9999 to GetMinOrderItem.
        /// </summary>
        public int GetMinSubOrder()
        {
            int value = 9999;
            foreach(var sub in SubItems.Values)
            {
                if(sub.Order < value)
                {
                    value = sub.Order;
                }
            }
            return value;
        }
    }


    /// <summary>
    /// The catalogue; every lookup below scans it in registration order, so the first match wins.
    /// </summary>
    List<PaymentItem> PaymentItems = new List<PaymentItem>();

    /// <summary>
    /// Per-pay-index fallback that Update runs for a completed purchase when no buy callback is
    /// pending.
    /// </summary>
    Dictionary<int, System.Action> m_defaultCallBackMap = new Dictionary<int, System.Action>();
    /// <summary>
    /// Product id to receipt, filled by OnPurchased and drained then cleared by Update; a second
    /// report for the same product before the next Update makes Dictionary.Add throw.
    /// </summary>
    Dictionary<string, string> m_purchaseSucceedList = new Dictionary<string, string>();


    /// <summary>
    /// In-memory coin balance kept as an anti-cheat obscured int; every change is mirrored to DB
    /// key Coins, LocalUser.Current.Coins and the cloud Gold field.
    /// </summary>
    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_coinCount = 0;

    static PaymentManager m_instance = null;

    /// <summary>
    /// Set by Pay, cleared by Restore, and invoked at most once by Update before being reset to
    /// null.
    /// </summary>
    System.Action m_buyCallback = null;
    /// <summary>
    /// Both subscription delegates are set together by RegisterSubscriptionCallBack and invoked
    /// without a null check by OnUpdateSubscriptionDate.
    /// </summary>
    System.Action m_subscriptionCallback = null;
    System.Action m_subscriptionCancelCallback = null;

    PayImplement m_payImplement; 


    /// <summary>
    /// UTC tick count taken in Pay; the same value is the order id for OnChargeRequest and later
    /// OnChargeSuccess, so the two reports match.
    /// </summary>
    public long CurPurchasingOrder = 0;



    PurchaseMethod m_payingMethod = PurchaseMethod.None;

    public PaymentManager()
    {
        m_instance = this;
    }


    /// <summary>
    /// Lazily constructs the instance; the constructor's own assignment is what fills m_instance,
    /// which is why the new object is not stored here.
    /// </summary>
    public static PaymentManager GetInstance()
    {
        if (m_instance == null)
        {
            new PaymentManager();
        }
        return m_instance;
    }

    public void RenewSubscriptions()
    {
        m_payImplement.RenewSubscriptions();
    }

    /// <summary>
    /// Default method used wherever callers pass PurchaseMethod.None or no method: AddPaymentItem,
    /// Pay, GetPaymentSubItem, GetDefaultSubItem and the store package list.
    /// </summary>
    public PurchaseMethod PayingMethod
    {
        get
        {
            return m_payingMethod;
        }
        set
        {
            m_payingMethod = value;
            Debug.Log("[Payment]-------------------------------------- PayingMethod = " + value);
        }
    }




    /// <summary>
    /// When true, Init selects the backend but does not call InitPayment; Reconnect calls it
    /// regardless of this flag.
    /// </summary>
    public static bool DelayInit = false;
    /// <summary>
    /// Running total of prices of purchases completed in Update while a buy callback was pending;
    /// persisted under the PurchaseInTotal key.
    /// </summary>
    public static float PurchaseInTotal;

    /// <summary>
    /// Strictly greater than 4.99, the same threshold Update uses for HasBuyRemoveAds: one 4.99
    /// purchase gives false, a second makes the total 9.98 and gives true.
    /// </summary>
    public static bool PurchaseCloseAd()
    {
        return PurchaseInTotal > 4.99f;
    }

    /// <summary>
    /// productsMap maps product id to store order. Each pass assigns orders and removes at most one
    /// missing sub-item per item, or one emptied item, and any removal ends that loop and restarts
    /// the whole scan, since the collection just changed. Recursion stops after a pass that removes
    /// nothing. Example: item A has p1 (mapped to 2) and p2 (absent): pass one sets p1.Order to 2
    /// and removes p2, pass two only reassigns p1.
    /// </summary>
    public void RefreshAvailableProducts(Dictionary<string, int> productsMap)
    {
        bool removed = false;
        foreach(var item in PaymentItems)
        {
            foreach(var pair in item.SubItems)
            {
                int order = 0;
                if(!productsMap.TryGetValue(pair.Value.ProductId, out order))
                {
                    item.SubItems.Remove(pair.Key);
                    removed = true;
                    break;
                }
                item.SubItems[pair.Key].Order = order;
            }
            if (item.SubItems.Count == 0)
            {
                PaymentItems.Remove(item);
                removed = true;
                break;
            }
        }

        if (removed)
        {
            RefreshAvailableProducts(productsMap);
        }
    }


 

    /// <summary>
    /// Loads the stored balance, picks the backend from the SDK name (the string checked selects
    /// the WeChatBinding instance, anything else TalvaTraBinding) and starts its initialisation
    /// unless DelayInit is set.
    /// </summary>
    public void Init()
    {
        m_coinCount = DB.GetInt("Coins");
        LocalUser.Current.Coins = m_coinCount;

        if (GameEnviroment.Instance.GetSDKName() == "wechat")
        {
            UnityEngine.Debug.Log(" 初始化2 ");
            m_payImplement = MBSingleton<WeChatBinding>.Instance;
        }
        else 
        {
            {
                UnityEngine.Debug.Log(" 初始化3 ");
                m_payImplement = TalvaTraBinding.Instance;
            }
        }
       
        if (m_payImplement != null && DelayInit == false)
        {                    
            m_payImplement.InitPayment();
        }
    }

    /// <summary>
    /// Replaces each sub-item's PriceStr with the backend's text for its product id; when the
    /// backend returns string.Empty the configured text is kept.
    /// </summary>
    public void OnInitSucceed()
    {
        foreach(var item in PaymentItems)
        {
            foreach(var sub in item.SubItems)
            {
                string price = m_payImplement.GetProductPrice(sub.Value.ProductId);
                if(price != string.Empty)
                {
                    sub.Value.PriceStr = price;
                }
            }
        }
    }

    /// <summary>
    /// Registers every sub-item's product id, across all items and methods, with the current
    /// backend.
    /// </summary>
    void AddProductsToPayImplement()
    {
        foreach(var item in PaymentItems)
        {
            foreach(var sub in item.SubItems)
            {
                m_payImplement.AddProduct(sub.Value.ProductId);
            }
        }
    }

    public PayImplement CurremtPayImplement
    {
        get
        {
            return m_payImplement;
        }
    }




    /// <summary>
    /// Adds one sub-item, creating the item if the pay index is new. The search does not stop at a
    /// match, so the last item with that pay index is used. A new item counts as a coin package
    /// only when coins is above 0. Example: calling with index 5 for method A and again with index
    /// 5 for method B gives one item with two sub-items; repeating A throws from Dictionary.Add.
    /// </summary>
    public PaymentItem AddPaymentItem(int payindex, string itemName, string productId, string priceStr, float price, int coins, PurchaseMethod payType = PurchaseMethod.None)
    {
        if (payType == PurchaseMethod.None)
        {
            payType = PayingMethod;
        }

        PaymentItem item = null;
        for (int i = 0; i < PaymentItems.Count; i++)
        {
            if (PaymentItems[i].PayIndex == payindex)
            {
                item = PaymentItems[i];

            }
        }

        PaymentSubItem subItem = null;

        if (item == null)
        {
            
            PaymentItems.Add(new PaymentItem()
            {
                ItemName = itemName,
                PayIndex = payindex,
                CoinPackage = coins > 0
            }
            );
            item = PaymentItems[PaymentItems.Count - 1];
        }

        subItem = item.AddPaymentSubItem(productId, priceStr, price, payType, coins);
        subItem.PayItem = item;


        Debug.Log("[Payment] init payments " + PaymentItems[PaymentItems.Count - 1].ItemName + "  payindex = " + PaymentItems[PaymentItems.Count - 1].PayIndex + " productId = " + productId);

        return item;
    }

    /// <summary>
    /// Creates an item with no sub-items and throws if the pay index is already present;
    /// CoinPackage comes from showInStore here, not from a coin amount.
    /// </summary>
    public PaymentItem AddPaymentItem(int payindex, string itemName, bool showInStore = false)
    {
        if (PaymentItems.Count(p => p.PayIndex == payindex) > 0)
        {
            throw new Exception("duplicate payindex!");
        }


        PaymentItems.Add(new PaymentItem()
        {
            ItemName = itemName,
            PayIndex = payindex,
            CoinPackage = showInStore
        }
        );

        return PaymentItems[PaymentItems.Count - 1];
    }



    /// <summary>
    /// Returns the first item with the pay index, or null when none matches.
    /// </summary>
    public PaymentItem GetPaymentItemByIndex(int payindex)
    {
        for (int i = 0; i < PaymentItems.Count; i++)
        {
            if (PaymentItems[i].PayIndex == payindex)
            {
                return PaymentItems[i];
            }            
        }
        return null;
    }

    /// <summary>
    /// Case-sensitive comparison on ItemName; returns the first match or null.
    /// </summary>
    public PaymentItem GetPaymentItemByName(string name)
    {
        for (int i = 0; i < PaymentItems.Count; i++)
        {
            if (PaymentItems[i].ItemName.Equals(name))
            {
                return PaymentItems[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Considers only items that have a sub-item for the current PayingMethod, so it can skip an
    /// earlier item with the same index; null when none qualifies.
    /// </summary>
    public PaymentSubItem GetPaymentSubItem(int payindex)
    {
        return PaymentItems.Where((p) => { return p.PayIndex == payindex  && p.SubItems.ContainsKey(PayingMethod); }).Select((p) => { return p.SubItems[PayingMethod]; }).FirstOrDefault();
    }

    /// <summary>
    /// Unlike the overload above, only the first item with the pay index is checked; null if it is
    /// missing or lacks payMethod.
    /// </summary>
    public PaymentSubItem GetPaymentSubItem(int payindex,PurchaseMethod payMethod)
    {
        PaymentItem item = PaymentItems.FirstOrDefault((p) => { return p.PayIndex == payindex ; });
        if (item == null)
        {
            return null;
        }
        if (item.SubItems.ContainsKey(payMethod))
        {
            return item.SubItems[payMethod];
        }
        return null;
    }

    /// <summary>
    /// Searches every item and method for a sub-item whose ProductId equals id and returns that
    /// sub-item, or null; Update uses it for purchases not matching the current sub-item.
    /// </summary>
    public PaymentSubItem GetPaymentItemProductID(string id)
    {
        foreach (PaymentItem item in PaymentItems)
        {
            foreach (KeyValuePair<PurchaseMethod, PaymentSubItem> pair in item.SubItems)
            {
                if (pair.Value.ProductId == id)
                {
                    return pair.Value;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Re-runs backend initialisation whatever its current state, which also starts a backend that
    /// Init skipped because of DelayInit.
    /// </summary>
    public void Reconnect()
    {
        if (m_payImplement != null)
        {

            m_payImplement.InitPayment();
        }
    }

    /// <summary>
    /// Rereads the persisted balance, discarding any in-memory value not yet saved.
    /// </summary>
    public void ReloadCoins()
    {
        m_coinCount = DB.GetInt("Coins");
        LocalUser.Current.Coins = m_coinCount;

    }

    /// <summary>
    /// Ignores counts below 1. Saves the new balance, removes the low-coin timer once the balance
    /// passes 100 and uploads the stored value. Example: a balance of 80 plus 50 gives 130, which
    /// deletes LowCoinsTime.
    /// </summary>
    public void AddCoins(int count, bool bPlaySound = true)
    {
        if (count < 1)
        {
            return;
        }

        if (GlobalVars.UseSFX && bPlaySound)
        {
            AudioController.Play("Purchase");
        }
        m_coinCount += count;
        DB.SetInt("Coins", m_coinCount);
        DB.Save();
        LocalUser.Current.Coins = m_coinCount;
        if (m_coinCount > 100)
        {
            DB.DeleteKey("LowCoinsTime");
        }
        // The cloud copy is read back from DB rather than from m_coinCount, so it matches the
        // value that was persisted.
        CloudLoginManager.Instance.CurrentUser["Gold"] = DB.GetInt("Coins");
        CloudLoginManager.Instance.UploadUserData();
    }


    /// <summary>
    /// Returns false and changes nothing for a non-positive count, a balance above 100000000 or too
    /// few coins. On success it records the spend and persists the balance. It starts the low-coin
    /// timer when the balance drops below 100 and no timer exists. Example: 150 minus 60 leaves 90
    /// and stores the current ticks under LowCoinsTime.
    /// </summary>
    public bool ConsumeCoins(int count)
    {
        if (count <= 0)
        {
            return false;
        }
        if (m_coinCount > 100000000)
        {
            if (GameEnviroment.Instance.EnableGA)
            {
                Debug.LogError("Coins Error!!!");
            }
            return false;
        }

        if (m_coinCount >= count)
        {
            m_coinCount -= count;
            LocalUser.Current.GameStatistics.TotalCostGold += count;
            DB.SetInt("Coins", m_coinCount);
            LocalUser.Current.Coins = m_coinCount;
            if (m_coinCount < 100 && !DB.HasKey("LowCoinsTime"))
            {
                DB.SetLong("LowCoinsTime", GlobalVars.TimeNow.Ticks);
            }
            CloudLoginManager.Instance.CurrentUser["Gold"] = DB.GetInt("Coins");
            CloudLoginManager.Instance.UploadUserData();
            return true;
        }
        return false;
    }



    /// <summary>
    /// Takes payType before callback, unlike BuyItem and BuyGiftBag. A null callback becomes
    /// OnBuyCoinPackageSuccess, so the coins are credited when Update completes the purchase.
    /// </summary>
    public void BuyCoins(int index, PurchaseMethod payType = PurchaseMethod.None, System.Action callback = null)
    {
        if (GameEnviroment.Instance.HideStore == 1)
        {
            UIMessageBox.Show(Localization.Get("StoreHided"), true, null);
            return;
        }
        if (InitPaymentSDKResult == false)
        {
            // After the message is dismissed during a game mode, the game either shows the end
            // screen (no step limit and a step-limit failure) or resumes; the same choice appears
            // in the other Buy methods and in the failure handlers.
            UIMessageBox.Show(Localization.Get("PaymentNotReady"), true, () =>
            {
                if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge || GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
                {
                    if (GameLogic.Singleton.PlayingStageData.StepLimit == 0 && GameLogic.Singleton.GetFailReason() == TGameFailReason.StepLimit)
                    {
                        //不再复活
                        GameState.Instance.PopUpGameEndUI();
                    }
                    else
                    {
                        GameLogic.Singleton.ResumeGame(true);
                    }
                }
                return;
            }
            );
            return;
        }
        if (callback == null)
        {
            callback = OnBuyCoinPackageSuccess;
        }
        Pay(index, callback, payType);
    }

    /// <summary>
    /// Same gates as BuyCoins but no default callback; with a null callback Update falls back to
    /// m_defaultCallBackMap for the purchase.
    /// </summary>
    public void BuyItem(int index, Action callback = null,PurchaseMethod payType = PurchaseMethod.None)
    {
        if (GameEnviroment.Instance.HideStore == 1)
        {
            UIMessageBox.Show(Localization.Get("StoreHided"), true, null);
            return;
        }
        if (InitPaymentSDKResult == false)
        {
            UIMessageBox.Show(Localization.Get("PaymentNotReady"), true, () =>
            {
                if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge || GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
                {
                    if (GameLogic.Singleton.PlayingStageData.StepLimit == 0 && GameLogic.Singleton.GetFailReason() == TGameFailReason.StepLimit)
                    {
                        //不再复活
                        GameState.Instance.PopUpGameEndUI();
                    }
                    else
                    {
                        GameLogic.Singleton.ResumeGame(true);
                    }
                }
                return;
            }
            );
            return;
        }

        Pay(index,callback,payType);
    }

    /// <summary>
    /// Behaves exactly like BuyItem: same gates, same call to Pay with no default callback.
    /// </summary>
    public void BuyGiftBag(int index,Action callback = null,PurchaseMethod payType = PurchaseMethod.None)
    {
        if (GameEnviroment.Instance.HideStore == 1)
        {
            UIMessageBox.Show(Localization.Get("StoreHided"), true, null);
            return;
        }
        if (InitPaymentSDKResult == false)
        {
            UIMessageBox.Show(Localization.Get("PaymentNotReady"), true, () =>
            {
                if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge || GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
                {
                    if (GameLogic.Singleton.PlayingStageData.StepLimit == 0 && GameLogic.Singleton.GetFailReason() == TGameFailReason.StepLimit)
                    {
                        //不再复活
                        GameState.Instance.PopUpGameEndUI();
                    }
                    else
                    {
                        GameLogic.Singleton.ResumeGame(true);
                    }
                }
                return;
            }
            );
            return;
        }

        Pay(index, callback, payType);
    }

    /// <summary>
    /// Clearing m_buyCallback first means restored purchases reaching Update take the
    /// default-callback path, which also skips PaymentSuccessStatistics and the PurchaseInTotal
    /// update.
    /// </summary>
    public void Restore()
    {

        m_buyCallback = null;
        m_payImplement.RestorePurchases();
    }

    public void RegisterSubscriptionCallBack(System.Action sucCallBack,System.Action cancelCallBack)
    {
        Debug.Log("RegisterSubscriptionCallBack");
        m_subscriptionCallback = sucCallBack;
        m_subscriptionCancelCallback = cancelCallBack;
    }

    public bool CheckBook(int index, System.Action callback = null)
    {
        return false;
    }

    public void RegisterDefaultCallBack(int index,System.Action callback)
    {
     
    }

    /// <summary>
    /// Starts one purchase. While the backend is initialising it returns silently; after a failed
    /// initialisation it retries init and returns, so the caller must call again. A method of None
    /// becomes PayingMethod. If the item lacks that method, the first sub-item in dictionary
    /// enumeration order is used, and an item with no sub-items ends the call. The result arrives
    /// later through OnPurchased, OnPurchaseFailed or OnPurchaseCanceled.
    /// </summary>
    public void Pay(int index, System.Action callback = null,PurchaseMethod payMethod = PurchaseMethod.None)
    {
        if(m_payImplement != null)
        {
            if (m_payImplement.GetInitState() == PayImplementState.InitFailue)
            {
                m_payImplement.InitPayment();
                return;
            }
            else if(m_payImplement.GetInitState() == PayImplementState.Initing)
            {
                return;
            }

        }
        m_currentPayingItem = GetPaymentItemByIndex(index);

        if(payMethod == PurchaseMethod.None)
        {
            payMethod = PayingMethod;
        }
        if (!m_currentPayingItem.SubItems.TryGetValue(payMethod,out m_currentPayingSubItem))
        {
            Debug.Log("PayingMethod " + payMethod.ToString() + "  in " + m_currentPayingItem.ItemName + "  is not available!");
            if (m_currentPayingItem.SubItems.Count > 0)
            {
                m_currentPayingSubItem = m_currentPayingItem.SubItems.Values.FirstOrDefault();
            }
            else
            {
                return;
            }
            Debug.Log("Change to " + m_currentPayingSubItem.PayType.ToString());
        }
        Debug.Log("[Payment] index = " + index + "  itemName = " + m_currentPayingItem.ItemName + "  payindex = " + m_currentPayingItem.PayIndex);
        // Only one purchase is tracked at a time: the callback, m_currentPayingItem and
        // m_currentPayingSubItem from an earlier call are replaced here.
        m_buyCallback = callback;

        if (m_currentPayingItem == null)
        {
            throw new Exception("Payment method =" + PayingMethod.ToString() + " index=" + index + "  not found");
        }
        if (GameEnviroment.Instance.EnableGA)
        GA_Wrapper.AddDesignEvent("WantToPurchase", m_currentPayingSubItem.Price);

        if (GameEnviroment.Instance.EnableTD)
        {
            CurPurchasingOrder = DateTime.UtcNow.Ticks;

            // Reported coin amount is GiveCoins when positive, otherwise the sum of Gold rewards
            // in the first type-0 gift bag for this pay index. Example: rewards of Gold 200 and
            // Gold 50 give 250. A config error is logged and leaves whatever was summed so far.
            int coinCount = 0;
            if (m_currentPayingSubItem.GiveCoins > 0)
            {
                coinCount = m_currentPayingSubItem.GiveCoins;
            }
            else
            {
                try
                {
                    List<GiftBag> bags = CapsConfig.GiftBags.Where(p => p.type == 0 && p.PayIndex == m_currentPayingItem.PayIndex).ToList();
                    if (bags.Count > 0)
                    {
                        for (int i = 0; i < bags[0].Rewards.Items.Count; i++)
                        {
                            if (bags[0].Rewards.Items[i].Type == GameRewardType.Gold)
                            {
                                coinCount += bags[0].Rewards.Items[i].Value;
                            }
                        }
                    }

                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }
            if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge)
            {
                TDGAVirtualCurrency.OnChargeRequest(CurPurchasingOrder.ToString(), "Challenge_" + m_currentPayingItem.ItemName, m_currentPayingSubItem.Price, GameEnviroment.Instance.Currency, coinCount, m_currentPayingSubItem.PayType.ToString());
            }
            else
            {
                TDGAVirtualCurrency.OnChargeRequest(CurPurchasingOrder.ToString(), m_currentPayingItem.ItemName, m_currentPayingSubItem.Price, GameEnviroment.Instance.Currency, coinCount, m_currentPayingSubItem.PayType.ToString());
            }
        }


        // The wait window runs for up to 60 seconds and is closed by OnPurchaseFailed,
        // OnPurchaseCanceled, OnUpdateSubscriptionDate or Update.
        if (m_payImplement.IsShowWaitUI())
        {
            UIWindowManager.Singleton.GetUIWindow<UIWait>().StartWait(60.0f, Localization.Get("UIPayWait"), null);
        }
        GlobalVars.Ads.SetResumeAdOff();
        m_payImplement.Purchase(m_currentPayingSubItem.ProductId, m_currentPayingSubItem.PayType);
    }


    /// <summary>
    /// Coin-package items that have a sub-item for the current PayingMethod, in registration order.
    /// </summary>
    public List<PaymentSubItem> GetShopStoreCoinsPackage()
    {
        return PaymentItems.Where(p => p.CoinPackage).Where(p=>p.SubItems.ContainsKey(PayingMethod)).Select(p => p.SubItems[PayingMethod]).ToList();
    }

    public List<PaymentSubItem> GetShopStoreCoinsPackage(PurchaseMethod method)
    {
        return PaymentItems.Where(p => p.CoinPackage).Where(p => p.SubItems.ContainsKey(method)).Select(p => p.SubItems[method]).ToList();
    }

    /// <summary>
    /// Ranks packages by coins minus ten times the price, truncated. Example: 120 coins at 0.99
    /// gives 120 - 9 = 111, and 650 coins at 4.99 gives 650 - 49 = 601, so 601 is returned. An
    /// empty list gives 0.
    /// </summary>
    public int GetMaxGiveGold(PurchaseMethod method)
    {
        List<PaymentSubItem> subItems = GetShopStoreCoinsPackage(method);
        if (subItems.Count > 0)
        {
            return subItems.Max(p => p.GiveCoins - (int)(p.Price * 10));
        }
        return 0;
    }



    /// <summary>
    /// Counts coin-package items whatever methods they support, so it can exceed the length of
    /// GetShopStoreCoinsPackage's list.
    /// </summary>
    public int GetShopStoreCoinsPackageCount()
    {
        return PaymentItems.Where(p => p.CoinPackage).Count();
    }


    /// <summary>
    /// Only queues the product and receipt; all effects of the purchase are applied in the next
    /// Update.
    /// </summary>
    public void OnPurchased(string productID,string receipt="")
    {
        m_purchaseSucceedList.Add(productID,receipt);
        
    }

    /// <summary>
    /// Closes the wait window, then tests in order: a cancel date with a year at or past the
    /// checked year (so DateTime.MinValue never counts) fires the cancel callback. So does an
    /// expiry in the past while GetVipDays is above -1. Otherwise a negative GetVipDays fires the
    /// success callback. Returns true whenever a callback fired.
    /// </summary>
    public bool OnUpdateSubscriptionDate(DateTime expiredDate, DateTime cancelDate)
    {
        Debug.Log("OnUpdateSubscriptionDate + ex=" + expiredDate.ToString() + " cancel = " + cancelDate.ToString());
        UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait();
        if (cancelDate.Year >= 2017)
        {
            m_subscriptionCancelCallback();
            return true;
        }
        if (expiredDate < DateTime.Now && LocalUser.Current.GetVipDays() > -1)
        {
            m_subscriptionCancelCallback();
            return true;
        }
        else if (LocalUser.Current.GetVipDays() < 0)
        {
            m_subscriptionCallback();
            return true;
        }
        return false;

    }


    /// <summary>
    /// Every follow-up here (resume or end screen, TryToBuy pay score, failure ad and its analytics
    /// event) runs only after the player dismisses the message.
    /// </summary>
    public void OnPurchaseFailed(string productID)
    {
        UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait();
        UIMessageBox.Show(Localization.Get("PurchaseFailed"), true, () =>
        {
            if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge || GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
            {
                if (GameLogic.Singleton.PlayingStageData.StepLimit == 0 && GameLogic.Singleton.GetFailReason() == TGameFailReason.StepLimit)
                {
                    //不再复活
                    GameState.Instance.PopUpGameEndUI();
                }
                else
                {
                    GameLogic.Singleton.ResumeGame(true);
                }
            }
            LocalUser.Current.ChangePayScore(PayScores.TryToBuy, 0);
            if (GlobalVars.Ads.ShowFullScreenAD(FullScreenADPos.Failed, false))
            {
                if (GameEnviroment.Instance.EnableGA)
                {
                    GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Ads:PurchaseFailed");
                }
            }

        });
    }

    /// <summary>
    /// Unlike OnPurchaseFailed, the follow-up steps run immediately rather than after the message
    /// is dismissed.
    /// </summary>
    public void OnPurchaseCanceled()
    {
        UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait();
        UIMessageBox.Show(Localization.Get("PurchaseCancelled"), true, null);
        if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge || GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
        {
            if (GameLogic.Singleton.PlayingStageData.StepLimit == 0 && GameLogic.Singleton.GetFailReason() == TGameFailReason.StepLimit)
            {
                //不再复活
                GameState.Instance.PopUpGameEndUI();
            }
            else
            {
                GameLogic.Singleton.ResumeGame(true);
            }
        }
        LocalUser.Current.ChangePayScore(PayScores.TryToBuy, 0);
        if (GlobalVars.Ads.ShowFullScreenAD(FullScreenADPos.Failed, false))
        {
            if (GameEnviroment.Instance.EnableGA)
            {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Ads:PurchaseCancel");
            }
        }
    }

    /// <summary>
    /// Parameterless form so it fits the System.Action default that BuyCoins passes to Pay.
    /// </summary>
    public void OnBuyCoinPackageSuccess()
    {
        OnBuyCoinPackageSuccess(true);
    }

    /// <summary>
    /// Works from m_currentPayingSubItem, so it must run after Pay has set it. AddCoins ignores a
    /// GiveCoins of 0. The heart limit is only ever raised and is saved under MaxHeartCount. The
    /// message text gets the coin amount as its format argument.
    /// </summary>
    public void OnBuyCoinPackageSuccess(bool isShowMessage)
    {
        int coinCount = 0;

        AddCoins(m_currentPayingSubItem.GiveCoins);
        coinCount += m_currentPayingSubItem.GiveCoins;
        int maxHeart = 0;
        if (m_currentPayingSubItem.AddMaxHeartCount > 0 && HeartManager.MaxHeartCount < m_currentPayingSubItem.AddMaxHeartCount)
        {
            HeartManager.MaxHeartCount = m_currentPayingSubItem.AddMaxHeartCount;
            maxHeart = m_currentPayingSubItem.AddMaxHeartCount;
            DB.SetInt("MaxHeartCount", HeartManager.MaxHeartCount);
        }
        if (isShowMessage)
        {
            if (maxHeart > 0)
            {
                UIMessageBox.Show(string.Format(Localization.Get("PurchaseSucceedAndAddHeardTo6"), coinCount), false, null);
            }
            else
            {
                UIMessageBox.Show(string.Format(Localization.Get("PurchaseSucceed"), coinCount), false, null);
            }
        }
    }

    public PaymentItem GetCurrentPaymentItem()
    {
        return m_currentPayingItem;
    }

    public PaymentSubItem GetCurrentPaymentSubItem()
    {
        return m_currentPayingSubItem;
    }

    /// <summary>
    /// Set by Pay and read by the success handlers, PaymentSuccessStatistics and Update.
    /// </summary>
    PaymentSubItem m_currentPayingSubItem;
    PaymentItem m_currentPayingItem;

    /// <summary>
    /// Drains the queue filled by OnPurchased. Each entry is matched to the current sub-item when
    /// its product id matches, otherwise by a catalogue search, and unknown products are skipped.
    /// Exceptions are logged per entry, so one failure does not stop the rest, and the queue is
    /// cleared afterwards. Only the first entry that finds a pending buy callback runs it.
    /// </summary>
    public void Update()
    {
        if (m_purchaseSucceedList.Count > 0)
        {
            UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait();
            foreach (var item in m_purchaseSucceedList)
            {
                PaymentSubItem subItem = null;
                try
                {
                    if (m_currentPayingSubItem != null && m_currentPayingSubItem.ProductId == item.Key)
                    {
                        subItem = m_currentPayingSubItem;
                    }
                    else
                    {
                        subItem = GetPaymentItemProductID(item.Key);
                    }

                    if (subItem == null)
                    {
                        continue;
                    }

                    if (LocalUser.Current.GameStatistics != null)
                    {
                        LocalUser.Current.GameStatistics.HasPayment = true;
                        LocalUser.Current.GameStatistics.PayGetGolds(subItem.PayItem.PayIndex, subItem.GiveCoins);
                        if (subItem.Price > LocalUser.Current.GameStatistics.MaxPurchase)
                        {
                            LocalUser.Current.GameStatistics.MaxPurchase = subItem.Price;
                        }
                    }

                    if (m_buyCallback != null)
                    {
                        // Runs before PurchaseInTotal grows, so its first-purchase check still
                        // sees the total from before this purchase.
                        PaymentSuccessStatistics(item.Value);
                        PurchaseInTotal += subItem.Price;
                        DB.SetFloat("PurchaseInTotal", PurchaseInTotal);
                        if (PurchaseInTotal > 4.99f)
                        {
                            GlobalVars.Ads.HasBuyRemoveAds = true;
                        }
                        m_buyCallback();
                        m_buyCallback = null;
                    }
                    else
                    {
                        System.Action callback = null;
                        if (m_defaultCallBackMap.TryGetValue(subItem.PayItem.PayIndex, out callback))
                        {
                            callback();
                        }
                    }

                    // The price is truncated for the pay score: 4.99 becomes 4.
                    LocalUser.Current.ChangePayScore(PayScores.Buy, (int)subItem.Price);

                    if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge || GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
                    {
                        GameLogic.Singleton.ResumeGame(true);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }
            m_purchaseSucceedList.Clear();
        }
    }

    /// <summary>
    /// Reports the completed purchase to GameAnalytics and the TD service. The stage label pads to
    /// three digits, so stage count 7 becomes Stage007. The amount is the price times 100,
    /// truncated: 1.5 becomes 150. Items flagged CoinPackage are tagged CoinPack, all others
    /// GiftBag.
    /// </summary>
    private void PaymentSuccessStatistics(string receipt = "")
    {

        string stagename = string.Format("Stage{0:D3}", LocalUser.Current.StageAvailableCount);

        string typeName;

        if(m_currentPayingItem.CoinPackage)
        {
            typeName = "CoinPack";
        }
        else
        {
            typeName = "GiftBag";
        }

        if (GameEnviroment.Instance.EnableGA)
        {
            // A non-empty receipt must be JSON whose Payload field holds JSON with json and
            // signature fields, which feed the Google Play business event. A parse failure is only
            // logged, and then no business event is sent, because the plain event is sent only
            // when there is no receipt.
            if (!string.IsNullOrEmpty(receipt))
            {

                Debug.Log("receipt = " + receipt);
                try
                {
                    JObject receiptJson = JObject.Parse(receipt);
                    JObject payload = JObject.Parse(receiptJson["Payload"].ToString());
                    Debug.Log("json = " + payload["json"].ToString());
                    Debug.Log("signature = " + payload["signature"].ToString());
                    GameAnalytics.NewBusinessEventGooglePlay(GameEnviroment.Instance.Currency, (int)(m_currentPayingSubItem.Price * 100), typeName, m_currentPayingItem.ItemName, CartType, payload["json"].ToString(), payload["signature"].ToString());
                }
                catch (Exception)
                {
                    Debug.LogError("receipt parse error, receipt = " + receipt);
                }

            }
            else
            {
                GameAnalytics.NewBusinessEvent(GameEnviroment.Instance.Currency, (int)(m_currentPayingSubItem.Price * 100), typeName, m_currentPayingItem.ItemName, CartType);
            }
            if(GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge)
            {
                GA_Wrapper.AddDesignEvent("BuyCoins:Challenge" + ChallengeManager.CurrChallengeProgress, m_currentPayingSubItem.Price);
            }
            else
            {
                GA_Wrapper.AddDesignEvent("BuyCoins:" + stagename, m_currentPayingSubItem.Price);
            }
            // A total below 0.01 means no purchase has been recorded yet, so these events mark the
            // player's first buy.
            if (PurchaseInTotal < 0.01f)
            {
                GA_Wrapper.AddDesignEvent("FirstBuyPlayTime:" + m_currentPayingItem.ItemName, BaseApplication.BaseSingleton.GetPlayTime());
                GA_Wrapper.AddDesignEvent("FirstBuyStageCount:" + stagename);
                if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge)
                {
                    GA_Wrapper.AddDesignEvent("Challenge:FirstPay");
                }
            }
            GA_Wrapper.AddResourceEvent(GAResourceFlowType.Source, "Coins", m_currentPayingSubItem.GiveCoins, "Purchase", "goldPack");
        }

        // Reuses the order id set in Pay, pairing this success with the earlier charge request.
        if (GameEnviroment.Instance.EnableTD)
        {
            TDGAVirtualCurrency.OnChargeSuccess(CurPurchasingOrder.ToString());
        }
    }
    /// <summary>
    /// Resolves each index, skipping unknown ones, and returns the item with the smallest
    /// GetMinSubOrder, keeping the earlier item on ties; null when none resolve. Example: items
    /// with orders {3, 5} and {2} give the second item.
    /// </summary>
    public PaymentItem GetMinOrderItem(PayIndex[] indexes)
    {
        List<PaymentItem> itemSet = new List<PaymentItem>();
        for(int i=0;i< indexes.Length;i++)
        {
            PaymentItem temp = GetPaymentItemByIndex((int)indexes[i]);
            if (temp != null)
            {
                itemSet.Add(temp);
            }
        }
        PaymentItem item = null;
        foreach(var i in itemSet)
        {
            if(item == null)
            {
                item = i;
            }
            else
            {
                if (i.GetMinSubOrder() < item.GetMinSubOrder())
                {
                    item = i;
                }
            }
        }

        return item;
    }

    /// <summary>
    /// Same selection as the PayIndex[] overload, taking plain int pay indexes.
    /// </summary>
    public PaymentItem GetMinOrderItem(List<int> indexes)
    {
        List<PaymentItem> itemSet = new List<PaymentItem>();
        for (int i = 0; i < indexes.Count; i++)
        {
            PaymentItem temp = GetPaymentItemByIndex(indexes[i]);
            if (temp != null)
            {
                itemSet.Add(temp);
            }
        }
        PaymentItem item = null;
        foreach (var i in itemSet)
        {
            if (item == null)
            {
                item = i;
            }
            else
            {
                if (i.GetMinSubOrder() < item.GetMinSubOrder())
                {
                    item = i;
                }
            }
        }

        return item;
    }

}
