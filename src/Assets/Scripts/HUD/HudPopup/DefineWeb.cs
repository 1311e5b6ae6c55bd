/// <summary>
/// Item type text for a purchase, shared as one constant.
/// </summary>
public class DefineWeb {
	public const string GAME_ITEM_TYPE_PURCHASE = "ItemPurchase";
}
