using core;

namespace audio
{
    /// <summary>
    /// Takes the volumes from the saved AudioConfig, read anew on every call so that changes to the
    /// settings apply as soon as a player refreshes its volume. Without a game or a loaded save,
    /// everything is at full volume.
    /// </summary>
    public class CurrentAudioMasterDefault : CurrentAudioMaster
    {
        public override float GetVolume(Category category)
        {
            CurrentAudioMaster.AudioConfig config = GetSavedConfig() ?? new CurrentAudioMaster.AudioConfig();
            double categoryVolume;
            switch (category)
            {
                case Category.Music:
                    categoryVolume = config.MasterVolume_Music;
                    break;
                case Category.Voice:
                    categoryVolume = config.MasterVolume_Voice;
                    break;
                default:
                    categoryVolume = config.MasterVolume_Sfx;
                    break;
            }
            // The overall volume scales each category, e.g. 0.5 overall and 0.5 music give 0.25.
            return (float)(config.MasterVolume_All * categoryVolume);
        }

        private static CurrentAudioMaster.AudioConfig GetSavedConfig()
        {
            IGame game = Game.Instance;
            // A destroyed game object still referenced as the instance counts as no game.
            if (game == null || (game is UnityEngine.Object && (UnityEngine.Object)game == null))
            {
                return null;
            }
            shared.Save save = game.Save;
            if (save == null || save.saveData == null)
            {
                return null;
            }
            return save.saveData.AudioConfig;
        }
    }
}
