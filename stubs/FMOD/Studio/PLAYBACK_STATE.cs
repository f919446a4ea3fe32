// Stand-in for FMOD's FMOD.Studio.PLAYBACK_STATE: an event of the stand-in is only ever playing or stopped.
namespace FMOD.Studio
{
    public enum PLAYBACK_STATE
    {
        PLAYING,
        STOPPED
    }
}
