/*
 * Activity marker component whose methods all have empty bodies, so showing activity only
 * activates its GameObject.
 */
using UnityEngine;

class ScoreActivity : MonoBehaviour
{
    void Awake()
    {
    }

    public void Init(LeaderboardData.Score score)
    {
    }

    public void SetFOVScale(float scale)
    {
    }

}
