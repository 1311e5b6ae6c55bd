using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Ranker Data
/// </summary>
public class RankerData<Template> where Template :
    MonoBehaviour
{
    /// <summary>
    /// User key.
    /// </summary>
    private string userKey;

    /// <summary>
    /// Nickname.
    /// </summary>
    private string name;

    /// <summary>
    /// Character code.
    /// </summary>
    private string characterCode;

    /// <summary>
    /// Score.
    /// </summary>
    private string score;

    /// <summary>
    /// Ranking.
    /// </summary>
    private string rank;


    /// <summary>
    /// Construct.
    /// </summary>
    public RankerData()
    {

    }

    /// <summary>
    /// Set ranker data.
    /// </summary>
    /// <param name="k">user key</param>
    /// <param name="n">nickname</param>
    /// <param name="c">character code</param>
    /// <param name="s">score</param>
    /// <param name="r">ranking</param>
    public void SetRankerData(string k, string n, string c, string s, string r)
    {
        // All five values are replaced on each call; a null argument is stored as null.
        userKey = k;
        name = n;
        characterCode = c;
        // Score and rank are kept as strings, so comparing them orders text, not numbers: "9"
        // sorts after "10". Convert them to numbers before any numeric comparison.
        score = s;
        rank = r;
    }

    /// <summary>
    /// Get user key.
    /// </summary>
    /// <returns>user key</returns>
    public string GetUserKey()
    {
        // Returns null until SetRankerData has been called.
        return userKey;
    }

    /// <summary>
    /// Get nickname.
    /// </summary>
    /// <returns>nickname</returns>
    public string GetName()
    {
        return name;
    }

    /// <summary>
    /// Get character code.
    /// </summary>
    /// <returns>character code</returns>
    public string GetCharacterCode()
    {
        return characterCode;
    }

    /// <summary>
    /// Get score.
    /// </summary>
    /// <returns>score</returns>
    public string GetScore()
    {
        return score;
    }

    /// <summary>
    /// Get ranking.
    /// </summary>
    /// <returns>ranking</returns>
    public string GetRank()
    {
        return rank;
    }
}
