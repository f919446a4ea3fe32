// Stand-in for FMOD's FMOD.ATTRIBUTES_3D: where a sound is in the world; kept, not used for any mixing.
namespace FMOD
{
    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
        public VECTOR forward;
        public VECTOR up;
    }
}
