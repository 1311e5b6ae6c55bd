using UnityEngine;
using System.Collections.Generic;

// Plays the music on a looping source and the effects on another, both on this object. The clips come from the five
// sound bundles that the title downloads, each looked up by its name and loaded once.
public class SoundManager : Singleton<SoundManager> {
	private static readonly string[] BUNDLES = { Context.ASSET_BUNDLE_SOUND_TITLE, Context.ASSET_BUNDLE_SOUND_GAME, Context.ASSET_BUNDLE_SOUND_RESULT,
		Context.ASSET_BUNDLE_SOUND_MOVINGPLANE, Context.ASSET_BUNDLE_SOUND_EFFECT };

	private AudioSource bgSource;
	private AudioSource effectSource;
	private Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

	void Awake() {
		bgSource = gameObject.AddComponent<AudioSource>();
		bgSource.loop = true;
		effectSource = gameObject.AddComponent<AudioSource>();
	}

	public void SoundInit() {
		bool[] setting = LocalDataManager.GetSettingData();
		MuteBgSound(!setting[0]);
		MuteEffectSound(!setting[1]);
	}

	public void MuteBgSound(bool isMute) {
		bgSource.mute = isMute;
	}

	public void MuteEffectSound(bool isMute) {
		effectSource.mute = isMute;
	}

	public void PlayBGSound(string clipName) {
		AudioClip clip = GetClip(clipName);
		if (clip != null) {
			bgSource.clip = clip;
			bgSource.Play();
		}
	}

	public void PlayEffectSound(string clipName) {
		PlayPlayerSound(GetClip(clipName));
	}

	public void PlayPlayerSound(AudioClip clip) {
		if (clip != null) {
			effectSource.PlayOneShot(clip);
		}
	}

	// null until the bundle that holds it is downloaded
	private AudioClip GetClip(string clipName) {
		AudioClip clip;
		if (clips.TryGetValue(clipName, out clip)) {
			return clip;
		}
		foreach (string name in BUNDLES) {
			AssetBundle bundle = AssetBundleManager.GetAssetBundle(name);
			if (bundle != null && bundle.Contains(clipName)) {
				clip = bundle.LoadAsset(clipName, typeof(AudioClip)) as AudioClip;
				clips[clipName] = clip;
				break;
			}
		}
		return clip;
	}
}
