using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Next Map Data
/// </summary>
public class NextMapData<Template> where Template :
    MonoBehaviour
{
    /// <summary>
    /// Map id.
    /// </summary>
    private string ID;

    /// <summary>
    /// Coin price.
    /// </summary>
    private int coinPrice;

    /// <summary>
    /// Emerald price.
    /// </summary>
    private int emeraldPrice;

    /// <summary>
    /// Next map index.
    /// </summary>
    private int index;

    /// <summary>
    /// Construct.
    /// </summary>
    public NextMapData()
    {

    }

    /// <summary>
    /// Set next map data.
    /// </summary>
    /// <param name="id">map id</param>
    /// <param name="coin">coin price</param>
    /// <param name="emerald">emerald price</param>
    /// <param name="idx">next map index</param>
    public void SetNextMapInfo(string id, int coin, int emerald, int idx)
    {
        // Values are stored as given with no range check, so a zero or negative price passes
        // through unchanged.
        ID = id;
        coinPrice = coin;
        emeraldPrice = emerald;
        index = idx;
    }

    /// <summary>
    /// Get coin price.
    /// </summary>
    /// <returns>coin price</returns>
    public int GetCoinPrice()
    {
        // Returns 0 until SetNextMapInfo has been called, since int fields start at 0.
        return coinPrice;
    }

    /// <summary>
    /// Get emerald price.
    /// </summary>
    /// <returns>emerald price</returns>
    public int GetEmeraldPrice()
    {
        return emeraldPrice;
    }

    /// <summary>
    /// Get next map index.
    /// </summary>
    /// <returns>next map index</returns>
    public int GetNextMapIndex()
    {
        // idx is a plain number; nothing here checks that it names an existing map.
        return index;
    }
}
