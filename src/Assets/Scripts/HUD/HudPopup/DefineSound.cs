/// <summary>
/// Clip name of the basic button click sound, shared as one constant.
/// </summary>
public class DefineSound {
	public const string UI_BUTTON_BASIC = "UI_Click01";
}
