/*
 * Runs a networked shop: RPCs open the shop UI for one player, move through tabs and items, and
 * buy the selected item. A purchase deducts credits on the master client and queues a timed
 * delivery on every client. Update counts each queued purchase down. When its timer passes zero, a
 * portal effect spawns near the delivery point, and the effect's callback lets the master client
 * instantiate the item, or a construction box for constructables, as a scene object. A delivered
 * purchase leaves the list after a 30-second UI timer runs out or once someone grabs it.
 * whoIsUsingPhotonId is the shared state that says who has the shop open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelvoVik.OutOfSpace.UI;
using Cinemachine;
using Photon.Pun;
using UnityEngine;

public class ShopManager : MonoBehaviourPun, IPunObservable
{
    #region singleton
    /// <summary>
    /// Cached lazily: FindObjectOfType runs on first access and again whenever the cached reference
    /// is null.
    /// </summary>
    private static ShopManager instance;
    public static ShopManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ShopManager>();
            }
            return instance;
        }
    }
    #endregion

    #region Audio

    /// <summary>
    /// FMOD event paths chosen in the inspector and played through AudioManager.PlayOneShot at the
    /// shop's position.
    /// </summary>
    [SerializeField, FMODUnity.EventRef, Sirenix.OdinInspector.FoldoutGroup("Audio")] private string buySFX;
    [SerializeField, FMODUnity.EventRef, Sirenix.OdinInspector.FoldoutGroup("Audio")] private string cantBuySFX;
    [SerializeField, FMODUnity.EventRef, Sirenix.OdinInspector.FoldoutGroup("Audio")] private string closeSFX;
    [SerializeField, FMODUnity.EventRef, Sirenix.OdinInspector.FoldoutGroup("Audio")] private string navItemsSFX;
    [SerializeField, FMODUnity.EventRef, Sirenix.OdinInspector.FoldoutGroup("Audio")] private string navTabsSFX;
    [SerializeField, FMODUnity.EventRef, Sirenix.OdinInspector.FoldoutGroup("Audio")] private string doneSFX;

    #endregion

    public ShopUI shopUI;
    PurchasesUI purchasesUI;
    ItemButton currentItemButton;
    /// <summary>
    /// Holds purchases that are still counting down and delivered ones whose UI entry is still
    /// shown; shopPurchasesPickedUp collects entries to drop at the end of UpdatePurchases, so this
    /// list is never changed while it is being enumerated.
    /// </summary>
    public List<ShopPurchase> shopPurchases = new List<ShopPurchase>();
    public List<ShopPurchase> shopPurchasesPickedUp = new List<ShopPurchase>();
    public List<UITimer> purchaseUITimer = new List<UITimer>();

    /// <summary>
    /// Counts purchases per shop entry; NewPurchase compares the count with the entry's Limit.
    /// </summary>
    public Dictionary<ConstructableShopData, int> purchasesHistory = new Dictionary<ConstructableShopData, int>();

    /// <summary>
    /// -1 means nobody is using the shop; any other value is the PhotonView ID of the player using
    /// it.
    /// </summary>
    public int whoIsUsingPhotonId = -1;

    float refreshTimer = .5f;

    /// <summary>
    /// Makes the challenge Shop callback in ShowRecipeHUD run only the first time the shop opens.
    /// </summary>
    bool firstOpen = true;

    bool firstPurchase;

    /// <summary>
    /// Resolves the stored view ID on each access. If that view no longer exists, the shop is
    /// closed on all clients and null is returned.
    /// </summary>
    public PlayerCharacter whoIsUsing
    {
        get
        {
            if (whoIsUsingPhotonId != -1)
            {
                var view = PhotonNetwork.GetPhotonView(whoIsUsingPhotonId);
                if (view != null)
                {
                    return view.gameObject.GetComponent<PlayerCharacter>();
                }

                photonView.RPC("HideRecipeHUD", RpcTarget.All);
                return null;
            }
            return null;
        }
    }
    public bool beingUsed
    {
        get
        {
            return (whoIsUsingPhotonId != -1);
        }
    }

    Transform _delivery;

    /// <summary>
    /// Found by the spawned object's name; while that object is missing, the search repeats on
    /// every access and null is returned.
    /// </summary>
    public Transform deliveryTransform
    {
        get
        {
            if (_delivery == null)
            {
                var delivery = GameObject.Find("Delivery(Clone)");
                if (delivery)
                {
                    _delivery = delivery.transform.Find("DeliveryPosition");
                }
            }
            return _delivery;
        }
    }

    public List<ConstructableShopData> shopData;
    public List<ConstructableShopData> UnlockedShopData;
    
    public List<string> itemsInSale;

    /// <summary>
    /// Keyed by the item's component type, so entries that share a component class share one price;
    /// the entry that comes later in the sorted shopData wins.
    /// </summary>
    Dictionary<Type, int> prices = new Dictionary<Type, int>();
    public int totalSpent;

    protected void Start()
    {

        // OrderBy is stable, so items keep their asset order within each category. An item with a
        // Constructable is priced under that type even if it also has a GrabObject.
        var items = Resources.Load<ShopData>("ShopData").Items;
        purchasesUI = UIManager.Instance.SetUIActive<PurchasesUI>(true);

        shopData = items.OrderBy(x => x.ShopCategory).ToList();

        totalSpent = 0;

        foreach (var item in shopData)
        {
            if (item.Item.GetComponent<Constructable>())
            {
                prices[item.Item.GetComponent<Constructable>().GetType()] = item.Cost;
            }
            else if (item.Item.GetComponent<GrabObject>())
            {
                prices[item.Item.GetComponent<GrabObject>().GetType()] = item.Cost;
            }
        }
    }

    #region Photon

    private void OnEnable()
    {
        PhotonNetwork.AddCallbackTarget(this);
    }

    private void OnDisable()
    {
        PhotonNetwork.RemoveCallbackTarget(this);
    }

    #endregion

    protected void Update()
    {
        // The flag is consumed here, so the unlocked list is rebuilt once per signal instead of
        // every frame.
        if (AchievementsManager.Instance.maskReady)
        {
            UnlockedShopData = shopData.FindAll(x => x.IsUnlocked);
            AchievementsManager.Instance.maskReady = false;
        }

        // Closes the shop locally on each client if its user can no longer act.
        if (whoIsUsing)
        {
            if (whoIsUsing.isPassedOut || whoIsUsing.dead || whoIsUsing.isSleeping)
            {
                HideRecipeHUD();
            }
        }

        UpdatePurchases();
    }

    /// <summary>
    /// Cuts the remaining wait of every purchase not yet instantiated to half a second.
    /// </summary>
    public void InstantDelivery()
    {
        foreach (var purchase in shopPurchases)
        {
            if (!purchase.instantiated)
            {
                purchase.timer = .5f;
            }
        }
    }

    /// <summary>
    /// Paused games freeze both the delivery timers and the 30-second UI timers.
    /// </summary>
    void UpdatePurchases()
    {
        if (LoopManager.Instance.GamePaused) return;

        foreach (var sp in shopPurchases)
        {
            if (!sp.instantiated)
            {
                // The timer counts down while positive and delivers only once it goes negative,
                // then is clamped to 0 so delivery fires once. For example, time 10 runs down
                // through 0.01 to -0.006, and the next frame spawns the portal. The progress sent
                // to the UI runs from 1 to 0.
                if (sp.timer > 0)
                {
                    sp.timer -= Time.deltaTime;
                }
                else if (sp.timer < 0)
                {
                    totalSpent += sp.pricePaid;
                    InstantiatePurchaseOnPorch(sp);
                    sp.timer = 0;
                }
                purchasesUI.UpdateUIItem(sp, sp.timer / sp.time);

                // The Any check gives each delivered purchase only one 30-second timer.
                if (sp.timer <= 0 && !purchaseUITimer.Any(o => o.sp == sp))
                {
                    purchaseUITimer.Add(new UITimer(sp, 30));
                }
            }
            else if (sp.grabObject != null && sp.grabObject.isBeingGrabbed)
            {
                // The RPC carries the prefab name, not the purchase, so every client looks the
                // purchase up by name.
                photonView.RPC("RemoveUIItem", RpcTarget.All, sp.prefab.name);
            }
        }

        #region uitimer

        // Iterates backwards so RemoveAt does not skip the entry after a removed one.
        for (int i = purchaseUITimer.Count - 1; i >= 0; i--)
        {
            UITimer timer = purchaseUITimer[i];
            timer.timer -= Time.deltaTime;
            if (timer.timer <= 0)
            {
                shopPurchasesPickedUp.Add(timer.sp);
                purchasesUI.RemoveUIItem(timer.sp);
                purchaseUITimer.RemoveAt(i);
            }
        }

        // Deferred removal. Removing an entry that is already gone does nothing, so an entry added
        // twice is harmless.
        foreach (var obj in shopPurchasesPickedUp)
        {
            shopPurchases.Remove(obj);
        }
        shopPurchasesPickedUp.Clear();

        #endregion
    }

    [PunRPC]
    void RemoveUIItem(string prefabName)
    {
        // Find returns the first purchase with that prefab name, so of two purchases of the same
        // prefab the earlier one is removed.
        var spToRemove = shopPurchases.Find(o => o.prefab.name == prefabName);
        shopPurchasesPickedUp.Add(spToRemove);
        purchasesUI.RemoveUIItem(spToRemove);
    }

    void InstantiatePurchaseOnPorch(ShopPurchase purchase)
    {
        // The random point within one unit of the delivery position is stored on the purchase, so
        // the callback later spawns the item where the portal appeared.
        var posOffset = deliveryTransform.position + UnityEngine.Random.insideUnitSphere;
        purchase.instantiatePos = posOffset;

        var fx = Instantiate(Resources.Load<GameObject>("FX_ItemDeliveryPortal"), posOffset, deliveryTransform.rotation);
        var eventCallback = fx.GetComponent<CallbackEvent>();
        // The item is created only when the effect raises its callback. The effect is destroyed
        // after 5 seconds, so the callback must fire before then.
        eventCallback.callbackAction += InstantiatePorchVFXCallback;
        fx.GetComponent<CallbackEvent>().callbackObject = purchase;
        Destroy(fx, 5);

        AudioManager.PlayOneShot("event:/02_UI/01_General_UI/item_spawn", fx.transform.position - Vector3.up);

        StartCoroutine(DelayedPlay(doneSFX, .5f));
    }

    IEnumerator DelayedPlay(string evnt, float delay)
    {
        yield return new WaitForSeconds(delay);

        AudioManager.PlayOneShot(evnt, transform.position);
    }

    #region PorchVFXCallback

    /// <summary>
    /// Only the master client instantiates. Scene objects created through PhotonNetwork appear on
    /// the other clients, so each item exists once. The instantiated flag and grabObject are set
    /// only on the master.
    /// </summary>
    public void InstantiatePorchVFXCallback(object obj)
    {
        ShopPurchase purchase = (ShopPurchase)obj;
        if (PhotonNetwork.IsMasterClient)
        {
            GameObject go = null;

            var c = purchase.prefab.GetComponent<Constructable>();
            if (c != null)
            {
                // Constructables are delivered packed in a box prefab named after their boxType.
                // The box receives the object's ID and, over RPC, the name of the prefab it holds.
                go = PhotonNetwork.InstantiateSceneObject("GrabObject_ConstructionBox_" + c.boxType, purchase.instantiatePos, deliveryTransform.rotation);
                var box = go.GetComponent<ConstructionBox>();
                StartCoroutine(WaitAndSetTexture(purchase.skinIndex, box));
                box.ObjectId = c.ObjectId;
                box.photonView.RPC("SetPrefabName", RpcTarget.All, c.gameObject.name);
            }
            else
            {
                go = PhotonNetwork.InstantiateSceneObject(purchase.prefab.name, purchase.instantiatePos, deliveryTransform.rotation);
            }

            purchase.grabObject = go.GetComponent<GrabObject>();
            purchase.instantiated = true;
        }
    }

    /// <summary>
    /// Polls every half second, starting a new coroutine each time, until the box has its
    /// constructable. It then sends the purchased skin index to all clients.
    /// </summary>
    IEnumerator WaitAndSetTexture(int index, ConstructionBox box)
    {
        yield return new WaitForSeconds(.5f);
        if (box.constructable)
        {
            box.constructable.photonView.RPC("SetTextureIndex", RpcTarget.All, index);
        }
        else
        {
            
            StartCoroutine(WaitAndSetTexture(index, box));
        }
        
    }
    #endregion

    #region ChangeSkin
    /// <summary>
    /// itemIndex -1 targets the item selected in the UI and refreshes its display. Other valid
    /// values index shopData, and out-of-range values are ignored. The index is written on the shop
    /// entry's Item component.
    /// </summary>
    [PunRPC]
    void SetTextureIndex(int itemIndex, int textureIndex)
    {
        if (itemIndex == -1)
        {
            if(currentItemButton && currentItemButton.ItemData.Item && currentItemButton.ItemData.Item.GetComponent<Constructable>())
            {
                currentItemButton.ItemData.Item.GetComponent<Constructable>().textureIndex = textureIndex;
                shopUI.ShowCurrentItem();
            }
           
        }
        else if (itemIndex >= 0 && itemIndex < shopData.Count)
        {
            var c = shopData[itemIndex].Item.GetComponent<Constructable>();
            if (c)
            {
                c.textureIndex = textureIndex;
            }
        }
    }

    /// <summary>
    /// Runs on every client, but only the client that owns the shop user broadcasts
    /// SetTextureIndex, so one change is sent per request.
    /// </summary>
    [PunRPC]
    void ChangeSkin()
    {
        var c = currentItemButton.ItemData.Item.GetComponent<Constructable>();
        if (c == null || !c.CanChangeSkin)
        {
            return;
        }

        var randomMaterial = currentItemButton.ItemData.Item.GetComponentInChildren<RandomMaterial>();
        if (randomMaterial != null && c != null)
        {
            if (whoIsUsing.photonView.IsMine)
            {
                photonView.RPC("SetTextureIndex", RpcTarget.All, -1, randomMaterial.NextUnlockedIndex(c.textureIndex));
            }
        }
    }

    #endregion

    /// <summary>
    /// Pet boxes are free. Outside challenges the price comes from the type-keyed table: first the
    /// object's own type, then the packed constructable's type, else 0.
    /// </summary>
    public int ItemCost(GrabObject grab)
    {
        if (grab.GetComponent<ConstructionBoxPet>()) return 0;

        var box = grab.GetComponent<ConstructionBox>();

        if (!ChallengeManager.Instance.isOn)
        {
            if (prices.ContainsKey(grab.GetType()))
            {
                return prices[grab.GetType()];
            }
            else if (box)
            {
                return prices[box.constructable.GetType()];
            }
            return 0;
        }

        // In challenge mode, items are matched by name. Spawned objects carry Unity's "(Clone)"
        // suffix, so "Chair(Clone)" matches an entry whose Item is named "Chair". Unmatched
        // ModulePets boxes cost 0.
        string item = string.Empty;
        if (box && box.constructable)
        {
            item = box.constructable.name;
        }
        else
        {
            item = grab.name;
        }        

        foreach (var itemData in shopData)
        {
            if (item == itemData.Item.name + "(Clone)")
            {
                return itemData.Cost;
            }
        }

        if (box)
        {
            if (box.constructable is ModulePets)
            {
                return 0;
            }
        }

        var random = shopData.FindAll(data => data.Item.GetComponent<RandomObject>() != null);
        // If any random item is present, an unmatched object takes the cost of the first random
        // item, the one it was delivered for.
        if (random.Count > 0)
            return random[0].Cost;

        return 0;
    }

    /// <summary>
    /// Outside challenges this uses the type table. In challenges it returns the Cost of the first
    /// entry whose Constructable has the same runtime type. An unmatched type costs 0.
    /// </summary>
    public int ItemCost(Constructable c)
    {
        Type type = c.GetType();

        if (!ChallengeManager.Instance.isOn)
        {
            if (prices.ContainsKey(type))
            {
                return prices[type];
            }
        }
        else
        {
            foreach (var itemData in shopData)
            {
                if (type == itemData.Item.GetComponent<Constructable>()?.GetType())
                {
                    return itemData.Cost;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Uses the same name match as ItemCost. Objects with no match count as Workstation.
    /// </summary>
    public ShopCategoryType ItemCategory(GrabObject grab)
    {
        string item = string.Empty;
        var box = grab.GetComponent<ConstructionBox>();
        if (box && box.constructable)
        {
            item = box.constructable.name;
        }
        else
        {
            item = grab.name;
        }

        foreach (var itemData in shopData)
        {
            if (item == itemData.Item.name + "(Clone)")
            {
                return itemData.ShopCategory;
            }
        }

        return ShopCategoryType.Workstation;
    }

    /// <summary>
    /// Runs on every client, and each one checks the price against its own Credits value. Only the
    /// master subtracts, but every client calls NewPurchase, so all clients queue the same
    /// delivery.
    /// </summary>
    [PunRPC]
    public void CheckItemPurchase(PhotonMessageInfo info)
    {
        if (currentItemButton.Cost <= LoopManager.Instance.Credits)
        {
            if (PhotonNetwork.IsMasterClient)
            {
                LoopManager.Instance.Credits = LoopManager.Instance.Credits - currentItemButton.Cost ;
            }

            if (currentItemButton.ItemData.ShopCategory == ShopCategoryType.Workstation)
            {
                LoopManager.Instance.hasShopped = true;
            }

            AchievementsManager.Instance.AddValueAchievement("SpendShop", currentItemButton.Cost);

            NewPurchase();

            // A challenge may rewrite shopData through its Shop callback, so the item list is
            // reloaded and the selection replaced.
            if (ChallengeManager.Instance.isOn && ChallengeManager.Instance.Shop != null && ChallengeManager.Instance.Shop.GetInvocationList().Length > 0)
            {
                ChallengeManager.Instance.Shop(shopData);
                currentItemButton = shopUI.LoadItemList(false);
            }

            AudioManager.PlayOneShot(buySFX, transform.position);
        }
        else
        {
            Debug.Log("SHOP > Not enough credits!");
            AudioManager.PlayOneShot(cantBuySFX, transform.position);
        }
    }

    /// <summary>
    /// With no argument the purchase is built from the current selection and counts as local.
    /// Otherwise the given purchase is queued, and its shop entry is the first one whose ItemID
    /// contains the purchase's itemID.
    /// </summary>
    public void NewPurchase(ShopPurchase shopPurchase = null)
    {
        var local = shopPurchase == null;

        ConstructableShopData data;

        if (shopPurchase == null)
        {
            var prefab = currentItemButton.ItemData.Item;
            var itemid = currentItemButton.ItemID;
            var skinIndex = currentItemButton && currentItemButton.ItemData.Item && currentItemButton.ItemData.Item.GetComponent<Constructable>()? currentItemButton.ItemData.Item.GetComponent<Constructable>().textureIndex : 0;

            // A random-object entry is delivered as a random unlocked item from the same category,
            // with a random unlocked skin if it has one. The purchase still records the random
            // entry's time and price.
            if (currentItemButton.ItemData.Item.GetComponent<RandomObject>())
            {
                var availableShopItems = UnlockedShopData.FindAll( o => o.ShopCategory == currentItemButton.ItemData.ShopCategory);
                prefab = availableShopItems[UnityEngine.Random.Range(0, availableShopItems.Count)].Item;


                itemid = "Object-Box-Christmas";

                if (prefab.GetComponentInChildren<RandomMaterial>())
                {
                    skinIndex = prefab.GetComponentInChildren<RandomMaterial>().GetRandomUnlockedIndex();
                }
            }

            data = currentItemButton.ItemData;

            shopPurchase = new ShopPurchase
            {
                itemID = itemid,
                prefab = prefab,
                time = currentItemButton.ItemData.Time,
                timer = currentItemButton.ItemData.Time,
                pricePaid = currentItemButton.Cost,
                skinIndex = skinIndex,
            };


        }
        else
        {
            data = shopData.Find(obj => obj.ItemID.Contains(shopPurchase.itemID));
        }
        shopPurchases.Add(shopPurchase);

        purchasesUI.AddUIItem(shopPurchase, data.ShopCategory);

        if (!purchasesHistory.ContainsKey(data))
        {
            purchasesHistory.Add(data, 0);
        }

        purchasesHistory[data]++;

        // Removes the button only when a local purchase brings the count exactly to the limit. For
        // example, with Limit 2 the second purchase removes it.
        if (local && data.Limit > 0 && purchasesHistory[data] == data.Limit)
        {
            currentItemButton = shopUI.RemoveCurrentItem();
        }
    }

    #region Recipe Methods

    /// <summary>
    /// Raises the camera framing while the shop is open; HideRecipeHUD restores it. The user's ID
    /// is stored before any whoIsUsing lookup below.
    /// </summary>
    [PunRPC]
    public void ShowRecipeHUD(int viewID, int seed)
    {
        var fTrans = CameraManager.Instance.virtualCamera.GetCinemachineComponent<CinemachineFramingTransposer>();
        fTrans.m_ScreenY = .35f;
        fTrans.m_SoftZoneHeight = .5f;

        whoIsUsingPhotonId = viewID;
        shopUI = UIManager.Instance.SetUIActive<ShopUI>(true);
        var glyphs = shopUI.GetComponentsInChildren<ControllerGlyph>();
        if (whoIsUsing.rewiredPlayer != null)
        {
            var controller = whoIsUsing.rewiredPlayer.controllers.GetLastActiveController();
            foreach (ControllerGlyph glyph in glyphs)
            {
                glyph.ControllerChanged(controller);
            }
        }

        var playerColor = shopUI.playerColors[whoIsUsing.playerData.ColorId];
        var playerHatName = whoIsUsing.playerData.HeadId;
        // The hat icon is found from the head ID's text before "Group". When "Group" is missing or
        // at the very start, the player panel is not set.
        var index = playerHatName.IndexOf("Group");

        if (index > 0)
        {
            playerHatName = playerHatName.Remove(index);
            Sprite hatSprite = null;

            foreach (Sprite sprite in shopUI.headIcons)
            {
                if (sprite.name.Contains(playerHatName))
                {
                    hatSprite = sprite;
                    break;
                }
            }

            shopUI.SetPlayerUI(playerColor, hatSprite, whoIsUsing.playerData.Nickname);
        }

        if (Spaceship.Instance.IsTutorialLevel)
        {
            // In the tutorial, every entry except the four listed kinds gets a cost of 999,
            // changing the shared data entries themselves.
            var whiteList = Instance.shopData.FindAll(sd => !sd.ItemID.Contains("Cleaner") && !sd.ItemID.Contains("Battery") && !sd.ItemID.Contains("Horta") && !sd.ItemID.Contains("Chair"));

            whiteList.ForEach(d => d.Cost = 999);
        }

        shopUI.LoadTabList();

        currentItemButton = shopUI.LoadItemList(true);
        if (firstOpen)
        {
            firstOpen = false;
            if (ChallengeManager.Instance.isOn && ChallengeManager.Instance.Shop != null && ChallengeManager.Instance.Shop.GetInvocationList().Length > 0)
            {
                ChallengeManager.Instance.Shop(shopData);
                currentItemButton = shopUI.LoadItemList(false);
            }
        }

        // Every client gets the same seed, but only the user's own client sends skin indices, so
        // each item ends up with one random skin everywhere. rand.Next excludes its upper bound.
        var rand = new System.Random(seed);
        for (int i = 0; i < shopData.Count; i++)
        {
            var sd = shopData[i];
            var rm = sd.Item.GetComponentInChildren<RandomMaterial>();
            if (rm != null)
            {
                var c = sd.Item.GetComponent<Constructable>();
                if (c && whoIsUsing.photonView.IsMine)
                {
                    photonView.RPC("SetTextureIndex", RpcTarget.All, i, rm.NextUnlockedIndex(rand.Next(0, rm.materials.Count)));
                }
            }
        }

        AudioManager.PlayOneShot("event:/02_UI/03_Shop_New/shop_open", transform.position);
    }

    /// <summary>
    /// Clearing the ID makes beingUsed false and whoIsUsing null on this client.
    /// </summary>
    [PunRPC]
    public void HideRecipeHUD()
    {
        var fTrans = CameraManager.Instance.virtualCamera.GetCinemachineComponent<CinemachineFramingTransposer>();
        fTrans.m_ScreenY = .45f;
        fTrans.m_SoftZoneHeight = .65f;

        whoIsUsingPhotonId = -1;
        UIManager.Instance.SetUIActive<ShopUI>(false);
        AudioManager.PlayOneShot(closeSFX, transform.position);
    }

    [PunRPC]
    public void ShowNextRecipeCategory(PhotonMessageInfo info)
    {
        // Each navigation RPC runs on every client and updates currentItemButton, so
        // CheckItemPurchase and ChangeSkin act on the same item everywhere.
        currentItemButton = shopUI.NextTab();
        AudioManager.PlayOneShot(navTabsSFX, transform.position);
    }

    [PunRPC]
    public void ShowPreviousRecipeCategory(PhotonMessageInfo info)
    {
        currentItemButton = shopUI.PreviousTab();
        AudioManager.PlayOneShot(navTabsSFX, transform.position);
    }

    [PunRPC]
    public void ShowNextRecipe(PhotonMessageInfo info)
    {
        currentItemButton = shopUI.NextItem();
        AudioManager.PlayOneShot(navItemsSFX, transform.position);
    }

    [PunRPC]
    public void ShowPreviousRecipe(PhotonMessageInfo info)
    {
        currentItemButton = shopUI.PreviousItem();
        AudioManager.PlayOneShot(navItemsSFX, transform.position);
    }



    #endregion

    /// <summary>
    /// Pairs a delivered purchase with the seconds left before its UI entry is removed.
    /// </summary>
    public class UITimer
    {
        public ShopPurchase sp;
        public float timer;

        public UITimer(ShopPurchase sp, float timer)
        {
            this.sp = sp;
            this.timer = timer;
        }

    }



    /// <summary>
    /// The owner of this view writes the user ID and the others read it, so the ID stays in step
    /// with the owner's value even outside the RPCs.
    /// </summary>
    void IPunObservable.OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.IsWriting)
        {
            stream.SendNext(whoIsUsingPhotonId);
        }
        else
        {
            whoIsUsingPhotonId = (int)stream.ReceiveNext();
        }
    }
}
