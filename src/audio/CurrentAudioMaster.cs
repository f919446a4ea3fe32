namespace audio
{
    /// <summary>
    /// Gives every AudioPlayer the player's volume for its kind of sound. The master made last is
    /// the current one; when none was made, a CurrentAudioMasterDefault is made on first use.
    /// </summary>
    public abstract class CurrentAudioMaster
    {
        /// <summary>
        /// The player's volume settings, saved with the game: each from 0 (silent) to 1.
        /// </summary>
        public class AudioConfig
        {
            public double MasterVolume_All { get; set; } = 1.0;
            public double MasterVolume_Sfx { get; set; } = 1.0;
            public double MasterVolume_Music { get; set; } = 1.0;
            public double MasterVolume_Voice { get; set; } = 1.0;
        }

        /// <summary>
        /// The kind of sound an AudioPlayer plays, which picks the volume setting that applies.
        /// </summary>
        public enum Category
        {
            Sfx,
            Music,
            Voice
        }

        private static CurrentAudioMaster current;

        public static CurrentAudioMaster Current
        {
            get { return current ?? (current = new CurrentAudioMasterDefault()); }
        }

        protected CurrentAudioMaster()
        {
            current = this;
        }

        /// <summary>
        /// From 0 (silent) to 1, the volume that sounds of this category are played at.
        /// </summary>
        public abstract float GetVolume(Category category);
    }
}
