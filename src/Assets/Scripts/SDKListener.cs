/// <summary>
/// Receives SDK results as a type code and a result string.
/// </summary>
public interface SDKListener {
	void ResSDK(int type, string res);
}
