using UnityEngine;
using TORLATIA.Net.JsonBase;

// Reads the stage files of the map data bundle (the same files GameScene plays).
public class MapLoader : Singleton<MapLoader> {

	// missions of a stage: [{type, goal}]
	public JsonArray GetStageMission(int stageIdx) {
		AssetBundle bundle = AssetBundleManager.GetAssetBundle(Context.ASSET_BUNDLE_GAME_MAP_DATA);
		TextAsset mapText = bundle.LoadAsset("stage_" + stageIdx) as TextAsset;
		JsonObject json = (JsonObject)JsonParser.Parse(mapText.text);
		return (JsonArray)json.Get("mission");
	}
}
