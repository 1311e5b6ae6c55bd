using UnityEngine;

public class SoundManager : Singleton<SoundManager> {
	private bool isMuteBg;
	private bool isMuteEffect;
	private string bgSound;
	private string effectSound;

	public void SoundInit() {
		bool[] setting = LocalDataManager.GetSettingData();
		MuteBgSound(!setting[0]);
		MuteEffectSound(!setting[1]);
	}

	public void MuteBgSound(bool isMute) {
		isMuteBg = isMute;
	}

	public void MuteEffectSound(bool isMute) {
		isMuteEffect = isMute;
	}

	public bool IsMuteBgSound() {
		return isMuteBg;
	}

	public bool IsMuteEffectSound() {
		return isMuteEffect;
	}

	public void PlayBGSound(string clipName) {
		bgSound = clipName;
	}

	public void PlayEffectSound(string clipName) {
		if (!isMuteEffect) {
			effectSound = clipName;
		}
	}

	public void PlayPlayerSound(AudioClip clip) {
		PlayEffectSound(clip.name);
	}

	public string GetBGSound() {
		return isMuteBg ? null : bgSound;
	}

	public string GetEffectSound() {
		return effectSound;
	}
}
