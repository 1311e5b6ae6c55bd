/*
 * Holds loaded asset bundles by key in one static dictionary for the whole run; a repeated key
 * replaces the bundle, and an unknown key gives null.
 */
using UnityEngine;
using System.Collections.Generic;

public static class AssetBundleManager {
	private static Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

	public static void AddAssetBundle(WWW www, string key) {
		bundles[key] = www.assetBundle;
	}

	public static AssetBundle GetAssetBundle(string key) {
		AssetBundle bundle;
		bundles.TryGetValue(key, out bundle);
		return bundle;
	}

	public static bool ContainsAssetBundle(string key) {
		return bundles.ContainsKey(key);
	}
}
