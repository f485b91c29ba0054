/*
 * Builds a vertically scrolling map out of world prefabs placed inside a ScrollRect, with at most
 * two worlds loaded at a time. Start loads the world holding the current level, then the
 * neighbouring world on the side that level is closer to, stacks them with UpdateContent and
 * scrolls to centre the level. Scrolling to either end starts LoadAsyncUiWorld, which removes the
 * world at the far end once two are loaded, adds the new one and blocks input while it works.
 * UpdateContent also sets up the fog shown above the top world, including purchase callbacks for
 * paid worlds. Friend avatars come from a network request and are rebuilt by UpdateFriendPositions
 * each time the world list changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using Network.Models;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// OnMapScrollRectValueChanged takes a Vector2, which matches the signature of
/// ScrollRect.onValueChanged.
/// </summary>
public class MapController : MonoBehaviour {
	[SerializeField] MapInterface mapInterface;
    [SerializeField] Canvas mapCanvas;
    [SerializeField] ScrollRect mapScrollRect;
    [SerializeField] UiFogWar uiFogWar;

    /// <summary>
    /// Found by name in Start. LoadAsyncUiWorld disables it, and OnMapScrollRectValueChanged checks
    /// it to ignore scroll events while a load is running.
    /// </summary>
    UnityEngine.EventSystems.EventSystem eventSystem;

    /// <summary>
    /// Kept in ascending world index order. UpdateContent places entry 0 at y = 0 and each later
    /// entry directly above the one before it.
    /// </summary>
    List<UiWorld> uiWorlds;

    Level currLevel;
    World currWorld;

    [SerializeField] GameObject uiMapFriendPrefab;
    /// <summary>
    /// Kept so OnDestroy can abort it if it is still running.
    /// </summary>
    UnityWebRequest getMapFriendsRequest;

    /// <summary>
    /// Replaced as a whole by the LoadFriends callback, not merged.
    /// </summary>
    List<Friend> friends = new List<Friend>();
    List<UiMapFriend> uiMapFriends = new List<UiMapFriend>();

    /// <summary>
    /// Offsets for friend avatars shown over the fog. They are added to the content height, so the
    /// negative y values put them below the content's top edge. The array length caps these avatars
    /// at five.
    /// </summary>
    Vector2[] mapFriendFogWarPositions = new Vector2[] {
        new Vector2(256f, -140f),
        new Vector2(175f, -190f),
        new Vector2(336f, -190f),
        new Vector2(416f, -140f),
        new Vector2(96f, -140f),
    };

    /// <summary>
    /// Stops the friends request if the map is destroyed before it completes.
    /// </summary>
    void OnDestroy() {
        if(getMapFriendsRequest != null) {
            getMapFriendsRequest.Abort();
        }
    }

    /// <summary>
    /// Runs before Start. It clamps the level index to 1..level count, falling back to 1, before
    /// opening the next level.
    /// </summary>
    void Awake() {
        if(SingletonResources<LevelManager>.Instance.CurrLevelIndex < 1 || SingletonResources<LevelManager>.Instance.CurrLevelIndex > SingletonResources<LevelManager>.Instance.GetLevelCount()) {
            SingletonResources<LevelManager>.Instance.CurrLevelIndex = 1;
        }
        SingletonResources<LevelManager>.Instance.OpenNextLevel();

        DailyQuestManager.ChangeDailyQuest();
    }

	void Start() {
		mapCanvas.worldCamera = CameraController.currCamera;
        // Pulls the viewport's top edge down by the top bar height, scaled by 512 / Screen.width
        // and CameraController.screenScale, so the bar doesn't cover the map.
        mapScrollRect.viewport.offsetMax = new Vector2(0f, -WindowManager.Instance.GetTopBar().GetHeight() * 512f / Screen.width * CameraController.screenScale);

        // Requires a scene object named exactly "EventSystem"; otherwise the GetComponent call
        // throws.
        eventSystem = GameObject.Find("EventSystem").GetComponent<UnityEngine.EventSystems.EventSystem>();

        // Starts the menu music only when nothing is already playing, so music carried over from a
        // previous scene isn't restarted.
        if(!SingletonMonoBehaviour<AudioManager>.Instance.IsPlayMusic()) {
            SingletonMonoBehaviour<AudioManager>.Instance.PlayMusic(BundleManager.Instance.GetAsset<AudioClip>("common", Config.MUSIC_MENU), true, 16f);
        }

        NetworkController.Instance.UploadLevels();
        NetworkController.Instance.UploadResources();

        // The same range check as Awake, repeated before the index is used to look up the level.
        if(SingletonResources<LevelManager>.Instance.CurrLevelIndex < 1 || SingletonResources<LevelManager>.Instance.CurrLevelIndex > SingletonResources<LevelManager>.Instance.GetLevelCount()) {
            SingletonResources<LevelManager>.Instance.CurrLevelIndex = 1;
        }
        currLevel = SingletonResources<LevelManager>.Instance.GetLevel(SingletonResources<LevelManager>.Instance.CurrLevelIndex);
        currWorld = SingletonResources<LevelManager>.Instance.GetWorldByLevel(currLevel.index);

        uiWorlds = new List<UiWorld>();
        LoadUiWorld(currWorld.index, true);

        int worldIndex = currWorld.index;
        // Picks which neighbouring world to preload. Levels above the midpoint load the next world
        // on top; otherwise the previous world goes below as the first entry.
        bool isFirst = false;
        // The midpoint uses integer division. With first 11 and last 20, it is 11 + 9 / 2 = 15, so
        // level 16 loads world + 1 and level 15 loads world - 1.
        if(currLevel.index > currWorld.firstLevelIndex + (currWorld.lastLevelIndex - currWorld.firstLevelIndex) / 2)
        {
            worldIndex = currWorld.index+1;
            isFirst = false;
        }
        else
        {
            worldIndex = currWorld.index-1;
            isFirst = true;
        }
        // The neighbour is loaded only if it lies in 1..world count and is open. Otherwise only
        // one world is shown.
        if(worldIndex > 0 && worldIndex <= SingletonResources<LevelManager>.Instance.GetWorldCount() && SingletonResources<LevelManager>.Instance.IsOpenWorld(worldIndex)) {
            LoadUiWorld(worldIndex, isFirst);
        }

        // Must run before GetScrollCenterPositionByLevel, which reads the world positions and the
        // content height that UpdateContent sets.
        UpdateContent();
        mapScrollRect.verticalNormalizedPosition = GetScrollCenterPositionByLevel(currLevel.index);

        // AfterStart is put off until the preloader has finished hiding.
        WindowManager.Instance.GetPreloader().endHideAnimationEvent += () => {
			mapInterface.AfterStart();
		};

        LoadFriends();
    }

    void LoadFriends() {
        // Without an access token no request is made, and the friend list stays empty.
        if(!string.IsNullOrEmpty(Player.AccessToken)) {
            Action<List<Friend>> onLoadedFriends = delegate(List<Friend> friends) {
                this.friends = friends;
                UpdateFriendPositions();
            };
            getMapFriendsRequest = NetworkController.Instance.GetMapFriends(onLoadedFriends);
        }
    }

    /// <summary>
    /// position.y is the vertical normalized position. A value near 0 means the bottom of the map
    /// was reached, so the world below is loaded; a value near 1 means the top, so the world above
    /// is loaded. Anything in between does nothing.
    /// </summary>
    public void OnMapScrollRectValueChanged(Vector2 position) {
        if(!eventSystem.enabled) {
            return;
        }

        int worldIndex;
        bool isFirst;
        if(position.y < 0.0001f) {
            // LoadPrevUiWorld
            worldIndex = uiWorlds[0].world.index-1;
            isFirst = true;
        } else if (position.y > 0.9999f) {
            // LoadNextUiWorld
            worldIndex = uiWorlds[uiWorlds.Count-1].world.index+1;
            isFirst = false;
        } else {
            return;
        }

        // Same range and open checks as in Start. Reaching the first world, the last world or a
        // locked world does nothing.
        if (worldIndex > 0 && worldIndex <= SingletonResources<LevelManager>.Instance.GetWorldCount() && SingletonResources<LevelManager>.Instance.IsOpenWorld(worldIndex)) {
            StartCoroutine(LoadAsyncUiWorld(worldIndex, isFirst));
        }
    }

    /// <summary>
    /// Swaps in a world at one end of the map while the loading window is up and input is off.
    /// isFirst means the new world goes at the bottom.
    /// </summary>
    IEnumerator LoadAsyncUiWorld(int worldIndex, bool isFirst)
    {
        eventSystem.enabled = false;

        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(true);
        // Waits so the loading window can appear before the instantiation work starts.
        yield return new WaitForSeconds(0.1f);

        // With two worlds loaded, removes the one at the opposite end: the top world when adding
        // at the bottom, and the bottom world otherwise. This keeps at most two loaded.
        if(uiWorlds.Count > 1)
        {
            if(isFirst)
            {
                UnloadUiWorld(uiWorlds[uiWorlds.Count-1].world.index);
            }
            else
            {
                UnloadUiWorld(uiWorlds[0].world.index);
            }
        }
        Resources.UnloadUnusedAssets();
        GC.Collect();

        // Expects a prefab named "World_" plus the index in the "common" bundle, with a UiWorld
        // component at its root.
        GameObject worldGameObject = BundleManager.Instance.GetAsset<GameObject>("common", "World_"+worldIndex);

        UiWorld uiWorld = Instantiate(worldGameObject).GetComponent<UiWorld>();
        uiWorld.Init();
        uiWorld.rectTransform.SetParent(mapScrollRect.content);
        uiWorld.rectTransform.localScale = Vector3.one;

        if(isFirst)
        {
            uiWorld.rectTransform.SetAsFirstSibling();
            uiWorlds.Insert(0, uiWorld);
        }
        else
        {
            uiWorlds.Add(uiWorld);
        }
            
        
        // Restacks the worlds and resizes the content, then rebuilds the avatars so they match the
        // new world offsets.
        UpdateContent();
        UpdateFriendPositions();

        // Scrolls so the view stays near the seam between the two worlds: the viewport's bottom
        // edge at the top of a new bottom world, or its top edge at the top of the remaining lower
        // world.
        if(isFirst)
        {
            mapScrollRect.verticalNormalizedPosition = GetScrollBottomPosition(uiWorlds[0].rectTransform.rect.height);
        }
        else
        {
            mapScrollRect.verticalNormalizedPosition = GetScrollTopPosition(uiWorlds[0].rectTransform.rect.height);
        }

        Resources.UnloadUnusedAssets();
        GC.Collect();

        yield return new WaitForSeconds(0.1f);

        // Gives the map a small fling, with the sign chosen by the direction of the load. Input is
        // turned back on only after this.
        mapScrollRect.velocity = new Vector2(0f, 300f) * (isFirst ? 1f : -1f);
        loadingWindow.Hide();
        eventSystem.enabled = true;
    }

    /// <summary>
    /// The synchronous version of the coroutine's instantiate-and-insert steps, used by Start, with
    /// no unloading and no scroll adjustment.
    /// </summary>
    private void LoadUiWorld(int worldIndex, bool isFirst)
    {
        GameObject worldGameObject = BundleManager.Instance.GetAsset<GameObject>("common", "World_"+worldIndex);

        UiWorld uiWorld = Instantiate(worldGameObject).GetComponent<UiWorld>();
        uiWorld.Init();
        uiWorld.rectTransform.SetParent(mapScrollRect.content);
        uiWorld.rectTransform.localScale = Vector3.one;

        if(isFirst)
        {
            uiWorld.rectTransform.SetAsFirstSibling();
            uiWorlds.Insert(0, uiWorld);
        }
        else
        {
            uiWorlds.Add(uiWorld);
        }
            
    }

    /// <summary>
    /// Destroys and removes the first world with that index. An index that isn't loaded is ignored.
    /// </summary>
    private void UnloadUiWorld(int worldIndex) {

        for(int i=0; i<uiWorlds.Count; i++)
        {
            if(uiWorlds[i].world.index == worldIndex)
            {
                Destroy(uiWorlds[i].gameObject);
                uiWorlds.Remove(uiWorlds[i]);
                break;
            }
        }
    }

    /// <summary>
    /// Stacks the worlds and sizes the content. For example, heights 2000 and 1800 put the second
    /// world at y = 2000 and give a content height of 3800, or 3980 when the 180 fog band is added.
    /// </summary>
    private void UpdateContent() {
        Vector2 contentSize = mapScrollRect.content.sizeDelta;

        contentSize.y = 0f;

        for(int i = 0; i < uiWorlds.Count; i++) {
            Vector2 position = Vector2.zero;
            if(i > 0) {
                position.y = uiWorlds[i-1].rectTransform.anchoredPosition.y + uiWorlds[i-1].rectTransform.rect.height;
            } 

            uiWorlds[i].rectTransform.anchoredPosition = position;

            contentSize.y += uiWorlds[i].rectTransform.rect.height;
        }

        int nextWorldIndex = uiWorlds[uiWorlds.Count-1].world.index + 1;
        // Picks the fog mode for the world above the top one. An index past the world count shows
        // a future world; a world that is purchased but not open, or unpaid, gets the plain fog; a
        // paid world gets the two purchase buttons.
        if(!SingletonResources<LevelManager>.Instance.IsOpenWorld(nextWorldIndex)) {
            if(nextWorldIndex > SingletonResources<LevelManager>.Instance.GetWorldCount()) {
                uiFogWar.ShowFutureWorld(nextWorldIndex);
            } else {
                if(SingletonResources<LevelManager>.Instance.IsPurchasedWorld(nextWorldIndex)) {
                    uiFogWar.Show();
                } else {
                    World nextWorld = SingletonResources<LevelManager>.Instance.GetWorld(nextWorldIndex);

                    if(nextWorld.isPaid) {
                        uiFogWar.onClickMoneyButton = delegate() {
                            // If purchasing isn't ready, the click only starts store
                            // initialization, and the player must click again. A successful
                            // purchase reruns UpdateContent to refresh the fog.
                            if(!PurchaseHandler.Instance.IsInitialized()) {
                                SingletonResources<StoreController>.Instance.Initialize();
                                return;
                            }

                            SingletonResources<StoreController>.Instance.BuyStoreItem(nextWorld.storeItemMoneyId, delegate(StoreItem item) {
                                UpdateContent();
                            });
                        };
                        uiFogWar.onClickCoinsButton = delegate() {
                            if(!PurchaseHandler.Instance.IsInitialized()) {
                                SingletonResources<StoreController>.Instance.Initialize();
                                return;
                            }
                            SingletonResources<StoreController>.Instance.BuyStoreItem(nextWorld.storeItemCoinId, delegate(StoreItem item) {
                                UpdateContent();
                            });
                        };
                        uiFogWar.ShowPaidWorld(nextWorld.index, nextWorld.StoreItemMoney.DisplayPrice, nextWorld.StoreItemCoin.DisplayPrice);
                    } else {
                        uiFogWar.Show();
                    }
                }
            }
            contentSize.y += 180f;
        } else {
            uiFogWar.Hide();
        }

        mapScrollRect.content.sizeDelta = contentSize;
    }

    /// <summary>
    /// Destroys all existing avatars and rebuilds them from friends and the loaded worlds.
    /// </summary>
    private void UpdateFriendPositions() {
        if(uiMapFriends.Count > 0) {
            for(int i=0; i<uiMapFriends.Count; i++) {
                Destroy(uiMapFriends[i].gameObject);
            }
            uiMapFriends.Clear();
        }
        foreach(UiWorld uiWorld in uiWorlds) {
            for(int i=0; i < friends.Count; i++) {
                if(friends[i].currLevelId >= uiWorld.world.firstLevelIndex && friends[i].currLevelId <= uiWorld.world.lastLevelIndex) {
                    // count is the number of later friends on the same level, so at most three
                    // avatars are drawn per level. Say four friends a, b, c and d share a level: a
                    // (count 3) is skipped, b goes to the right, c goes to the left and d is
                    // centred.
                    int count = 0;
                    for(int j=i+1; j<friends.Count; j++){
                        if(friends[i].currLevelId == friends[j].currLevelId) {
                            count ++;
                        }
                    }
                    if(count > 2) {continue;}

                    UiMapFriend uiMapFriend = Instantiate(uiMapFriendPrefab).GetComponent<UiMapFriend>();
                    uiMapFriend.transform.SetParent(mapScrollRect.content);
                    uiMapFriend.transform.localScale = Vector3.one;

                    if(count == 2) {
                        uiMapFriend.rectTransform.anchoredPosition = uiWorld.rectTransform.anchoredPosition + uiWorld.GetLevelPosition(friends[i].currLevelId) + new Vector2(35f, -16f);
                        uiMapFriend.Show(friends[i].photoUrl);
                    } else if(count == 1) {
                        uiMapFriend.rectTransform.anchoredPosition = uiWorld.rectTransform.anchoredPosition + uiWorld.GetLevelPosition(friends[i].currLevelId) + new Vector2(-35f, -16f);
                        uiMapFriend.Show(friends[i].photoUrl);
                    } else {
                        uiMapFriend.rectTransform.anchoredPosition = uiWorld.rectTransform.anchoredPosition + uiWorld.GetLevelPosition(friends[i].currLevelId);
                        uiMapFriend.Show(friends[i].photoUrl, 0);
                    }

                    uiMapFriends.Add(uiMapFriend);
                }
            }
        }

        // nextWorld holds the top loaded world. If it is paid, no fog avatars are shown. Otherwise
        // up to five friends past its last level are placed at the fog offsets.
        int nextWorldIndex = uiWorlds[uiWorlds.Count-1].world.index + 1;
        if(nextWorldIndex <= SingletonResources<LevelManager>.Instance.GetWorldCount() && !SingletonResources<LevelManager>.Instance.IsOpenWorld(nextWorldIndex)) {
            World nextWorld = uiWorlds[uiWorlds.Count-1].world;
            if(nextWorld.isPaid) {return;}

            int count = 0;
            for(int i=0; i < friends.Count; i++) {
                if(count >= mapFriendFogWarPositions.Length) {
                    break;
                }

                if(friends[i].currLevelId > nextWorld.lastLevelIndex) {
                    UiMapFriend uiMapFriend = Instantiate(uiMapFriendPrefab).GetComponent<UiMapFriend>();
                    uiMapFriend.transform.SetParent(mapScrollRect.content);
                    uiMapFriend.transform.localScale = Vector3.one;
                    uiMapFriend.rectTransform.anchoredPosition = mapFriendFogWarPositions[count] + new Vector2(0f, mapScrollRect.content.rect.height);
                    uiMapFriend.Show(friends[i].photoUrl, 0);

                    uiMapFriends.Add(uiMapFriend);
                    count ++;
                }
            }
        }
    }

    /// <summary>
    /// Adds the level's position inside its world to that world's offset. If the world isn't
    /// loaded, ypos stays 0, which clamps to the bottom.
    /// </summary>
    private float GetScrollCenterPositionByLevel(int levelIndex) {
            
        float ypos = 0f;
        World world = SingletonResources<LevelManager>.Instance.GetWorldByLevel(levelIndex);
        for(int i = 0; i < uiWorlds.Count; i++) {
            if(uiWorlds[i].world.index == world.index) {
                ypos = uiWorlds[i].GetLevelPosition(levelIndex).y;
                ypos += uiWorlds[i].rectTransform.anchoredPosition.y;
                break;
            }
        }

        return GetScrollCenterPosition(ypos);
    }

    /// <summary>
    /// Maps a content y to the normalized position that centres it in the viewport, clamped to
    /// 0..1. With content 3800, viewport 1000 and y 2000, the result is (2000 - 500) / 2800 ≈
    /// 0.536.
    /// </summary>
    private float GetScrollCenterPosition(float y) {
        float position = (1f / (mapScrollRect.content.rect.height - mapScrollRect.viewport.rect.height)) * 
            (y - mapScrollRect.viewport.rect.height / 2f);

        if(position < 0f) {
            position = 0f;
        } else if(position > 1f) {
            position = 1f;
        }

        return position;
    }

    /// <summary>
    /// Normalized position that puts the viewport's top edge at y.
    /// </summary>
    private float GetScrollTopPosition(float y) {
        float position = (1f / (mapScrollRect.content.rect.height - mapScrollRect.viewport.rect.height)) * 
            (y - mapScrollRect.viewport.rect.height);

        if(position < 0f) {
            position = 0f;
        } else if(position > 1f) {
            position = 1f;
        }

        return position;
    }

    /// <summary>
    /// Normalized position that puts the viewport's bottom edge at y.
    /// </summary>
    private float GetScrollBottomPosition(float y) {
        float position = (1f / (mapScrollRect.content.rect.height - mapScrollRect.viewport.rect.height)) * y;

        if(position < 0f) {
            position = 0f;
        } else if(position > 1f) {
            position = 1f;
        }

        return position;
    }

    /// <summary>
    /// Cancels any fling still moving the scroll rect.
    /// </summary>
    public void StopScroll() {
        mapScrollRect.StopMovement();
    }

    /// <summary>
    /// An eased scroll: each frame covers 2 × deltaTime of the remaining distance, about 3.3% at 60
    /// fps. It stops once within ±0.001 of the target.
    /// </summary>
    private IEnumerator ScrollTo(float targetScrollPosition) {
        float speed = 2f;
        while(true) {
            mapScrollRect.verticalNormalizedPosition = Mathf.Lerp(mapScrollRect.verticalNormalizedPosition, targetScrollPosition, speed * Time.deltaTime);

            if(mapScrollRect.verticalNormalizedPosition > targetScrollPosition - 0.001f && mapScrollRect.verticalNormalizedPosition < targetScrollPosition + 0.001f) {
                break;
            }

            yield return null;
        }
    }
}
