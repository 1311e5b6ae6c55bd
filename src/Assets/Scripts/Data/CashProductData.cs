/*
 * Holds one cash product's name, product code, price and amount, set together by SetCashInfo after
 * construction; the name has no getter.
 */
using UnityEngine;


/// <summary>
/// Cash Product Data (emerald packs and the package)
/// </summary>
public class CashProductData<Template> where Template :
    MonoBehaviour
{
    private string name;
    private string prodCode;
    private int price;
    private int amount;

    /// <summary>
    /// Construct.
    /// </summary>
    public CashProductData()
    {

    }

    /// <summary>
    /// Until this is called the codes are null and the numbers zero.
    /// </summary>
    public void SetCashInfo(string n, string p, int pr, int a)
    {
        name = n;
        prodCode = p;
        price = pr;
        amount = a;
    }

    public string GetProdCode()
    {
        return prodCode;
    }

    public int GetPrice()
    {
        return price;
    }

    public int GetAmount()
    {
        return amount;
    }
}
