using UnityEngine;


/// <summary>
/// Cash Product Bonus Data
/// </summary>
public class CashProdRewardData<Template> where Template :
    MonoBehaviour
{
    private string rewardCode;
    private string bonusCode;
    private int amount;

    /// <summary>
    /// Construct.
    /// </summary>
    public CashProdRewardData()
    {

    }

    /// <summary>
    /// Set bonus of a product.
    /// </summary>
    /// <param name="r">product code (emerald_n)</param>
    /// <param name="b">bonus item code</param>
    /// <param name="a">bonus amount</param>
    public void SetCashProdRwd(string r, string b, int a)
    {
        rewardCode = r;
        bonusCode = b;
        amount = a;
    }

    public string GetRewardCode()
    {
        return rewardCode;
    }

    public string GetBonusCode()
    {
        return bonusCode;
    }

    public int GetAmount()
    {
        return amount;
    }
}
