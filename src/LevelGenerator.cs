/*
 * Builds an endless horizontal track from prefab pieces and recolours its three material layers
 * over time. StartGame fills a per-level table of difficulty weights and calls Restart. Restart
 * sets a random palette, clears the container, creates six pieces for levels -2 to 3 and places
 * the player at level 0. Each AddLevel call drops the oldest piece, shifts the window and creates
 * one more ahead. Every 3 or 4 levels it starts a colour change, which FixedUpdate blends over six
 * seconds through the gradients that ChangeColor builds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LevelGenerator : MonoBehaviour
{

    /// <summary>
    /// Selects which material and gradient pair ChangeColor rewrites.
    /// </summary>
    public enum EnvironmentType
    {
        FOREGROUND,
        BACKGROUND_1,
        BACKGROUND_2
    }

    /// <summary>
    /// Probability, compared against Random.value, that a piece past level 0 gets a coin.
    /// </summary>
    private const float COINS_CHANCE = 0.3f;
    /// <summary>
    /// Seconds a colour blend takes, since FixedUpdate adds deltaTime / COLOR_DURATION to colorTime
    /// on each step.
    /// </summary>
    private const float COLOR_DURATION = 6f;

    public LevelPiece levelPieceBase;
    /// <summary>
    /// Pools that GenerateLevelPiece draws from when the weighted pick returns difficulty 0, 1 or
    /// 2.
    /// </summary>
    public LevelPiece[] levelPiecesEasy;
    public LevelPiece[] levelPiecesMedium;
    public LevelPiece[] levelPiecesHard;

    /// <summary>
    /// Horizontal spacing between pieces: piece n sits at local x = n * levelWidth, so level -2 is
    /// at -40 with the default of 20.
    /// </summary>
    public float levelWidth = 20;
    public float cameraDistance = 10;

    /// <summary>
    /// Parallel palettes: one random index picks the foreground and both background colours
    /// together, so colorsBg1 and colorsBg2 need at least as many entries as colorsFg.
    /// </summary>
    public Color[] colorsFg;
    public Color[] colorsBg1;
    public Color[] colorsBg2;

    public Material materialFg;
    public Material materialBg1;
    public Material materialBg2;

    public PlayerController player;
    public Transform levelContainer;

    public GameObject coinPrefab;
    public GameObject panelScorePrefab;

    /// <summary>
    /// Sliding window of live pieces, oldest first; Restart fills it with levels -2 to 3, so index
    /// 2 holds the player's current piece.
    /// </summary>
    private LevelPiece[] levelPieces = new LevelPiece[6];
    /// <summary>
    /// Prefab picked last time, excluded from the next draw; List.Remove matches it through
    /// LevelPiece.Equals, that is by id.
    /// </summary>
    private LevelPiece lastLevel;

    /// <summary>
    /// Maps level index 0 to 65 to a randomizer over difficulty keys 0 (easy), 1 (medium) and 2
    /// (hard).
    /// </summary>
    private Dictionary<int, WeightedRandomizer<int>> levelsWeight;
    /// <summary>
    /// Level number at which AddLevel starts the next palette change.
    /// </summary>
    private int nextLevelColor;

    private Gradient gradientFg;
    private Gradient gradientBg1;
    private Gradient gradientBg2;

    /// <summary>
    /// isChangeColor gates FixedUpdate, colorTime accumulates progress, and colorEval is the
    /// clamped gradient position.
    /// </summary>
    private bool isChangeColor;
    private float colorEval;
    private float colorTime;

    /// <summary>
    /// Read through the PlayerDataManager singleton on every access, so each generated piece sees
    /// the current data.
    /// </summary>
    private PlayerData playerData
    {
        get
        {
            return UnitySingleton<PlayerDataManager>.instance.playerData;
        }
    }

    private static LevelGenerator _instance;

    /// <summary>
    /// Finds the scene's LevelGenerator on first use and caches it; LevelPiece reaches the coin and
    /// panel prefabs through this.
    /// </summary>
    public static LevelGenerator instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<LevelGenerator>();
            }
            return _instance;
        }
    }

    private void FixedUpdate()
    {
        if (isChangeColor)
        {
            // Each fixed step of 0.02 adds about 0.0033, so a blend spans about 300 steps.
            colorTime +=  Time.deltaTime / COLOR_DURATION;
            colorEval = Mathf.Lerp(0, 1, colorTime);

            // The flag stays on until colorTime reaches 1, after the last step has set the end
            // colours; Lerp clamps colorEval at 1.
            if (colorTime >= 1)
            {
                isChangeColor = false;
            }

            // Null checks cover layers whose gradient ChangeColor has never built.
            if (gradientFg != null)
            {
                materialFg.color = gradientFg.Evaluate(colorEval);
            }

            if (gradientBg1 != null)
            {
                materialBg1.color = gradientBg1.Evaluate(colorEval);
            }

            if (gradientBg2 != null)
            {
                materialBg2.color = gradientBg2.Evaluate(colorEval);
            }
        }
    }

    /// <summary>
    /// Blends one layer from its current material colour to newColor and restarts the shared timer.
    /// Because all layers share colorTime, a call made mid-blend also sends the other layers'
    /// gradients back to their start colours.
    /// </summary>
    public void ChangeColor(Color newColor, EnvironmentType type)
    {
        switch (type)
        {
            case EnvironmentType.FOREGROUND:
                ChangeColor(materialFg.color, newColor, ref gradientFg);
                break;
            case EnvironmentType.BACKGROUND_1:
                ChangeColor(materialBg1.color, newColor, ref gradientBg1);
                break;
            case EnvironmentType.BACKGROUND_2:
                ChangeColor(materialBg2.color, newColor, ref gradientBg2);
                break;
        }
        isChangeColor = true;
        colorEval = 0f;
        colorTime = 0f;
    }

    /// <summary>
    /// Replaces gradient with a two-key blend from oldColor at 0 to newColor at 1, fully opaque at
    /// both ends.
    /// </summary>
    public void ChangeColor(Color oldColor, Color newColor, ref Gradient gradient)
    {
        gradient = new Gradient();

        GradientColorKey[] colorKeys = new GradientColorKey[2];
        GradientAlphaKey[] alphaKeys = new GradientAlphaKey[2];

        colorKeys[0].color = oldColor;
        colorKeys[0].time = 0;

        colorKeys[1].color = newColor;
        colorKeys[1].time = 1;

        alphaKeys[0].alpha = 1;
        alphaKeys[0].time = 0;
        alphaKeys[1].alpha = 1;
        alphaKeys[1].time = 1;

        gradient.SetKeys(colorKeys, alphaKeys);
    }

    /// <summary>
    /// The weight table must exist before Restart, because GenerateLevelPiece reads it.
    /// </summary>
    public void StartGame()
    {
        player = UnitySingleton<GameController>.instance.player;
        levelContainer.gameObject.SetActive(true);
        InitializeLevelsWeight();
        Restart();
    }

    /// <summary>
    /// Each row's three weights sum to 100. Ranges must not overlap, because Dictionary.Add throws
    /// on a repeated level. Levels above 65 reuse the last row.
    /// </summary>
    private void InitializeLevelsWeight()
    {
        levelsWeight = new Dictionary<int, WeightedRandomizer<int>>();
        InitializeLevelWeight(0, 5, 100, 0, 0);
        InitializeLevelWeight(6, 10, 80, 20, 0);
        InitializeLevelWeight(11, 15, 60, 40, 0);
        InitializeLevelWeight(16, 20, 40, 60, 0);
        InitializeLevelWeight(21, 25, 20, 80, 0);
        InitializeLevelWeight(26, 30, 20, 70, 10);
        InitializeLevelWeight(31, 35, 20, 60, 20);
        InitializeLevelWeight(36, 40, 20, 50, 30);
        InitializeLevelWeight(41, 45, 20, 40, 40);
        InitializeLevelWeight(46, 50, 20, 30, 50);
        InitializeLevelWeight(51, 55, 20, 20, 60);
        InitializeLevelWeight(56, 60, 10, 20, 70);
        InitializeLevelWeight(61, 65, 10, 10, 80);
    }

    /// <summary>
    /// Adds one randomizer per level from initialLvl through finalLvl inclusive, keyed 0, 1 and 2
    /// for easy, medium and hard.
    /// </summary>
    private void InitializeLevelWeight(int initialLvl, int finalLvl, int easyWeight, int normalWeight, int hardWeight)
    {
        for (var i = initialLvl; i <= finalLvl; i++)
        {
            var dict = new Dictionary<int, int>();
            dict.Add(0, easyWeight);
            dict.Add(1, normalWeight);
            dict.Add(2, hardWeight);
            levelsWeight.Add(i, new WeightedRandomizer<int>(dict));
        }
    }

    public void Restart()
    {

        // Integer Random.Range excludes the maximum, so every palette index can come up.
        var colorIndex = Random.Range(0, colorsFg.Length);
        materialFg.color = colorsFg[colorIndex];
        materialBg1.color = colorsBg1[colorIndex];
        materialBg2.color = colorsBg2[colorIndex];
        isChangeColor = false;

        // Destroy takes effect at the end of the frame, so the old pieces stay in the hierarchy
        // briefly alongside the new ones.
        foreach (Transform child in levelContainer.transform)
        {
            Destroy(child.gameObject);
        }

        // Index i holds level i - 2, so levels -2 to 0 use the base piece and get no coins.
        for (var i = 0; i < levelPieces.Length; i++)
        {
            levelPieces[i] = GenerateLevelPiece(i - 2);
        }

        instance.player.Restart(levelPieces[2].waypoint.position);

        // Resets the colour schedule so the first palette change lands on level 3 or 4.
        nextLevelColor = 0;
        UpdateNextLevelColor();

    }
    private void UpdateNextLevelColor()
    {
        // Integer Random.Range excludes 5, so the gap is 3 or 4 levels.
        nextLevelColor += Random.Range(3, 5);
    }

    public void RestartFromWaypoint()
    {
        instance.player.Restart(levelPieces[2].waypoint.position);
    }

    /// <summary>
    /// Called with the level just reached. With consecutive calls, index 3 before the shift is that
    /// level's piece, and its score panel animates. Afterwards the window covers level - 2 to level
    /// + 3; for example, AddLevel(1) drops -2 and generates 4.
    /// </summary>
    public void AddLevel(int level, bool isHighScore)
    {
        Destroy(levelPieces[0].gameObject);
        levelPieces[3].AnimateScore();
        if (isHighScore)
        {
            levelPieces[3].AnimateHighScore();
        }

        for (var i = 0; i < levelPieces.Length - 1; i++)
        {
            levelPieces[i] = levelPieces[i + 1];
        }

        levelPieces[levelPieces.Length - 1] = GenerateLevelPiece(level + 3);

        // When the scheduled level is reached, starts a blend to a new palette and schedules the
        // next change 3 or 4 levels later.
        if (level == nextLevelColor)
        {
            RandomizeColors();
            UpdateNextLevelColor();
        }
    }

    /// <summary>
    /// Picks a palette and then one of the 3! = 6 ways to assign its three colours to the
    /// foreground and the two background layers, so layers can swap roles.
    /// </summary>
    private void RandomizeColors()
    {
        var colorIndex = Random.Range(0, colorsFg.Length);
        var colorFrom = colorsFg[colorIndex];
        var colorBg1From = colorsBg1[colorIndex];
        var colorBg2From = colorsBg2[colorIndex];

        var colorTo = Color.white;
        var colorBg1 = Color.white;
        var colorBg2 = Color.white;

        var permutation = Random.Range(0, 6);
        switch (permutation)
        {
            case 0:
                colorTo = colorFrom;
                colorBg1 = colorBg1From;
                colorBg2 = colorBg2From;
                break;
            case 1:
                colorTo = colorFrom;
                colorBg1 = colorBg2From;
                colorBg2 = colorBg1From;
                break;
            case 2:
                colorTo = colorBg1From;
                colorBg1 = colorFrom;
                colorBg2 = colorBg2From;
                break;
            case 3:
                colorTo = colorBg1From;
                colorBg1 = colorBg2From;
                colorBg2 = colorFrom;
                break;
            case 4:
                colorTo = colorBg2From;
                colorBg1 = colorFrom;
                colorBg2 = colorBg1From;
                break;
            case 5:
                colorTo = colorBg2From;
                colorBg1 = colorBg1From;
                colorBg2 = colorFrom;
                break;
        }

        ChangeColor(colorTo, LevelGenerator.EnvironmentType.FOREGROUND);
        ChangeColor(colorBg1, LevelGenerator.EnvironmentType.BACKGROUND_1);
        ChangeColor(colorBg2, LevelGenerator.EnvironmentType.BACKGROUND_2);
    }

    /// <summary>
    /// Looks up a piece by the name GenerateLevelPiece gives it and returns null when no child has
    /// that name.
    /// </summary>
    private GameObject GetLevelPiece(int nLevelPiece)
    {
        var levelTransform = levelContainer.Find("LevelPiece_" + nLevelPiece);

        return levelTransform != null ? levelTransform.gameObject : null;
    }

    private LevelPiece GenerateLevelPiece(int nLevelPiece)
    {
        // Clamps the weight row: levels at or below 0 use row 0 and levels past the table use the
        // last row, so level 70 becomes 65.
        var weightLevel = nLevelPiece;
        if (weightLevel > levelsWeight.Count - 1)
        {
            weightLevel = levelsWeight.Count - 1;
        }

        if (nLevelPiece <= 0)
        {
            weightLevel = 0;
        }

        LevelPiece levelPiece = null;
        // The draw happens even for levels at or below 0, so lastLevel is updated there although
        // the base piece is used instead.
        var difficulty = levelsWeight[weightLevel].TakeOne();
        List<LevelPiece> levelPieces = null;
        switch (difficulty)
        {
            case 0:
                levelPieces = levelPiecesEasy.ToList();
                break;
            case 1:
                levelPieces = levelPiecesMedium.ToList();
                break;
            case 2:
                levelPieces = levelPiecesHard.ToList();
                break;
        }

        // ToList works on a copy, so removing lastLevel leaves the inspector arrays untouched.
        if (lastLevel != null)
        {
            levelPieces.Remove(lastLevel);
        }

        levelPiece = levelPieces[Random.Range(0, levelPieces.Count)];
        lastLevel = levelPiece;

        if (weightLevel <= 0)
        {
            levelPiece = levelPieceBase;
        }
        // Coins only appear beyond level 0, with probability COINS_CHANCE.
        var createCoins = weightLevel > 0 && Random.value <= COINS_CHANCE;
        var levelObject = Instantiate<GameObject>(levelPiece.gameObject);

        levelObject.SetActive(true);
        // Parenting to levelContainer lets Restart's clearing loop remove the piece and makes the
        // x placement relative to the container.
        levelObject.transform.parent = levelContainer;
        // The name lets GetLevelPiece find this piece by level number.
        levelObject.name = "LevelPiece_" + nLevelPiece;
        levelObject.MoveLocalXTo(nLevelPiece * levelWidth);

        var levelPieceScript = levelObject.GetComponent<LevelPiece>();

        // Marks the piece whose level equals the stored high score; a stored score of 0 marks
        // nothing.
        var isHighScore = playerData.highScore > 0 && playerData.highScore == nLevelPiece;
        var friendName = string.Empty;
        // TryGetValue leaves friendName null when no friend has this level; Initialize treats null
        // and empty alike.
        if (playerData.friendsScore != null)
        {
            playerData.friendsScore.TryGetValue(nLevelPiece, out friendName);
        }

        levelPieceScript.Initialize(nLevelPiece, isHighScore, createCoins, friendName);

        return levelPieceScript;
    }
}
