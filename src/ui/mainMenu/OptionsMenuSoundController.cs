/*
 * Binds four volume sliders to the saved audio config and plays samples so the player hears each
 * change. Initialize gives each slider a label key, a getter and a change handler, prepares the
 * sample players, and wires each slider's selectable. Each handler writes its value into the
 * config and refreshes the matching sample's volume.
 */
using core;
using UnityEngine;
using audio;

namespace ui.mainMenu
{
    public class OptionsMenuSoundController : MonoBehaviour
    {
        [SerializeField]
        private SetupSlider volumeMaster;
        [SerializeField]
        private SetupSlider volumeSfx;
        [SerializeField]
        private SetupSlider volumeMusic;
        [SerializeField]
        private SetupSlider volumeVoice;
        [SerializeField, Tooltip("In order of SFX-Music-Voice, these audio clips will play when the player hits A on the corresponding volume slider. Music should be the menu BG music.")]
        private AudioPlayer[] sampleAudioPlayers;

        private CurrentAudioMaster.AudioConfig audioConfig;

        public void Initialize()
        {
            this.audioConfig = Game.Instance.Save.saveData.AudioConfig;
            volumeMaster.Initialize("Options_VolumeMaster", () => (float)audioConfig.MasterVolume_All, OnSliderValueChanged_master);
            volumeSfx.Initialize("Options_VolumeSfx", () => (float)audioConfig.MasterVolume_Sfx, OnSliderValueChanged_sfx);
            volumeMusic.Initialize("Options_VolumeMusic", () => (float)audioConfig.MasterVolume_Music, OnSliderValueChanged_music);
            volumeVoice.Initialize("Options_VolumeVoice", () => (float)audioConfig.MasterVolume_Voice, OnSliderValueChanged_voice);
            for (int sampleIndex = 0; sampleIndex < sampleAudioPlayers.Length; ++sampleIndex)
            {
                sampleAudioPlayers[sampleIndex].Initialize();
            }

            InitializeSelectable(volumeMaster);
            InitializeSelectable(volumeSfx);
            InitializeSelectable(volumeMusic);
            InitializeSelectable(volumeVoice);
        }

        private void OnSliderValueChanged_master(double value)
        {
            // Master affects every category, so every sample refreshes and plays.
            audioConfig.MasterVolume_All = value;
			for (int sampleIndex = 0; sampleIndex < sampleAudioPlayers.Length; ++sampleIndex)
            {
                sampleAudioPlayers[sampleIndex].ForceVolumeRefresh();
                sampleAudioPlayers[sampleIndex].PlayIfNotAlready();
            }
        }

		private void OnSliderValueChanged_sfx(double value)
		{
			audioConfig.MasterVolume_Sfx = value;
			sampleAudioPlayers[0].ForceVolumeRefresh();
            sampleAudioPlayers[0].PlayIfNotAlready();
        }
		
		private void OnSliderValueChanged_music(double value)
		{
			audioConfig.MasterVolume_Music = value;
			// The music sample is only refreshed, not started.
			sampleAudioPlayers[1].ForceVolumeRefresh();
        }
		
		private void OnSliderValueChanged_voice(double value)
		{
			audioConfig.MasterVolume_Voice = value;
			sampleAudioPlayers[2].ForceVolumeRefresh();
			sampleAudioPlayers[2].PlayIfNotAlready();
        }

        private static void InitializeSelectable(SetupSlider slider)
        {
            // Pressing reactivates the pressing cursor. The two cursor callbacks enable the slider
            // for that cursor's player and disable it again.
            var selectable = slider.GetComponentInChildren<SelectableCallback>();
            selectable.Initialize((sb, cursor, addl) => { cursor.gameObject.SetActive(true); }, (cursor) => slider.EnableSlider(cursor.playerIndex), (cursor) => slider.DisableSlider());
        }
    }
}
