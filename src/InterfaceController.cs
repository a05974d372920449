/*
 * Runs the game's menu screens as one scene component, reached through a static instance that is
 * found lazily. It shows and hides panels with animator triggers, fills text labels from the
 * shared PlayerData, and passes button clicks on to GameController, AdsController,
 * TimedRewardsInterface and the Play Games connection. Panels change through OpenMenu and the
 * CloseMenuCR coroutines, which read layer 0's current state hash so an open or close already
 * under way is not triggered again. Handlers that change coins write PlayerData, save it through
 * PlayerDataManager and refresh the coin labels with UpdateCoins. Actions that need sign-in go
 * through CheckConnected, which holds a callback in OnSignIn until the connected event fires.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections;
using System;
using System.Collections.Generic;

public class InterfaceController : MonoBehaviour
{
	/// <summary>
	/// Cached on first use of the instance getter; the scene is expected to hold one such
	/// component.
	/// </summary>
	private static InterfaceController _instance;
	
	/// <summary>
	/// Full-path hashes of the panel animators' layer 0 states, compared with fullPathHash; a
	/// panel's animator must use these exact state names, or every open and close call will fire
	/// its trigger again.
	/// </summary>
	protected static int openState = Animator.StringToHash("Base Layer.Open");
	protected static int idleState = Animator.StringToHash("Base Layer.Idle");
	protected static int closeState = Animator.StringToHash("Base Layer.Close");
	
	[Header("FX")]
	public CoinShower coinShower;
	
	[Header("Main")]
	public GameObject panelMenu;
	public Text txtHighScore;
	public Text txtGamesPlayed;
	public Text txtCoins;
	public GameObject giftNotification;
	public Button btnVideo;
	
	[Header("Characters")]
    public GameObject panelCharacter;
    public ScrollRect scrollRectCharacter;
    public Text characterName;
    public Text characterCoins;
    public Button btnBuyCharacter;
    public Material materialGray;
	
	[Header("Settings")]
	public GameObject panelSettings;
	public Button btnLoad;
	public Text txtSign;
	public Image imgMute;
	public Sprite sprMuteOn;
	public Sprite sprMuteOff;
	
	[Header("Quit")]
	public GameObject panelQuit;
	
	[Header("InGame")]
	public GameObject panelInGame;
	public Text inGameCoins;
	public Text inGameHighScore;
	
	[Header("Continue")]
	public Button btnContinueVideo;
	public GameObject panelContinue;
	public Button btnContinueCoins;
	public Text txtContinueCoins;
	
	[Header("Free Gift")]
	public GameObject panelFreeGiftWait;
	public GameObject panelFreeGift;
	public Text freeGiftTime;
	public Text txtFreeGiftNextGift;
	public Text txtFreeGiftCoins;
	public Text txtFreeGiftPlayerCoins;
	
	[Header("Buy Character")]
	public GameObject panelBuyCharacter;
	public GameObject panelTree;
	public Button btnWinAnotherPrize;
	public Text txtNewCharacter;
	public Text txtWinCharacterName;
	public Transform panelWinCharacterParent;
	public ParticleSystem leafParticle;
	public GameObject rays;
	/// <summary>
	/// Taps on the tree since the buy panel was last opened; OnClickBuyCharacter and
	/// OnClickCharacterWinAnother reset it to zero.
	/// </summary>
	private int buyTimesPressed = 0;

	[Header("Tutorial")]
	public GameObject panelTutorial;
	
	[Header("Sign In")]
	public GameObject panelSignIn;
	/// <summary>
	/// Callback held by CheckConnected while the sign-in panel is up; ActionPlayerConnected runs it
	/// once and clears it, and OnClickCloseSignIn drops it.
	/// </summary>
	private Action OnSignIn;
	/// <summary>
	/// True once the character carousel has been built; a tree draw sets it back to false so the
	/// next visit rebuilds the lock and gray state.
	/// </summary>
	private bool charactersLoaded;
	
	public static InterfaceController instance
	{
		get
		{
			// FindObjectOfType runs only while the cache is null, so after the first hit later
			// reads cost nothing.
			if(_instance == null)
			{
				_instance = FindObjectOfType<InterfaceController>();
			}
			
			return _instance;
		}
	}
	
	private PlayerData playerData
	{
		get
		{
			// Read through the manager on every access, so a PlayerData replaced by an online load
			// is picked up without re-binding.
			return PlayerDataManager.instance.playerData;			
		}
	}
	
	void Awake()
	{
		// Subscriptions are made in Awake, so these singletons must already be reachable when this
		// component wakes.
		GameController.instance.OnPlayerInitialized += OnPlayerInitialized;
		TimedRewardsInterface.instance.OnCanClaim += OnCanClaim;
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
		GooglePlayConnection.ActionPlayerConnected += ActionPlayerConnected;
		GooglePlayConnection.ActionPlayerDisconnected += ActionPlayerDisconnected;
		
		// Covers the case where player data finished loading before this subscription existed; the
		// labels are filled at once instead of waiting for the event.
		if(playerData.isLoaded)
		{
			OnPlayerInitialized();
		}

		AdsController.instance.OnVideoAvailable += OnVideoAvailable;
		StartCoroutine(CheckVideo());
	}
	
	//Just to avoid ready anim trigger
	IEnumerator CheckVideo()
	{
		yield return new WaitForEndOfFrame();
		AdsController.instance.checkReady = true;
	}
	
	/// <summary>
	/// Detaches from the static connection events, which would otherwise keep calling into a
	/// destroyed component.
	/// </summary>
	void OnDestroy()
	{
		GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
		GooglePlayConnection.ActionPlayerConnected -= ActionPlayerConnected;
		GooglePlayConnection.ActionPlayerDisconnected -= ActionPlayerDisconnected;
		AdsController.instance.OnVideoAvailable -= OnVideoAvailable;
	}
	
	void Update()
	{
		// Escape swaps the main menu for the quit panel unless the quit panel is already showing.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(!panelQuit.activeSelf)
			{
				CloseMenu(panelMenu);
				OpenMenu(panelQuit);
			}
		}

		// On the same Escape press, if the continue panel is up, the game-over coroutine and sound
		// are stopped and the current scene is reloaded.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (panelContinue.activeSelf) {
				GameController.instance.StopCoroutine ("GameOverCR");
				SoundManager.StopSFX ();
				Application.LoadLevel (Application.loadedLevel);

			}
		}
	}
	
	private void OnPlayerInitialized()
	{
		UpdateHighScore();
		UpdateCoins();
		TimedRewardsInterface.instance.UpdateTimer();

		// Shows the gift badge right away when a reward is already claimable at start-up, since
		// OnCanClaim may not fire for a state that already holds.
		if(TimedRewardsInterface.instance.canClaim)
			OnCanClaim();

	}

	public void CheckConnected(Action OnConnected)
	{
		// When not connected, the action is parked and the sign-in panel opens; it runs later from
		// ActionPlayerConnected. When connected, it runs at once.
		if(GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
		{
			OnSignIn = OnConnected;
			OpenMenu(panelSignIn);
		}
		else
		{
			OnConnected.Invoke();
		}
	}
	
	public void ShowTutorial(bool show)
	{
		if(show)
		{
			OpenMenu(panelTutorial);
			// Requires a CanvasGroup on the tutorial panel; its alpha is forced to fully visible
			// every time the panel is shown.
			panelTutorial.GetComponent<CanvasGroup>().alpha = 1;
		}
		else
		{
			CloseMenu(panelTutorial);
		}
	}

	private void OnCanClaim()
	{
		giftNotification.SetActive(true);
	}

	public void UpdateHighScore()
	{
		// The score and games-played labels on the menu and in game are refreshed together so they
		// never show different values.
		inGameHighScore.text = playerData.highScore.ToString();
		txtHighScore.text = playerData.highScore.ToString();
		txtGamesPlayed.text = playerData.timesPlayed.ToString();
	}

	public void UpdateCoins()
	{
		inGameCoins.text = playerData.coins.ToString();
		txtCoins.text = playerData.coins.ToString();
		characterCoins.text = playerData.coins.ToString();
	}
	
	public void CoinShower()
	{
		coinShower.Spawn();
	}

	protected void CloseMenu(GameObject menu)
	{
		StartCoroutine(CloseMenuCR(menu));
	}

	/// <summary>
	/// Runs the close to completion, including its clip length, before opening the next panel; a
	/// null menuClose skips straight to the open.
	/// </summary>
	protected IEnumerator CloseMenuCR(GameObject menuClose, GameObject menuOpen)
	{
		if(menuClose != null)
		{
			yield return StartCoroutine(CloseMenuCR(menuClose));
		}

		OpenMenu(menuOpen);
	}

	protected IEnumerator CloseMenuCR(GameObject menu)
	{
		if(menu != null)
		{
			// Panels already inactive are left as they are, so closing an unseen panel costs
			// nothing.
			if(menu.activeInHierarchy)
			{
				var animator = menu.GetComponent<Animator>();
				
				if(animator != null)
				{
					var state = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;

					// The trigger is not set again while the close state is already playing, so a
					// second close does not queue a second run of the clip.
					if(state != closeState)
					{
						animator.SetTrigger("close");
					}

					// Waiting one frame lets the animator enter the close state, so the length
					// read next is that clip's length and not the previous state's.
					yield return new WaitForEndOfFrame();
					yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
					menu.SetActive(false);
				}
				else
				{
					// Panels without an Animator are hidden at once.
					menu.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Opens the panel, keeps it up for delay seconds, then closes it through CloseMenuCR, acting
	/// as a timed popup; it also logs an analytics snapshot.
	/// </summary>
	protected void OpenMenu(GameObject menu, float delay)
	{
		Analytics.CustomEvent("OpenMenu", new Dictionary<string, object>
		   {
			{ "name", menu != null ? menu.name : "null"},
			{ "total_characters", playerData.characters.Count },
			{ "total_charactersBought", playerData.charactersBought.Count },
			{ "coins", playerData.coins },
			{ "highScore", playerData.highScore },
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
			{ "score", GameController.instance.score },
		});

		StartCoroutine(OpenMenuCR(menu, delay));
	}

	private IEnumerator OpenMenuCR(GameObject menu, float delay)
	{
		if(menu != null)
		{
			menu.SetActive(true);
			var animator = menu.GetComponent<Animator>();

			if(animator != null)
			{
				var state = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
				
				// Unlike the plain OpenMenu, this also skips the trigger when the panel is already
				// idle after opening.
				if(state != openState && state != idleState)
				{
					animator.SetTrigger("open");
				}
			}

			yield return new WaitForSeconds(delay);
			yield return StartCoroutine(CloseMenuCR(menu));
		}
	}
	
	protected void OpenMenu(GameObject menu)
	{
		if(menu != null)
		{
			// The object is activated before its Animator is read, because an inactive object's
			// animator does not report a running state.
			menu.SetActive(true);
			var animator = menu.GetComponent<Animator>();

			if(animator != null)
			{
				var state = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;

				// Skipped when the panel already sits in the open state, so repeated calls do not
				// restart the animation.
				if(state != openState)
				{
					animator.SetTrigger("open");
				}
			}
		}
	}
	
	public void ShowContinue()
	{
		Analytics.CustomEvent("ShowContinue", new Dictionary<string, object>
		   {
			{ "coins", playerData.coins },
			{ "highScore", playerData.highScore },
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
			{ "score", GameController.instance.score },
		});

		OpenMenu(panelContinue);
		// Continue price rises by 10 with each continue already used: timesContinue 0 gives 10
		// coins, 2 gives 30; OnClickContinueCoins deducts the same amount.
		int coins = (GameController.instance.timesContinue + 1) * 10;
		// The coin button is disabled when the balance is below the price, which keeps the
		// deduction from running into a negative balance through this screen.
		btnContinueCoins.interactable = playerData.coins >= coins;
		txtContinueCoins.text = "-" + coins.ToString();
	}
	
	//CALLED BY CHARACTER SELECTOR
	public void SelectCharacter(Character character)
	{
		characterName.text = character.name;
	}

	public void ChooseCharacter(Character character)
	{
		Analytics.CustomEvent("ChooseCharacter", new Dictionary<string, object>
		   {
			{ "name", character.name },
			{ "total_characters", playerData.characters.Count },
			{ "total_charactersBought", playerData.charactersBought.Count },
			{ "coins", playerData.coins },
		});

		// The selection is saved before the game starts, so it persists even if the run is cut
		// short.
		playerData.selectedCharacter = character.id;
		PlayerDataManager.instance.Save(playerData);
		
		CloseMenu(panelCharacter);
		OpenMenu(panelInGame);
		GameController.instance.StartGame();

	}
	
	private void UpdateSettingsMute()
	{
		// The mute state is read from storage, so the icon follows the saved value rather than the
		// sound system.
		bool mute = PlayerData.IsMute();
		
		if(mute){
			imgMute.sprite = sprMuteOn;
		}
		else{
			imgMute.sprite = sprMuteOff;
		}
	}

	public void AddCoins()
	{
		// Needs an Animator on the in-game panel; it only plays the pickup effect, and the label
		// is changed by UpdateCoins.
		panelInGame.GetComponent<Animator>().SetTrigger("coinpickup");
	}

	private void UpdateSettingsSign()
	{
		if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
		{
			txtSign.text = "SIGN OUT";
			// Loading from the cloud is offered only while signed in.
			btnLoad.gameObject.SetActive(true);
		}
		else
		{
			btnLoad.gameObject.SetActive(false);
			txtSign.text = "SIGN IN";
		}
	}
	
	private IEnumerator ClickLoadCR()
	{
		// Waits for the online load to finish so the labels below show the loaded values.
		yield return StartCoroutine(PlayerDataManager.instance.LoadOnline());
		
		UpdateHighScore();
		UpdateCoins();
	}
	
	public void OnCharacterClick()
	{
		CloseMenu(panelMenu);
		OpenMenu(panelCharacter);
		
		// Buying needs 100 coins, the same price OnClickTree charges per draw.
		btnBuyCharacter.interactable = playerData.coins >= 100;

		// The carousel is built only once per load state: old entries are destroyed and one clone
		// of each character from CharacterSelectionController is added under the scroll content.
		if(!charactersLoaded)
		{
			foreach(Transform transform in scrollRectCharacter.content.transform)
			{
				Destroy(transform.gameObject);
			}

			for(int i = 0; i < CharacterSelectionController.instance.characters.Length; i++)
			{
				Character character = CharacterSelectionController.instance.characters[i];
				Character clone = Instantiate(character);

				clone.transform.SetParent(scrollRectCharacter.content.transform);
				clone.transform.localPosition = Vector3.zero;
				clone.transform.localScale = Vector3.one;
			}

			charactersLoaded = true;
			// Lock and selection state is applied only after a rebuild, in the coroutine below.
			StartCoroutine(ClickCharacterCR());
		}
	}
	
	private IEnumerator ClickCharacterCR()
	{
		// Destroyed objects stay in the hierarchy until the frame ends, so the grid is walked only
		// after this wait.
		yield return new WaitForFixedUpdate();
		
		var scrollSnap = scrollRectCharacter.GetComponent<UIScrollRectSnap>();

		List<int> playerCharacters = playerData.characters;
		int selected = 0;
		
		Character selectedCharacter = CharacterSelectionController.instance.GetSelectedCharacter();
		
		int i = 0;
		
		foreach(Transform child in scrollSnap.gridLayoutGroup.transform)
		{
			var character = child.GetComponent<Character>();
			
			// Owned characters are unlocked and marked selected when their id matches the current
			// choice; the rest are grayed and made unclickable.
			if(playerCharacters.Contains(character.id))
			{
				character.locked = false;
				character.selected = selectedCharacter != null && selectedCharacter.id == character.id;
			}
			else
			{
				character.locked = true;
				character.uiMesh.GetComponent<Renderer>().material = materialGray;
				character.GetComponent<Button>().interactable = false;
			}
			
			// i counts grid children in order, so the selected character's child position becomes
			// the snap index; with no selection the carousel starts at 0.
			if(character.selected)
			{
				selected = i;
				// The selected entry is drawn at 1.3 times scale and all others at half scale.
				character.transform.localScale = Vector3.one * 1.3f;
			}
			else
			{
				character.transform.localScale = Vector3.one * 0.5f;
			}
			
			i++;
		}

		scrollSnap.index = selected;
		scrollSnap.Initialize();
	}
	
	public void OnPlayClick()
	{
		Analytics.CustomEvent("OnPlayClick", new Dictionary<string, object>
		   {
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession},
		});

		UpdateHighScore();
		UpdateCoins();
		
		CloseMenu(panelMenu);
		OpenMenu(panelInGame);
		GameController.instance.StartGame();
	}
	
	public void OnVideoClick()
	{
		Analytics.CustomEvent("OnVideoClick", new Dictionary<string, object>
		   {
			{ "coins", playerData.coins },
			{ "highScore", playerData.highScore },
			{ "score", GameController.instance.score },
		});

		// On a watched video the rewarded coins are added, saved and shown, then the coin shower
		// runs; when the callback reports false, the restart path runs instead.
		AdsController.instance.ShowRewardedVideo((bool show) =>
        {
            if (show)
            {
                
				playerData.AddCoins(GameController.rewardedCoins);
				PlayerDataManager.instance.Save(playerData);
				UpdateCoins();

				StartCoroutine(OnClickEarnCoinsCR());
						
            }
            else
            {
				OnClickContinueRestart();
			}
		});
	}
	
	private IEnumerator OnClickEarnCoinsCR()
	{
		// Spawning is delayed one frame, after the coin labels have been refreshed.
		yield return new WaitForEndOfFrame();
		coinShower.Spawn();
	}
	
	public void OnGiftClick()
	{		
		Analytics.CustomEvent("OnGiftClick", new Dictionary<string, object>
		   {
			{ "total_characters", playerData.characters.Count },
			{ "total_charactersBought", playerData.charactersBought.Count },
			{ "coins", playerData.coins },
			{ "timesPlayed", playerData.timesPlayed },
		});

		// The timer is refreshed first so canClaim reflects the current time when choosing between
		// the gift panel and the wait panel.
		TimedRewardsInterface.instance.UpdateTimer();
		CloseMenu(panelMenu);

		if(TimedRewardsInterface.instance.canClaim)
		{
			OpenMenu(panelFreeGift);
		}
		else
		{
			freeGiftTime.text = TimedRewardsInterface.instance.GetTimeString();
			OpenMenu(panelFreeGiftWait);
		}
	}
	
	public void OnClickOpenGift()
	{
		// The count is raised before the check below, so the very first claim sees 1.
		playerData.giftsClaimed++;	
		TimedRewardsInterface.instance.Claim();
		giftNotification.SetActive(false);
		
		// Range(1, 11) on ints excludes 11, so the prize is 30 plus 10 to 100, giving 40 to 130
		// coins in steps of 10; a roll of 4 gives 70.
		int prizeCoins = 30 + UnityEngine.Random.Range(1, 11) * 10;

		// The first gift ever claimed always pays 120, whatever was rolled.
		if(playerData.giftsClaimed == 1)
		{
			prizeCoins = 120;
		}
		
		Analytics.CustomEvent("OnClickOpenGift", new Dictionary<string, object>
		   {
			{ "gifsClaimed", playerData.giftsClaimed },
			{ "prize", prizeCoins },
			{ "coins", playerData.coins },
		});

		playerData.AddCoins(prizeCoins);
		PlayerDataManager.instance.Save(playerData);
		UpdateCoins();
		
		// Read after Claim, so the text shows the wait until the next gift.
		txtFreeGiftNextGift.text = "FREE GIFT IN " + TimedRewardsInterface.instance.GetTimeString();
		txtFreeGiftCoins.text = prizeCoins.ToString();
		txtFreeGiftPlayerCoins.text = playerData.coins.ToString();
		panelFreeGift.GetComponent<Animator>().SetTrigger("win");
	}

	public void OnLeaderboardClick()
	{
		// The leaderboard opens only after a connection exists; otherwise the sign-in panel takes
		// over and the call runs after connecting.
		CheckConnected(() => {
			SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoardById(GameController.LB_TOP_SCORES);
		});

		Analytics.CustomEvent("OnLeaderboardClick", new Dictionary<string, object>
		   {
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
		});
	}

	public void OnAchievementClick()
	{
		CheckConnected(() => {
			SA_Singleton<GooglePlayManager>.instance.ShowAchievementsUI();
		});

		Analytics.CustomEvent("OnAchievementClick", new Dictionary<string, object>
		   {
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
		});
	}
	
	public void OnSettingsClick()
	{
		Analytics.CustomEvent("OnSettingsClick", new Dictionary<string, object>
		   {
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
		});

		CloseMenu(panelMenu);
		OpenMenu(panelSettings);

		// The mute icon and sign button text are refreshed each time settings open, since either
		// can change while the panel is hidden.
		UpdateSettingsMute();
		UpdateSettingsSign();
	}
	
	public void OnShareClick()
	{
		Analytics.CustomEvent("OnShareClick", new Dictionary<string, object>
		   {
			{ "highScore", playerData.highScore },
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
			{ "score", GameController.instance.score },
		});

		Share.instance.CallShare(GameController.instance.score, playerData.highScore);
	}
	
	public void OnMoreGamesClick()
	{
		Analytics.CustomEvent("OnMoreGamesClick", new Dictionary<string, object>
		   {
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
		});

		AdsController.instance.ShowMoreGames();
	}
	
	public void OnRateClick()
	{
		Analytics.CustomEvent("OnRateClick", new Dictionary<string, object>
		   {
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
		});

		Application.OpenURL("https://play.google.com/store/apps/details?id=com.lanlerex.fruitsquare");
	}
	
	public void OnCharacterBackClick()
	{
		CloseMenu(panelCharacter);
		OpenMenu(panelMenu);
	}
	
	public void OnClickMute()
	{
		bool mute = PlayerData.IsMute();
		
		// The new state is applied to the sound system and to storage together, so the two do not
		// drift apart.
		SoundManager.Mute(!mute);
		PlayerData.SetMute(!mute);
		UpdateSettingsMute();
	}
	
	public void OnClickSign()
	{
		if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
		{
			// The label is updated right after asking to disconnect, without waiting for the
			// disconnect event.
			SA_Singleton<GooglePlayConnection>.instance.disconnect();
			UpdateSettingsSign();
		}
		else
		{
			// The empty callback means only the sign-in panel is shown; after connecting,
			// ActionPlayerConnected just closes it.
			CheckConnected(() => {
			});
		}
	}
	
	public void OnClickCloseSettings()
	{
		CloseMenu(panelSettings);
		OpenMenu(panelMenu);
	}
	
	public void OnClickQuit()
	{
		Analytics.CustomEvent("OnClickQuit", new Dictionary<string, object>
		   {
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
		});

		Application.Quit();
	}
	
	public void OnClickCloseQuit()
	{
		OpenMenu(panelMenu);
		CloseMenu(panelQuit);
	}

	public void OnClickContinueVideo()
	{
		Analytics.CustomEvent("OnClickContinueVideo", new Dictionary<string, object>
		   {
			{ "coins", playerData.coins },
			{ "highScore", playerData.highScore },
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
			{ "score", GameController.instance.score },
			{ "timesContinue", GameController.instance.timesContinue },
		});

		// GameController's GameOverCR coroutine is stopped before the video plays.
		GameController.instance.StopCoroutine("GameOverCR");

		AdsController.instance.ShowRewardedVideo((bool show) =>
		{
			if(show)
			{
				GameController.instance.Continue();
				// The panel is hidden directly rather than through CloseMenu, so no close
				// animation plays.
				panelContinue.SetActive(false);
			}
			else
			{
				OnClickContinueRestart();
			}
		});
	}

	public void OnClickContinueCoins()
	{
		Analytics.CustomEvent("OnClickContinueCoins", new Dictionary<string, object>
		   {
			{ "coins", playerData.coins },
			{ "highScore", playerData.highScore },
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
			{ "score", GameController.instance.score },
			{ "timesContinue", GameController.instance.timesContinue },
		});

		// Same price as ShowContinue: with timesContinue 1 this deducts 20 coins.
		playerData.AddCoins(-(10 * (GameController.instance.timesContinue + 1)));
		GameController.instance.StopCoroutine("GameOverCR");
		UpdateCoins();
		PlayerDataManager.instance.Save(playerData);
		GameController.instance.Continue();
		panelContinue.SetActive(false);
	}

	public void OnClickContinueRestart()
	{
		Analytics.CustomEvent("OnClickContinueRestart", new Dictionary<string, object>
		   {
			{ "coins", playerData.coins },
			{ "highScore", playerData.highScore },
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
			{ "score", GameController.instance.score },
			{ "timesContinue", GameController.instance.timesContinue },
		});

		Debug.Log("Restart");
		// Restart is handed to GameController; this handler only hides the continue panel.
		GameController.instance.Restart();
		panelContinue.SetActive(false);
	}

	public void OnClickContinueQuit()
	{
		Analytics.CustomEvent("OnClickContinueQuit", new Dictionary<string, object>
		   {
			{ "coins", playerData.coins },
			{ "highScore", playerData.highScore },
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
			{ "score", GameController.instance.score },
			{ "timesContinue", GameController.instance.timesContinue },
		});

		// Both game panels close and no other menu is opened from here.
		CloseMenu(panelInGame);
		CloseMenu(panelContinue);
	}
	
	public void OnClickCrossyGames()
	{
		Analytics.CustomEvent("OnClickCrossyGames", new Dictionary<string, object>
		   {
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
		});

		Application.OpenURL("https://play.google.com/store/apps/details?id=com.lanlerex.crossygames");
	}
	
	public void OnClickSanjiQuest()
	{
		Analytics.CustomEvent("OnClickSanjiQuest", new Dictionary<string, object>
		   {
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
		});

		Application.OpenURL("https://play.google.com/store/apps/details?id=com.lanlerex.sanjiquest");
	}

	public void OnClickCloseFreeGiftWait()
	{
		Analytics.CustomEvent("OnClickCloseFreeGiftWait", new Dictionary<string, object>
		   {
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
		});

		CloseMenu(panelFreeGiftWait);
		OpenMenu(panelMenu);
	}
	
	public void OnClickBuyCharacter()
	{
		Analytics.CustomEvent("OnClickBuyCharacter", new Dictionary<string, object>
		   {
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
		});

		// Starting at zero means the next draw needs four fresh taps.
		buyTimesPressed = 0;
		CloseMenu(panelCharacter);
		OpenMenu(panelBuyCharacter);
	}
	
	public void OnClickTree()
	{
		buyTimesPressed++;
		leafParticle.Play();
		panelBuyCharacter.GetComponent<Animator>().SetTrigger("nudge");
		SoundManager.PlaySFX("treeHit");
		
		// The draw happens on the fourth tap and on every tap after that while 100 coins are left.
		// Taps 1–3 only play the nudge effects.
		if(buyTimesPressed >= 4 && playerData.coins >= 100)
		{
			Analytics.CustomEvent("OnClickTree", new Dictionary<string, object>
		   {
			{ "coins", playerData.coins },
		});

			panelBuyCharacter.GetComponent<Animator>().SetTrigger("win");
			
			// 100 coins are taken before the prize is chosen; the prize can be one already owned.
			playerData.AddCoins(-100);
			UpdateCoins();

			Character prize = CharacterSelectionController.instance.GetRandomCharacter();
			// A new character becomes the selected one right away, and the badge and rays show
			// only in that case.
			bool isNewCharacter = !playerData.characters.Contains(prize.id);

			if(isNewCharacter)
			{
				playerData.selectedCharacter = prize.id;
			}
			txtNewCharacter.gameObject.SetActive(isNewCharacter);
			rays.SetActive(isNewCharacter);
			
			// Another draw is offered only if at least 100 coins remain after this one.
			btnWinAnotherPrize.interactable = playerData.coins >= 100;
			txtWinCharacterName.text = prize.name;
			
			// The previous prize model is removed so only the current one is shown.
			foreach(Transform transform in panelWinCharacterParent)
			{
				Destroy(transform.gameObject);
			}
			
			var clone = Instantiate(prize.uiMesh);
			clone.transform.SetParent(panelWinCharacterParent);
			clone.transform.localPosition = Vector3.zero;
			// The mesh is scaled by 120 so it shows at a readable size under the UI parent.
			clone.transform.localScale = Vector3.one * 120;
			
			// The character is added to the owned list and the data saved after the coins were
			// already taken.
			playerData.AddCharacter(prize.id);
			UpdateCoins();
			PlayerDataManager.instance.Save(playerData);
			
			charactersLoaded = false;
		}
	}
	
	public void OnClickCharacterWinBack()
	{
		Analytics.CustomEvent("OnClickCharacterWinBack", new Dictionary<string, object>
		   {
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
		});

		CloseMenu(panelBuyCharacter);
		OpenMenu(panelMenu);
	}
	
	public void OnClickCharacterWinAnother()
	{
		Analytics.CustomEvent("OnClickCharacterWinAnother", new Dictionary<string, object>
		   {
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
		});

		buyTimesPressed = 0;
		// Reopens the buy panel without closing it first, so the tree can be tapped again for a
		// new draw.
		OpenMenu(panelBuyCharacter);
	}
	
	public void OnClickCloseFreeGift()
	{
		Analytics.CustomEvent("OnClickCloseFreeGift", new Dictionary<string, object>
		   {
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
		});

		CloseMenu(panelFreeGift);
		OpenMenu(panelMenu);
	}
	
	public void OnClickPlayBuyCharacter()
	{
		Analytics.CustomEvent("OnClickPlayBuyCharacter", new Dictionary<string, object>
		   {
			{ "timesPlayed", playerData.timesPlayed },
			{ "timesPlayedSession", playerData.timesPlayedSession },
		});

		CloseMenu(panelBuyCharacter);
		OpenMenu(panelInGame);
		GameController.instance.StartGame();
	}
	
	public void OnClickLoad()
	{
		StartCoroutine(ClickLoadCR());
	}
	
	public void OnClickCloseSignIn()
	{
		// Clearing the callback keeps a later, unrelated connection from running an action the
		// player has backed out of.
		OnSignIn = null;
		CloseMenu(panelSignIn);
	}
	
	public void OnClickSignIn()
	{
		GooglePlayConnection.instance.connect();
	}
	
	private void ActionConnectionResultReceived (GooglePlayConnectionResult result) {
		if(result.IsSuccess) {
			Debug.Log("Success: "  +result.code);
			// On success only the settings sign label is refreshed; pending actions run from
			// ActionPlayerConnected.
			UpdateSettingsSign();
		} else {
			Debug.Log("Connection failed with code: "  +result.code);
		}
	}
	
	private void ActionPlayerDisconnected () {
		Debug.Log("Disconnected..");
		// Only the in-memory flag is cleared; nothing is saved here.
		playerData.isGooglePlay = false;
	}
	
	private void ActionPlayerConnected () {
		Debug.Log("Connected..");
		
		// A parked action runs once and is cleared before the sign-in panel closes, so a reconnect
		// does not run it again.
		if(OnSignIn != null)
		{
			OnSignIn.Invoke();
			OnSignIn = null;
			CloseMenu(panelSignIn);
		}
		
		playerData.isGooglePlay = true;
	}
	
	private void OnVideoAvailable(bool isAvailable)
	{
		// Without an available ad the main video button is disabled and the continue-by-video
		// button is hidden entirely.
		btnVideo.interactable = isAvailable;
		btnContinueVideo.gameObject.SetActive(isAvailable);
	}
}
