using System.Collections.Generic;
using Tests.MinigameFrame;

namespace Tests.Minigames
{
    /// <summary>
    /// What the MindGames, QueasyBake and Smartography scenes add to a minigame scene: frames of a
    /// twentieth of a second, and the ranks Scorer gives to scores.
    /// </summary>
    public abstract class ShortStepMinigameScene : MinigameScene
    {
        public new const float Step = 0.05f;

        protected override float FrameSeconds
        {
            get { return Step; }
        }

        /// <summary>Ranks as Scorer gives them: 1 for the highest; equal values share a rank.</summary>
        protected static int[] Ranks(IList<double> values)
        {
            int[] ranks = new int[values.Count];
            for (int i = 0; i < values.Count; i++)
            {
                ranks[i] = 1;
                for (int j = 0; j < values.Count; j++)
                {
                    if (values[j] > values[i])
                    {
                        ranks[i]++;
                    }
                }
            }
            return ranks;
        }
    }
}
