using UnityEngine;


/// <summary>
/// Friend Data
/// </summary>
public class FriendData<Template> where Template :
    MonoBehaviour
{
    private string userKey;
    private string name;
    private string characterCode;
    private double sendDate;
    private string imageUrl;
    private string priId;

    /// <summary>
    /// Construct.
    /// </summary>
    public FriendData()
    {

    }

    /// <summary>
    /// Set friend data.
    /// </summary>
    /// <param name="k">user key</param>
    /// <param name="n">nickname</param>
    /// <param name="c">character code</param>
    /// <param name="s">seconds until a heart can be sent again</param>
    /// <param name="i">image url</param>
    /// <param name="p">platform id</param>
    public void SetFriendData(string k, string n, string c, double s, string i, string p)
    {
        userKey = k;
        name = n;
        characterCode = c;
        sendDate = s;
        imageUrl = i;
        priId = p;
    }

    public void SetChallengeData(string k, string n, string c)
    {
        userKey = k;
        name = n;
        characterCode = c;
    }

    public string GetUserKey()
    {
        return userKey;
    }

    public string GetName()
    {
        return name;
    }

    public string GetCharacterCode()
    {
        return characterCode;
    }

    public double GetSendDate()
    {
        return sendDate;
    }

    public string GetPriId()
    {
        return priId;
    }
}
