/*
 * One leaderboard row: LeaderboardScreen fills it through Init and toggles its highlight, and a
 * click sends the row index back to the LeaderboardScreen found among its parents in Start.
 */
using UnityEngine;


class PlayerScoreButton : MonoBehaviour
{
    LeaderboardScreen m_learderboardScreen = null;
    GameObject        m_background = null;
	UILabel           m_nameLabel = null;
	TextMesh           m_textMesh = null;
    UILabel           m_rankLabel = null;
    UILabel           m_scoreLabel = null;

    /// <summary>
    /// -1 until Init gives the row its index.
    /// </summary>
    int m_playerIndex = -1;

	void Awake()
    {
        m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");
		// Both a UILabel and a TextMesh are looked up on NameLabel; Init fills whichever exists.
		m_textMesh = GameObjectUtils.GetChildComponent<TextMesh>(transform, "NameLabel");
        m_rankLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "RankLabel");
        m_scoreLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "ScoreLabel");
        m_background = transform.FindChild("Background").gameObject;

        GameObjectUtils.SetActiveRecursively(m_background, false);
	}


    void Start()
    {
        m_learderboardScreen = GameObjectUtils.FindComponentInParents(transform, typeof(LeaderboardScreen)) as LeaderboardScreen;
    }


    public void Init(int playerIndex, LeaderboardData.Score score, bool isPlayerScore)
    {
        m_playerIndex = playerIndex;
        if(m_nameLabel != null)
        {
            m_nameLabel.text = score.GetPlayerName();
        }
		
		if(m_textMesh != null)
		{
			string playerName = score.GetPlayerName ();
			
			// TextMesh names are cut to 12 characters: a 15-character name keeps its first 12.
			int maxChars = 12;
			
			if(playerName.Length > maxChars)
			{                       
				playerName = playerName.Substring(0, maxChars);
			}
			
			m_textMesh.text = playerName;
		}

        // Rank is zero-based and shown one-based with two digits: rank 0 shows 01, rank 11 shows
        // 12.
        m_rankLabel.text = string.Format("{0:00}", score.GetRank() + 1);
        m_scoreLabel.text = NGUIUtils.GetNiceNumber(score.GetScore());
        // Init clears the highlight; LeaderboardScreen sets it afterwards.
        GameObjectUtils.SetActiveRecursively(m_background, false);

        // Rows that are not the player's own hide their Star child.
        if(!isPlayerScore)
        {
            GameObject star = GameObjectUtils.FindChildGameObject(transform, "Star");
            GameObjectUtils.SetActiveRecursively(star, false);
        }
    }

    public void ToggleBackground(bool toggle)
    {
        GameObjectUtils.SetActiveRecursively(m_background, toggle);
    }

    void OnClick()
    {
        m_learderboardScreen.OnPlayerScoreClicked(m_playerIndex);
    }
}
