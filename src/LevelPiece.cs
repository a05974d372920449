/*
 * Sets up one instantiated track piece by attaching a score panel under its Canvas child. The
 * panel shows the level number, a high score marker and a friend's name, and a coin may be dropped
 * near the waypoint. LevelGenerator calls Initialize right after instantiating the piece. The
 * Animate methods rely on the text Initialize has found.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelPiece : MonoBehaviour, IEquatable<LevelPiece>
{
    public int id;
    public int nLevel;
    public Transform waypoint;

    private Canvas canvas;
    private Text txtScore;
    private Text txtHighScore;
    private Text txtFriend;

    public void Initialize(int nLevel, bool isHighscore, bool isCoin, string friendName)
    {
        canvas = transform.Find("Canvas").GetComponent<Canvas>();

        var panelScore = Instantiate<GameObject>(LevelGenerator.instance.panelScorePrefab);

        // SetParent keeps the world transform by default, so local position and scale are reset to
        // place the panel at the canvas origin at unit size.
        panelScore.transform.SetParent(canvas.transform);
        panelScore.transform.localPosition = Vector3.zero;
        panelScore.transform.localScale = Vector3.one;

        txtScore = panelScore.transform.Find("Text Score").GetComponent<Text>();
        txtHighScore = panelScore.transform.Find("Text High Score").GetComponent<Text>();
        txtFriend = panelScore.transform.Find("Text Friend").GetComponent<Text>();

        this.nLevel = nLevel;
        txtHighScore.gameObject.SetActive(isHighscore);
        txtScore.text = nLevel.ToString();

        if (isCoin)
        {
            var coin = Instantiate<GameObject>(LevelGenerator.instance.coinPrefab);
            coin.transform.SetParent(transform);
            // The coin lands within 1.5 units of the waypoint, flattened onto z = 0.
            var offset = UnityEngine.Random.insideUnitSphere * 1.5f;
            var coinPos = waypoint.position + offset;
            coinPos.z = 0;
            coin.transform.position = coinPos;
        }

        if(!string.IsNullOrEmpty(friendName))
        {
            txtFriend.gameObject.SetActive(true);
            txtFriend.text = friendName;
        }
    }

    public void AnimateScore()
    {
        txtHighScore.GetComponentInParent<Animator>().SetTrigger("score");
    }

    public void AnimateHighScore()
    {
        txtHighScore.GetComponentInParent<Animator>().SetTrigger("highscore");
    }

    /// <summary>
    /// Equality uses id alone; List.Remove in LevelGenerator relies on this.
    /// </summary>
    public bool Equals(LevelPiece other)
    {
        return id == other.id;
    }
}
