using player;

namespace shared.initialize
{
    /// <summary>
    /// A component that sets itself up for a player when its owner hands it the profile.
    /// </summary>
    public interface IInitializeWithPlayerProfile
    {
        void Initialize(PlayerProfile playerProfile);
    }
}
