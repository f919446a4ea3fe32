// Stand-in for FMOD's FMOD.RESULT: the result codes that the stand-in's calls give.
namespace FMOD
{
    public enum RESULT
    {
        OK = 0,
        ERR_INVALID_HANDLE,
        ERR_EVENT_NOTFOUND
    }
}
