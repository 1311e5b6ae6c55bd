using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Share SDK Data
/// </summary>
public class ShareSDKData<Template> where Template :
    MonoBehaviour
{
    /// <summary>
    /// share type
    /// </summary>
    private string type;

    /// <summary>
    /// share title
    /// </summary>
    private string title;

    /// <summary>
    /// share text
    /// </summary>
    private string text;

    /// <summary>
    /// share link url
    /// </summary>
    private string linkUrl;

    /// <summary>
    /// share image url
    /// </summary>
    private string imageUrl;

    /// <summary>
    /// Construct.
    /// </summary>
    public ShareSDKData()
    {

    }

    /// <summary>
    /// Set share sdk.
    /// </summary>
    /// <param name="ty">share type</param>
    /// <param name="ti">share title</param>
    /// <param name="te">share text</param>
    /// <param name="lu">share link url</param>
    /// <param name="iu">share image url</param>
    public void SetShareSDK(string ty, string ti, string te, string lu, string iu)
    {
        // Each call overwrites all five values; the getters return null until this has run.
        type = ty;
        title = ti;
        text = te;
        // URLs are stored as plain strings with no format check, so an empty or malformed link
        // reaches callers unchanged.
        linkUrl = lu;
        imageUrl = iu;
    }

    /// <summary>
    /// Get share type.
    /// </summary>
    /// <returns>share type</returns>
    public string GetType()
    {
        // This hides object.GetType(); through a reference typed as object the call returns the
        // runtime Type, not the share type string.
        return type;
    }

    /// <summary>
    /// get title.
    /// </summary>
    /// <returns>title</returns>
    public string GetTitle()
    {
        return title;
    }

    /// <summary>
    /// Get  text.
    /// </summary>
    /// <returns>text</returns>
    public string GetText()
    {
        return text;
    }

    /// <summary>
    /// get link url.
    /// </summary>
    /// <returns>link url</returns>
    public string GetLinkUrl()
    {
        return linkUrl;
    }

    /// <summary>
    /// Get image url.
    /// </summary>
    /// <returns>image url</returns>
    public string GetImageUrl()
    {
        return imageUrl;
    }
}
