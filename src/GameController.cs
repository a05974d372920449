/*
 * Runs a play session: Start cancels pending local notifications, keeps the screen awake,
 * subscribes to Google Play connection results and, while player data is unloaded, starts Connect.
 * Connect loads the data, applies mute, raises OnPlayerInitialized, and then connects and
 * schedules reminders. StartGame spawns the selected character and hands the level to
 * LevelGenerator, while AddScore and AddCoin update the shared PlayerData. GameOver saves and
 * submits, then GameOverCR reloads the scene after four seconds unless Restart stops it first.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets.Utility;
using System.Collections.Generic;

public class GameController : UnitySingleton<GameController>
{
    public const int rewardedCoins = 20;
    public const string LB_TOP_SCORES = "LEADERBOARD_TOP_SCORES_ID";
    public const string ACH_FRUIT_FLYER = "ACHIEVEMENT_FRUIT_FLYER_ID";
    public const string ACH_FRUIT_RUSHER = "ACHIEVEMENT_FRUIT_RUSHER_ID";
    public const string ACH_FRUIT_TARZAN = "ACHIEVEMENT_FRUIT_TARZAN_ID";
    public const string ACH_FRUIT_ASTRONAUT = "ACHIEVEMENT_FRUIT_ASTRONAUT_ID";

    public const string ACH_SEED = "ACHIEVEMENT_SEED_ID";
    public const string ACH_TREE = "ACHIEVEMENT_TREE_ID";
    public const string ACH_FINALLY_A_FRUIT = "ACHIEVEMENT_FINALLY_A_FRUIT_ID";
    public const string ACH_JUICE = "ACHIEVEMENT_JUICE_ID";
    public const string ACH_FRUIT_ECONOMIST = "ACHIEVEMENT_FRUIT_ECONOMIST_ID";
    public const string ACH_FRUIT_MONEY = "ACHIEVEMENT_FRUIT_MONEY_ID";
    public const string ACH_FRUIT_BANK = "ACHIEVEMENT_FRUIT_BANK_ID";
    public const string ACH_FRUIT_GOLD = "ACHIEVEMENT_FRUIT_GOLD_ID";

    /// <summary>
    /// Fetches the manager's current playerData on every access instead of caching it, so it
    /// reflects whatever object the manager holds after Load.
    /// </summary>
    private PlayerData playerData
    {
        get
        {
            return UnitySingleton<PlayerDataManager>.instance.playerData;
        }
    }

    public int score;
    public PlayerController player;
    public delegate void PlayerInitialized();
    /// <summary>
    /// Raised from Connect once player data has been loaded.
    /// </summary>
    public PlayerInitialized OnPlayerInitialized;

    public GameObject background;
    public FollowTarget followTarget;

    public GameObject coinPickFxPrefab;
    public GameObject voxelParticlePrefab;

    #region Unity

    void Start()
    {
        SA_Singleton<AndroidNotificationManager>.instance.CancelAllLocalNotifications();

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;

        // Connect re-checks isLoaded itself after waiting a frame.
        if (!playerData.isLoaded)
        {
            Debug.Log("Trying to connect");
            StartCoroutine(Connect());
        }
    }

    void OnDestroy()
    {
        GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
    }



    #endregion


    public int timesContinue;
    public void StartGame()
    {
        SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById(ACH_SEED, 1);
        SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById(ACH_TREE, 1);
        SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById(ACH_FINALLY_A_FRUIT, 1);
        SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById(ACH_JUICE, 1);

        this.score = 0;

        this.background = GameObject.FindGameObjectWithTag("Background");
        this.followTarget = Camera.main.GetComponent<FollowTarget>();

        // selectedCharacter indexes the characters array, and the spawned prefab must carry a
        // PlayerController.
        this.player = Instantiate(UnitySingleton<CharacterSelectionController>.instance.characters[playerData.selectedCharacter].prefab).GetComponent<PlayerController>();
        this.followTarget.target = this.player.transform;

        LevelGenerator.instance.StartGame();

        this.player.canControl = true;
        this.player.gameObject.SetActive(true);
        this.background.SetActive(false);

        InterfaceController.instance.ShowTutorial(true);
        InterfaceController.instance.UpdateHighScore();

        SoundManager.StopMusicImmediately();
        SoundManager.PlaySFX("dne.Arcade_Racer", true);

        // Restart also increments timesPlayed, so it counts both starts and restarts, while
        // timesContinue counts continues within one run.
        this.playerData.timesPlayed++;
        this.timesContinue = 0;
    }

    public void AddScore()
    {
        this.score++;

        // The check runs before highScore is raised, so it is true only on the point that ties the
        // old record. For example, with a best of 5, reaching 5 plays "highscore", and reaching 6
        // plays "score" and sets the best to 6. With a best of 0, the first point never ties.
        var isHighScore = this.playerData.highScore == this.score;
        if (isHighScore)
        {
            SoundManager.PlaySFX("highscore");
        }
        else
        {
            SoundManager.PlaySFX("score");
        }

        if (this.score > this.playerData.highScore)
        {
            this.playerData.highScore = this.score;
            InterfaceController.instance.UpdateHighScore();
        }

        // The level generator receives the same tie flag.
        LevelGenerator.instance.AddLevel(this.score, isHighScore);
    }

    public void AddCoin()
    {
        playerData.AddCoins(1);
        InterfaceController.instance.AddCoins();
        InterfaceController.instance.UpdateCoins();
    }

    #region Auth


    bool isConnecting = false;
    IEnumerator Connect()
    {
        yield return new WaitForEndOfFrame();

        // This and the connection handler are the only places that clear isConnecting.
        if (Application.isEditor)
            isConnecting = false;

        if (!playerData.isLoaded)
        {
            UnitySingleton<PlayerDataManager>.instance.Load();
            Debug.Log(playerData.ToString());

            // Mute
            var isMute = PlayerData.IsMute();
            SoundManager.Mute(isMute);

            Debug.Log("Load Success! Spawning");
            OnPlayerInitialized();

            // Connects only when the player opted into Google Play and no connection is already
            // up.
            if (playerData.isGooglePlay)
            {
                if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
                {
                    GooglePlayConnection.instance.connect();
                }
            }

            // Delays are in seconds, so the four reminders fall 24, 48, 72 and 168 hours out.
            // Start cancels all pending notifications, so each load schedules a fresh set.
            if (!Application.isEditor)
            {
                SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification("Come Back", "Hey, come back! We miss you.", 24 * 3600);
                SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification("Come Back", "Hey, come back! We miss you.", 48 * 3600);
                SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification("Come Back", "Hey, come back! We miss you.", 72 * 3600);
                SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification("Come Back", "Hey, come back! We miss you.", 168 * 3600);
            }


        }
    }
    #endregion

    public void GameOver()
    {
        if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
        {
            // Submits the stored best rather than this run's score.
            SA_Singleton<GooglePlayManager>.instance.SubmitScoreById(LB_TOP_SCORES, playerData.highScore);
        }

        UnitySingleton<AdsController>.instance.checkReady = true;

        // Data is saved before the continue screen appears, so progress survives the scene reload.
        UnitySingleton<PlayerDataManager>.instance.Save(this.playerData);

        InterfaceController.instance.ShowContinue();
        StartCoroutine(Share.instance.TakeScreenShot(this.player.transform));

        // Started by name so that Restart can cancel it with the string overload of StopCoroutine.
        StartCoroutine("GameOverCR");

    }
    IEnumerator GameOverCR()
    {
        yield return new WaitForSeconds(4f);
        SoundManager.StopSFX();
        // Reloads the current scene, which resets every scene object.
        Application.LoadLevel(Application.loadedLevel);
    }

    public void Continue()
    {
        // The score is kept, and play resumes from the level generator's waypoint.
        this.timesContinue++;
        LevelGenerator.instance.RestartFromWaypoint();
        this.player.canControl = true;
        InterfaceController.instance.ShowTutorial(true);
    }

    public void Restart()
    {
        this.playerData.timesPlayed++;
        this.timesContinue = 0;
        this.score = 0;

        // Stopping GameOverCR prevents the pending scene reload from wiping the restarted run.
        UnitySingleton<GameController>.instance.StopCoroutine("GameOverCR");

        LevelGenerator.instance.Restart();
        this.player.canControl = true;
    }

    void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus)
        {
        }
    }

    #region Handlers
    void ActionConnectionResultReceived(GooglePlayConnectionResult result)
    {
        if (result.IsSuccess)
        {
            Debug.Log("Connected!");

            UnitySingleton<PlayerDataManager>.instance.LoadFriendsScore();
        }
        else
        {
            Debug.Log("Connection failed with code: " + result.code.ToString());
        }

        // While sign-in is still required, isConnecting stays set. Every other result clears it.
        if (result.code == GP_ConnectionResultCode.SIGN_IN_REQUIRED) return;

        isConnecting = false;

    }

    #endregion

}
