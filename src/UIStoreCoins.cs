/*
 * Runs the store tab. A purchase request either converts gems to coins locally or goes to
 * Unibiller, whose cancel, complete, fail and restore events are handled only while the component
 * is enabled. A completed purchase is checked by a coroutine that sends the receipt to the
 * platform manager's verifier and polls until it finishes. It then credits coins or gems through
 * an iTween count-up whose per-step callback writes the running total to user data. Gem purchases
 * also log a transaction entry when their count-up completes. The "UIStoreBlocker" UI shown for
 * gem purchases is hidden by the cancel, fail, restore, verification-failure and gem-completion
 * paths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LORVINEX
{
	public class UIStoreCoins : UITabbed {
        public UIWidget coinsDisplay;
        /// <summary>
        /// Sound played on every third changed value of a coin or gem count-up.
        /// </summary>
        public InfoClip coinsCountUp;
        /// <summary>
        /// Duration in seconds of each coin or gem count-up tween.
        /// </summary>
        public float coinsCountUpTime = 0.5f;

        /// <summary>
        /// Shown by UpdateCoinDoublerDisplay when the inventory holds the coin doubler;
        /// groupCoinDoublerSell is shown in the opposite case.
        /// </summary>
        public UIWidget groupCoinDoublerBought;
        public UIWidget groupCoinDoublerSell;

        /// <summary>
        /// Counts changed steps so the count-up sound plays on every third one; coin and gem tweens
        /// share it and it is never reset between tweens.
        /// </summary>
        int coinTweenCounter = 0;
        /// <summary>
        /// Last whole value written by a tween callback; coin and gem tweens share it, and
        /// TweenCoins and TweenGems reset it to their start value.
        /// </summary>
        int coinPrev = 0;
        /// <summary>
        /// Target of the latest coin tween, or -1 before any; TweenCoinsCB(-1) returns at once
        /// because coinPrev starts at 0.
        /// </summary>
        int coinEnd = -1;

        /// <summary>
        /// Pending gem pack, set by VerifyPurchase and consumed then cleared by TweenGemsComplete.
        /// </summary>
        string gemsIAPID = string.Empty;
        int gemsBought;

        /// <summary>
        /// Receipt of the latest purchase event; VerifyPurchase sends it for verification and
        /// TweenGemsComplete stores it in the transaction extras.
        /// </summary>
        string receipt = string.Empty;
        /// <summary>
        /// Price details of the latest non-restored verified purchase, copied into the gem
        /// transaction entry.
        /// </summary>
        string localizedCurrency = string.Empty;
        string transactionCurrency = string.Empty;
        double transactionPrice = 0.0;

        /// <summary>
        /// True from OnRestore until OnTransactionsRestored; VerifyPurchase reads it to leave
        /// restored items out of analytics.
        /// </summary>
        bool restoreInProgress = false;
    
        public UIStoreCoins() : base() { }

        /// <summary>
        /// The same four handlers are removed in OnDisable, so purchase events are handled only
        /// while this tab is enabled.
        /// </summary>
        void OnEnable() {
            Unibiller.onPurchaseCancelled += OnPurchaseCancelled;
            Unibiller.onPurchaseCompleteEvent += OnPurchaseComplete;
            Unibiller.onPurchaseFailed += OnPurchaseFailed;
            Unibiller.onTransactionsRestored += OnTransactionsRestored;

            if(GameMgr.GetUDM().GetInt("HasVisitedStore", 0) == 0) {
                int playCountRun = GameMgr.GetUDM().GetInt("PlayCountRun", 0);
                int playCountVehicle = GameMgr.GetUDM().GetInt("PlayCountRobot", 0) - GameMgr.GetUDM().GetInt("RobotPlayerWin", 0);
                int playerLevel = GameMgr.GetUDM().GetInt("PlayerLevel", 0);
                float playTime = 0;
                GameStateMgr gsm = GameMgr.Instance.GetGameStateMgr();
                if(gsm != null) {
                    playTime = gsm.GetTotalPlayingTime();
                }
            }

            // The coin doubler groups are refreshed on every opening of the tab.
            UpdateCoinDoublerDisplay();
        }

        void OnDisable() {
            Unibiller.onPurchaseCancelled -= OnPurchaseCancelled;
            Unibiller.onPurchaseCompleteEvent -= OnPurchaseComplete;
            Unibiller.onPurchaseFailed -= OnPurchaseFailed;
            Unibiller.onTransactionsRestored -= OnTransactionsRestored;
            // Completes the latest coin count-up at once; if no coin tween has run, coinEnd is -1
            // and nothing is written.
            TweenCoinsCB(this.coinEnd);
        }

        /// <summary>
        /// If the inventory manager is missing, neither group is changed.
        /// </summary>
        void UpdateCoinDoublerDisplay() {
            InventoryMgr invman = GameMgr.Instance.GetInventoryMgr();
            if(invman != null) {
                bool haveCoinDoubler = invman.HaveCoinDoubler();

                if(this.groupCoinDoublerSell != null) {
                    NGUITools.SetActive(this.groupCoinDoublerSell.gameObject, !haveCoinDoubler);
                }

                if(this.groupCoinDoublerBought != null) {
                    NGUITools.SetActive(this.groupCoinDoublerBought.gameObject, haveCoinDoubler);
                }
            }
        }

        /// <summary>
        /// Any purchase event Unibiller raises before OnTransactionsRestored is treated as restored
        /// by VerifyPurchase.
        /// </summary>
        public void OnRestore() {
            this.restoreInProgress = true;
            Unibiller.restoreTransactions();
        }

        /// <summary>
        /// Looks up the first entry of the "Store" resource whose idIAP compares equal to iapID
        /// through Util.StringCompare; a missing resource or entry ends the call silently.
        /// </summary>
        public void OnBuy(string iapID) {
            Util.Log("Initiate Purchase");
            ResourcesStore dataIAP = Resources.Load<ResourcesStore>("Store");
            if(dataIAP == null) {
                return;
            }
            ResourcesStore.Info item = null;
            foreach(ResourcesStore.Info info in dataIAP.infos) {
                if(Util.StringCompare(info.idIAP, iapID, false) != 0) {
                    continue;
                }
                item = info;
                break;
            }

            if(item == null) {
                return;
            }

            Analytics.AddUserProperty("StoreLastViewed", item.idIAP);
            Analytics.UpdateUserProperties();

            // Only Gems purchases block input here; the blocker is hidden later by the purchase
            // event handlers or TweenGemsComplete.
            if(item.type == ResourcesStore.Type.Gems) {
                Util.Log("Gems request purchase -- blocking input");
                GameMgr.Instance.GetUIMgr().ShowUI("UIStoreBlocker");
            }

            // Convert entries are settled locally and never reach Unibiller; every other type
            // needs a PurchasableItem with the same id, or no purchase starts.
            if(item.type == ResourcesStore.Type.Convert) {
                ConvertGems(item.numGems, item.numCoins, item.idIAP);
            }
            else {
                PurchasableItem pitem = Unibiller.GetPurchasableItemById(iapID);
                if(pitem == null) {
                    return;
                }
                Unibiller.initiatePurchase(pitem, string.Empty);
            }
        }

        /// <summary>
        /// Coins are credited only if UseGems accepts the spend. TweenCoins writes the new total,
        /// so TotalCoins reaches the end value when the tween ends, or at once when the tab closes
        /// or another conversion starts before that.
        /// </summary>
        void ConvertGems(int gems, int coins, string id) {
            if(GameMgr.GetUDM().UseGems(gems, id, "convert")) {
                // Example: an earlier conversion counting from 500 to 600 has reached 560; this
                // call writes 600, so start is 600 and the new end is 600 plus coins.
                TweenCoinsCB(this.coinEnd);
                int start = GameMgr.GetUDM().GetInt("TotalCoins", 0);
                int end = start + coins;
                TweenCoins(start, end, this.coinsCountUpTime);

                NotifyMgr nm = GetNotifyMgr();
                if(nm != null) {
                    nm.PostNotify(NotifyType.StoreBuySuccess, this);
                }

                Analytics.Purchase(id, "gems", gems, 1);
            }
        }

        /// <summary>
        /// Records the cancelled item's id and hides the input blocker.
        /// </summary>
        void OnPurchaseCancelled(PurchasableItem item) {
            Util.Log("OnPurchaseCancelled");

            Analytics.EventDataBegin();
            Analytics.EventSetName("store.purchase.cancel");
            Analytics.EventAddData("item", item.name);
            Analytics.EventDataEnd();

            GameMgr.GetUDM().SetString("LastCancelledItem", item.Id);

            GameMgr.Instance.GetUIMgr().HideUI("UIStoreBlocker");
        }

        void OnPurchaseComplete(PurchaseEvent e) {
            if(e == null) {
                Util.LogWarning("OnPurchaseComplete event is null");
                return;
            }
            PurchasableItem item = e.PurchasedItem;
            if(item == null) {
                Util.LogWarning("OnPurchaseComplete item is null");
                return;
            }
            // The receipt is kept in a field, so VerifyPurchase and TweenGemsComplete read the
            // latest one.
            this.receipt = e.Receipt;

            Util.LogDebug("OnPurchaseComplete");
            StartCoroutine(VerifyPurchase(item));
        }

        /// <summary>
        /// Verifies the receipt, then credits the first store entry whose id matches. It posts
        /// success notifications and sends analytics for non-restored purchases. It runs as a
        /// coroutine because verification is polled over several frames.
        /// </summary>
        IEnumerator VerifyPurchase(PurchasableItem item) {
            bool validTransaction = false;
            // The flag is copied at the start, so a restore finishing during the wait does not
            // change how this purchase is treated.
            bool restored = this.restoreInProgress;

            ResourcesStore dataIAP = Resources.Load<ResourcesStore>("Store");
            if(dataIAP == null) {
                yield break;
            }
            UserDataMgr udm = GetUserDataMgr();
            if(udm == null) {
                yield break;
            }

            // An empty receipt, or a request the verifier does not accept, leaves validTransaction
            // false and takes the failure path below.
            if(!string.IsNullOrEmpty(receipt)) {
                AltitudePlatformMgr apm = AltitudePlatformMgr.Instance;
                if(apm.apiVerifyReceipt(receipt)) {
                    // Polls once a second until the verifier has no pending requests, then reads
                    // its result.
                    while(apm.hasPendingRequests()) {
                        yield return new WaitForSeconds(1.0f);
                    }

                    validTransaction = apm.IAPTransactionWasValid();
                }
            }

            if(!validTransaction) {
                Util.LogWarning("VerifyPurchase: receipt could not be verified for " + item.Id);
                NotifyMgr failNm = GetNotifyMgr();
                if(failNm != null) {
                    failNm.PostNotify(NotifyType.PurchaseFail, this);
                }
                GameMgr.Instance.GetUIMgr().HideUI("UIStoreBlocker");
                yield break;
            }

            bool found = false;
            // The loop stops at the first id match whatever its type, so only one entry is
            // credited.
            foreach(ResourcesStore.Info info in dataIAP.infos) {
                if(Util.StringCompare(info.idIAP, item.Id, false) != 0) {
                    continue;
                }

                // The coin count-up starts from the current TotalCoins, and TweenCoinsCB writes
                // each step back to it.
                if(info.type == ResourcesStore.Type.IAP_Coins) {
                    int start = udm.GetInt("TotalCoins", 0);
                    int end = start + info.numCoins;
                    TweenCoins(start, end, this.coinsCountUpTime);
                    found = true;
                }
                else if(info.type == ResourcesStore.Type.Gems) {
                    int start = udm.GetInt("TotalGems", 0);
                    int end = start + info.numGems;
                    TweenGems(start, end, this.coinsCountUpTime);
                    found = true;

                    // Stored for TweenGemsComplete, which logs the gem transaction once the gem
                    // count-up ends.
                    this.gemsBought = info.numGems;
                    this.gemsIAPID = info.idIAP;
                }

                // The coin doubler is matched by product id, whatever the entry type. It is added
                // to the inventory, and its groups are refreshed; found stays false unless the
                // entry is also a coins or gems type.
                if(info.idIAP == "com.altitude.lorvinex.coindoubler") {
                    GameMgr.Instance.GetInventoryMgr().AddItem(info.idIAP);
                    this.UpdateCoinDoublerDisplay();
                }

                break;
            }

            // Success notifications are posted only when a coins or gems entry was credited.
            if(found) {
                NotifyMgr nm = GetNotifyMgr();
                if(nm != null) {
                    nm.PostNotify(NotifyType.PurchaseSuccess, this);
                    nm.PostNotify(NotifyType.StoreBuySuccess, this);
                }
            }

            // Revenue and purchase analytics are sent only for live purchases, not for items
            // replayed by a restore (as the flag stood when the purchase event arrived).
            if(!restored && validTransaction) {
                string currency = item.isoCurrencySymbol;
                // Stored with the currency in fields, so the later gem transaction entry can
                // report the real-money amount.
                double price = System.Convert.ToDouble(item.priceInLocalCurrency);
                this.localizedCurrency = item.localizedPriceString;
                Util.Log("currency = " + currency + ", price = " + price);
                Util.Log("localized = " + item.localizedPriceString);

                this.transactionCurrency = currency;
                this.transactionPrice = price;

                //Analytics tracking
                Analytics.InAppPurchase(1, item.Id, price, currency);

                Analytics.EventDataBegin();
                if(item.Id == "com.altitude.lorvinex.coindoubler") {
                    //Special case -- we want to track double coin purchases
                    Analytics.EventSetName("store.purchase.coindoubler");
                }
                else {
                    Analytics.EventSetName("success.purchase");
                }
                Analytics.EventAddData("item", item.Id);
                Analytics.EventAddData("level", udm.GetPlayerLevel().ToString());
                Analytics.EventAddData("coin_balance", udm.GetInt("TotalCoins", 0).ToString());
                Analytics.EventAddData("gem_balance", udm.GetInt("TotalGems", 0).ToString());
                Analytics.EventDataEnd();

                //Track the first purchase of the game only once
                if(!udm.HasKey("FirstPurchaseItem")) {
                    if(!udm.HasKey("FirstPurchaseItem") && GetGameStateMgr() != null) {
                        float playtime = GetGameStateMgr().GetTotalPlayingTime();
                        udm.SetString("FirstPurchaseItem", item.Id);
                        udm.SetFloat("FirstPurchasePlayTime", playtime);
                    }
                }
            }
        }

        /// <summary>
        /// Posts PurchaseFail, logs the failed item and hides the input blocker.
        /// </summary>
        void OnPurchaseFailed(PurchasableItem item) {
            Util.Log("OnPurchaseFailed");

            NotifyMgr nm = GetNotifyMgr();
            if(nm != null) {
                nm.PostNotify(NotifyType.PurchaseFail, this);
            }

            Analytics.EventDataBegin();
            Analytics.EventSetName("store.purchase.fail");
            Analytics.EventAddData("item", item.name);
            Analytics.EventDataEnd();

            GameMgr.Instance.GetUIMgr().HideUI("UIStoreBlocker");
        }

        /// <summary>
        /// Called whether or not the restore succeeded; it ends restore mode and removes the
        /// blocker.
        /// </summary>
        void OnTransactionsRestored(bool success) {
            this.restoreInProgress = false;
            GameMgr.Instance.GetUIMgr().HideUI("UIStoreBlocker");
        }

        /// <summary>
        /// iTween.ValueTo calls TweenCoinsCB by name on this GameObject with eased floats from
        /// start to end. coinPrev is set to start so the first callback writes only a higher value.
        /// coinEnd is kept so the count can be completed early.
        /// </summary>
        void TweenCoins(int start, int end, float time) {
            Hashtable tweenArgs = new Hashtable();
            tweenArgs.Add("from", (float) start);
            tweenArgs.Add("to", (float) end);
            tweenArgs.Add("time", time);
            tweenArgs.Add("onupdate", "TweenCoinsCB");
            tweenArgs.Add("easetype", "easeOutCubic");
            iTween.ValueTo(this.gameObject, tweenArgs);
            this.coinPrev = start;
            this.coinEnd = end;
        }

        /// <summary>
        /// Every whole-number step above the last is saved as TotalCoins. The sound plays on the
        /// 1st, 4th, 7th… changed value. For example, a count from 100 to 106 plays at 101 and 104.
        /// </summary>
        public void TweenCoinsCB(float val) {
            // Repeats and values at or below the last one are ignored, so TotalCoins only rises
            // during a count-up.
            if(this.coinPrev >= (int) val) {
                return;
            }
            this.coinPrev = (int) val;
            GameMgr.GetUDM().SetInt("TotalCoins", (int) val);
            if(this.coinTweenCounter % 3 == 0) {
                AudioMgr am = GetAudioMgr();
                if(am != null) {
                    am.PlaySFX(this.coinsCountUp);
                }
                this.coinTweenCounter = 0;
            }
            this.coinTweenCounter++;
        }

        /// <summary>
        /// No end value is stored, so OnDisable cannot complete a gem count-up; TotalGems gets its
        /// values only from the callbacks, and TweenGemsComplete runs when iTween finishes.
        /// </summary>
        void TweenGems(int start, int end, float time) {
            Hashtable tweenArgs = new Hashtable();
            tweenArgs.Add("from", (float) start);
            tweenArgs.Add("to", (float) end);
            tweenArgs.Add("time", time);
            tweenArgs.Add("onupdate", "TweenGemsCB");
            tweenArgs.Add("oncomplete", "TweenGemsComplete");
            tweenArgs.Add("easetype", "easeOutCubic");
            iTween.ValueTo(this.gameObject, tweenArgs);
            this.coinPrev = start;
        }

        /// <summary>
        /// Writes each new whole value to TotalGems and plays the sound on every third change; only
        /// an exact repeat of the last value is skipped.
        /// </summary>
        public void TweenGemsCB(float val) {
            if(this.coinPrev == (int) val) {
                return;
            }
            this.coinPrev = (int) val;
            GameMgr.GetUDM().SetInt("TotalGems", (int) val);
            if(this.coinTweenCounter % 3 == 0) {
                AudioMgr am = GetAudioMgr();
                if(am != null) {
                    am.PlaySFX(this.coinsCountUp);
                }
                this.coinTweenCounter = 0;
            }
            this.coinTweenCounter++;
        }

        /// <summary>
        /// Logs the bought gem pack as a transaction and clears it, so a second completion adds
        /// nothing. The balance is read after the count-up, so it includes the new gems. The amount
        /// uses two decimals in the invariant culture; for example, a price of 5 becomes "5.00".
        /// </summary>
        public void TweenGemsComplete() {
            if(this.gemsBought <= 0) {
                return;
            }
            if(string.IsNullOrEmpty(this.gemsIAPID)) {
                return;
            }

            Dictionary<string, object> extra = Transactions.extras;
            // A new dictionary is built from the shared extras, so adding the receipt leaves
            // Transactions.extras unchanged.
            Dictionary<string, object> combinedExtras = new Dictionary<string, object>(extra);
            combinedExtras.Add("Receipt", this.receipt);

            Transactions.Entry tr = new Transactions.Entry {
                eventCode = "iap",
                description = this.gemsIAPID,
                delta = this.gemsBought,
                balance = GameMgr.GetUDM().GetInt("TotalGems", 0),
                itemCode = "gem",
                realMoney = this.localizedCurrency,
                extras = ALTMiniJSON.Json.Serialize(combinedExtras),
                realMoneyCurrency = this.transactionCurrency,
                realMoneyAmount = this.transactionPrice.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)
            };
            Transactions.Add(tr);

            this.gemsBought = 0;
            this.gemsIAPID = string.Empty;
            GameMgr.Instance.GetUIMgr().HideUI("UIStoreBlocker");
        }
	}
}
