/*
 * Holds one mail as SetMailData stores it, fourteen fields in parameter order; isNew, content,
 * contentSub, from and priId have no getter.
 */
using UnityEngine;


/// <summary>
/// Mail Data
/// </summary>
public class MailData<Template> where Template :
    MonoBehaviour
{
    private string recKey;
    private bool isNew;
    private int type;
    private string title;
    private string content;
    private string contentSub;
    private string url;
    private string from;
    private string userName;
    private double remainTime;
    private int amount;
    private string code;
    private string priId;
    private string attachmentCode;

    /// <summary>
    /// Construct.
    /// </summary>
    public MailData()
    {

    }

    /// <summary>
    /// The arguments are positional and many are strings, so swapping c and cs, or u and ac, stores
    /// them in the wrong fields without any error.
    /// </summary>
    public void SetMailData(string r, bool n, int t, string ti, string c, string cs, string u, string f, string un, double rt, int a, string cd, string p, string ac)
    {
        recKey = r;
        isNew = n;
        type = t;
        title = ti;
        content = c;
        contentSub = cs;
        url = u;
        from = f;
        userName = un;
        remainTime = rt;
        amount = a;
        code = cd;
        priId = p;
        attachmentCode = ac;
    }

    public string GetRecKey()
    {
        return recKey;
    }

    /// <summary>
    /// Get mail type (hides object.GetType, as ShopItemData does).
    /// </summary>
    public new int GetType()
    {
        // The new modifier hides object.GetType only for calls through a MailData reference; a
        // call through an object reference still returns the runtime Type.
        return type;
    }

    public string GetTitle()
    {
        return title;
    }

    /// <summary>
    /// Get content code (the attachment).
    /// </summary>
    public string GetUrl()
    {
        return url;
    }

    public string GetUserName()
    {
        return userName;
    }

    /// <summary>
    /// Get seconds left until the mail expires.
    /// </summary>
    public double GetRemainTime()
    {
        // Returns the stored value, which does not count down on its own.
        return remainTime;
    }

    public int GetAmount()
    {
        return amount;
    }

    public string GetCode()
    {
        return code;
    }

    public string GetAttachmentCode()
    {
        return attachmentCode;
    }
}
