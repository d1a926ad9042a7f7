/*
 * Loads saved audio, expert-mode and quality settings from PlayerPrefs on start, pushes them into
 * the audio sources and UI controls, and writes each later change back through the setter methods.
 * Start seeds defaults on first launch before reading, so the reads that follow find stored
 * values. Each setter applies its value at runtime and stores it under its key.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsController : MonoBehaviour {
	public const string MusicVolumeKey = "MusicVolume";
	public const string SfxVolumeKey = "SfxVolume";
	public const string FirstLaunchKey = "SettingsControllerFirstLaunch";
	public const string ExpertModeKey = "ExpertMode";
	public const string QualityKey = "UniversalQualityLevel";
  
	public MainMenuAudioController AudioController;
	public Slider MusicSlider;
	public Slider SfxSlider;
	public TwoImageToggle ExpertModeSwitch;
	public StringSelector QualitySelector;

  	private void Start() {
    	// GetInt returns 0 when the key is absent, so a first launch triggers this default
    	// seeding; the flag is then set to 1 so it runs only once.
    	if (PlayerPrefs.GetInt(FirstLaunchKey) == 0) {
      		PlayerPrefs.SetInt(FirstLaunchKey, 1);
      		PlayerPrefs.SetFloat (MusicVolumeKey, 1f);
      		PlayerPrefs.SetFloat(SfxVolumeKey, 0.5f);
      		PlayerPrefs.SetInt(QualityKey, 0);
    	}
    
    	AudioController.music.volume = PlayerPrefs.GetFloat(MusicVolumeKey);
    	AudioController.select.volume = PlayerPrefs.GetFloat(SfxVolumeKey);
    
	    MusicSlider.value = AudioController.music.volume;
	    SfxSlider.value = AudioController.select.volume;

	    // The no-listener setters keep restoring saved values from invoking the controls' change
	    // listeners.
	    ExpertModeSwitch.SetIsOnWithoutInvokingListeners(PlayerPrefs.GetInt(ExpertModeKey) == 1);
	    QualitySelector.SetSelectedItemNoListeners(PlayerPrefs.GetInt(QualityKey));
	    QualitySelector.DefaultOptionIndex = PlayerPrefs.GetInt(QualityKey);
	    SetQuality(PlayerPrefs.GetInt(QualityKey));
  	}

  	public void SetMusicVolume(float volume) {
    	AudioController.music.volume = volume;
    	PlayerPrefs.SetFloat (MusicVolumeKey, volume);
  	}

  	public void SetSfxVolume(float volume) {
    	AudioController.select.volume = volume;
    	PlayerPrefs.SetFloat(SfxVolumeKey, volume);
  	}

  	public void SetExpertMode (bool enabled) {
    	PlayerPrefs.SetInt (ExpertModeKey, enabled ? 1 : 0);

		GameSceneController.True3D = enabled;
  	}

  	public void OnOpenSettingsMenu () {
	    ExpertModeSwitch.SetIsOn(PlayerPrefs.GetInt(ExpertModeKey) == 1);
  	}

	public void SetQuality(int index) {
		QualitySettings.SetQualityLevel (index, true);

		AdjustScreenResolution (index);

		PlayerPrefs.SetInt (QualityKey, index);
	}

  	public void AdjustScreenResolution(int index) {
    	float width = 800f;
    	// Keeps the current aspect ratio: a 1080x1920 screen gives a ratio of about 1.778, so
    	// index 1 yields 1200x2133.
    	float ratio = (float) Screen.height / Screen.width;
    
	    // Indexes outside 0 to 2 keep the 800 default.
	    switch (index) {
	      	case 0: width = 800f; break;
	      	case 1: width = 1200f; break;
	      	case 2: width = 1920f; break;
	    }
    
	    float height = ratio * width;
		
	    Screen.SetResolution((int) width, (int) height, true);
	}
}
