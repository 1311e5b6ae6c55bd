using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Map Data
/// </summary>
public class MapData<Template> where Template :
    MonoBehaviour
{

    /// <summary>
    /// Map name.
    /// </summary>
    private string name;

    /// <summary>
    /// Map list index.
    /// </summary>
    private int idx;

    /// <summary>
    /// Node point count.
    /// </summary>
    private int cnt;

    /// <summary>
    /// Node point location x list.
    /// </summary>
    private int[] locationX;

    /// <summary>
    /// Node point location y list.
    /// </summary>
    private int[] locationY;

    /// <summary>
    /// Construct.
    /// </summary>
    public MapData()
    {

    }

    /// <summary>
    /// Set map info.
    /// </summary>
    /// <param name="n">map name</param>
    /// <param name="i">map list index</param>
    /// <param name="c">map node point count</param>
    /// <param name="lx">node point x list</param>
    /// <param name="ly">node point y list</param>
    public void SetMapInfo(string n, int i, int c, int[] lx, int[] ly)
    {
        name = n;
        idx = i;
        // c is stored as given; nothing here compares it with lx.Length or ly.Length, so GetCount
        // can differ from the array sizes.
        cnt = c;
        // The arrays are kept by reference, not copied, so later writes to lx or ly by the caller
        // show up in this map.
        locationX = lx;
        locationY = ly;
    }

    /// <summary>
    /// Get map name.
    /// </summary>
    /// <returns>map name</returns>
    public string GetName()
    {
        return name;
    }

    /// <summary>
    /// Get map index of map list.
    /// </summary>
    /// <returns>map idx</returns>
    public int GetIndex()
    {
        return idx;
    }

    /// <summary>
    /// Get node point count.
    /// </summary>
    /// <returns>map node point count</returns>
    public int GetCount()
    {
        return cnt;
    }

    /// <summary>
    /// Get node point location x list.
    /// </summary>
    /// <returns>map node point location x list.</returns>
    public int[] GetLocationX()
    {
        // Returns the stored array itself; changing its elements changes this map's node
        // positions.
        return locationX;
    }

    /// <summary>
    /// Get node point location y list.
    /// </summary>
    /// <returns>map node point location y list.</returns>
    public int[] GetLocationY()
    {
        return locationY;
    }
}
