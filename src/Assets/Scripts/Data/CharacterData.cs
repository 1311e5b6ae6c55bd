/*
 * Holds one character: SetBasicInfo stores the base data and SetPersonalInfo the player's copies.
 * Both write scoreAbility, so the later call decides GetScoreAbility, while GetOrigScoreAbility
 * keeps the base value. Description, idx and isOwned have no getter.
 */
using UnityEngine;
using TORLATIA.Net.JsonBase;


/// <summary>
/// Character Data (basic info from the setting file, personal info from the server)
/// </summary>
public class CharacterData<Template> where Template :
    MonoBehaviour
{
    private string name;
    private int starGrade;
    private string description;
    private string code;
    private int idx;
    private int origScoreAbility;
    private JsonObject skill;
    private string state;

    private bool isOwned;
    private int amount;
    private float scoreAbility;

    /// <summary>
    /// Construct.
    /// </summary>
    public CharacterData()
    {

    }

    public void SetBasicInfo(string n, int sg, string d, string c, int i, int sa, JsonObject sk, string st)
    {
        name = n;
        starGrade = sg;
        description = d;
        code = c;
        idx = i;
        origScoreAbility = sa;
        // Starting from the base value means a character never given personal info still reports
        // it: base 10, then personal 12.5, gives GetScoreAbility 12.5 and GetOrigScoreAbility 10.
        scoreAbility = sa;
        skill = sk;
        state = st;
    }

    /// <summary>
    /// A later SetBasicInfo call resets scoreAbility to the base again.
    /// </summary>
    public void SetPersonalInfo(bool o, int a, float sa)
    {
        isOwned = o;
        amount = a;
        scoreAbility = sa;
    }

    public string GetName()
    {
        return name;
    }

    public int GetStarGrade()
    {
        return starGrade;
    }

    public string GetCode()
    {
        return code;
    }

    /// <summary>
    /// "1" means a limited character.
    /// </summary>
    public string GetState()
    {
        return state;
    }

    public JsonObject GetSkill()
    {
        return skill;
    }

    public int GetAmount()
    {
        return amount;
    }

    /// <summary>
    /// Score bonus (%) for the copies owned.
    /// </summary>
    public float GetScoreAbility()
    {
        return scoreAbility;
    }

    public int GetOrigScoreAbility()
    {
        return origScoreAbility;
    }
}
