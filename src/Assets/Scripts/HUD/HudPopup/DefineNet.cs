/// <summary>
/// Item purchase net type, the same number as PROTOCOL.REQ_ITEMPURCHASE.
/// </summary>
public class DefineNet {
	public const int ITEM_PURCHASE = PROTOCOL.REQ_ITEMPURCHASE;
}
