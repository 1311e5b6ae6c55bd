using System;

using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Mission Data
/// </summary>
public class MissionData<Template> where Template :
    MonoBehaviour
{
    /// <summary>
    /// Mission code.
    /// </summary>
    private string code;

    /// <summary>
    /// Boolean whether is clear.
    /// </summary>
    private bool isClear;

    /// <summary>
    /// Boolean whether get player reward.
    /// </summary>
    private bool getReward;

    /// <summary>
    /// Construct.
    /// </summary>
    public MissionData()
    {

    }

    /// <summary>
    /// Set mission code.
    /// </summary>
    /// <param name="c">code</param>
    public void SetCode(string c)
    {
        code = c;
    }

    /// <summary>
    /// SeT mission info.
    /// </summary>
    /// <param name="c">is clear</param>
    /// <param name="r">is get reward</param>
    public void SetMissionInfo(bool c, bool r)
    {
        // Both flags are set together but stored independently; nothing here stops getReward being
        // true while isClear is false.
        isClear = c;
        getReward = r;
    }

    /// <summary>
    /// Check clear mission.
    /// </summary>
    /// <returns>is clear</returns>
	public bool IsClear()
    {
        // Stays false until SetMissionInfo is called, and code stays null until SetCode is called.
        return isClear;
    }

    /// <summary>
    /// Check if player get reward.
    /// </summary>
    /// <returns>if player get reward</returns>
    public bool IsGetReward()
    {
        return getReward;
    }
}
