using UnityEngine;


/// <summary>
/// Notice / Event Data
/// </summary>
public class EventData<Template> where Template :
    MonoBehaviour
{
    private bool isPopup;
    private string url;
    private string type;
    private string recKey;

    /// <summary>
    /// Construct.
    /// </summary>
    public EventData()
    {

    }

    public void SetEventData(bool p, string u, string t, string r)
    {
        isPopup = p;
        url = u;
        type = t;
        recKey = r;
    }

    /// <summary>
    /// Get banner image url.
    /// </summary>
    public string GetUrl()
    {
        return url;
    }

    public string GetRecKey()
    {
        return recKey;
    }
}
