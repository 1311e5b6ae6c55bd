using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Sale Product Data
/// </summary>
public class SaleProductData<Template> where Template :
    MonoBehaviour
{
    /// <summary>
    /// Shop data type.
    /// </summary>
    private int type;

    /// <summary>
    /// Product code.
    /// </summary>
    private string code;

    /// <summary>
    /// Pay type which is real money code or virtual currency code.
    /// </summary>
    private string payCode;

	/// <summary>
	/// Virtual currency amount.
	/// </summary>
	private int amount;

    /// <summary>
    /// Product price.
    /// </summary>
    private int price;

	/// <summary>
	/// Contruct.
	/// </summary>
	public SaleProductData()
	{

	}

    /// <summary>
    /// Set product info.
    /// </summary>
    /// <param name="t">type</param>
    /// <param name="c">code</param>
    /// <param name="pc">payCode</param>
    /// <param name="p">price</param>
    /// <param name="a">amount</param>
    public void SetProductInfo(int t, string c, string pc, int p, int a)
    {
        type = t;
        code = c;
        payCode = pc;
        // The parameter order is price then amount, the reverse of the field order above; swapping
        // them at a call site still compiles, since both are int.
        price = p;
        amount = a;
    }

    /// <summary>
    /// Get shopdata type.
    /// </summary>
    /// <returns>type</returns>
    public int GetType()
    {
        // This method hides object.GetType(); called through a reference typed as object, it
        // returns the runtime Type instead of this int.
        return type;
    }

    /// <summary>
    /// Get product code.
    /// </summary>
    /// <returns>code</returns>
	public string GetCode()
	{
        return code;
	}

    /// <summary>
    /// Get Amount.
    /// </summary>
    /// <returns>amount</returns>
    public int GetAmount()
    {
        return amount;
    }

    /// <summary>
    /// Get price.
    /// </summary>
    /// <returns>price</returns>
    public int GetPrice()
    {
        return price;
    }
}
