/*
 * Receives request results: NetComp with reply data, OnNetError with only the type.
 */
using TORLATIA.Net.JsonBase;

public interface NetListener {
	void NetComp(int type, Json data);
	void OnNetError(int type);
}
