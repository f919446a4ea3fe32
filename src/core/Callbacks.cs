using UnityEngine;

namespace core
{
    /// <summary>
    /// The game's callback signatures: V returns nothing, B a bool, U or T a type argument; the
    /// rest names what is passed (Int, Ints: two ints, GO: a GameObject, T: a type argument).
    /// </summary>
    public static class Callbacks
    {
        public delegate void Void();
        public delegate void VoidT<T>(T arg);
        public delegate void VInt(int value);
        public delegate void VInts(int first, int second);
        public delegate void VFloat(float value);
        public delegate void VDouble(double value);
        public delegate void VBool(bool value);
        public delegate void VGO(GameObject gameObject);
        public delegate bool BGO(GameObject gameObject);
        public delegate float Float();
        public delegate bool Bool();
        public delegate T TVoid<T>();
        public delegate bool BoolT<T>(T arg);
        public delegate U URetT<U, T>(T arg);
    }
}
