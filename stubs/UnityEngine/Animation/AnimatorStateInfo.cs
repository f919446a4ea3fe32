// Stand-in for Unity's UnityEngine.AnimatorStateInfo: the state an Animator layer was asked to play and how far into it it is.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly int m_ShortNameHash;
        private readonly int m_FullPathHash;
        private readonly float m_NormalizedTime;

        internal AnimatorStateInfo(int shortNameHash, int fullPathHash, float normalizedTime)
        {
            m_ShortNameHash = shortNameHash;
            m_FullPathHash = fullPathHash;
            m_NormalizedTime = normalizedTime;
        }

        /// <summary>Loops done plus the part of the current one (states here last one second).</summary>
        public float normalizedTime
        {
            get { return m_NormalizedTime; }
        }

        /// <summary>True for the state's own name or its "Layer.State" path.</summary>
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_ShortNameHash || hash == m_FullPathHash;
        }
    }
}
