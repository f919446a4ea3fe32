// Stand-in for FMOD's FMOD.VECTOR: a plain 3D vector.
namespace FMOD
{
    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }
}
