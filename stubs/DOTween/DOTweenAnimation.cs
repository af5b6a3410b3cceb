// Stand-in for the DOTween Pro animation component (DG.Tweening.DOTweenAnimation): it animates nothing and counts its restarts.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>An authored tween on a UI object; here it only records how often it was restarted.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        /// <summary>How many times DORestart was called.</summary>
        public int restartCount { get; private set; }

        /// <summary>Plays the animation again from its start (or, with fromHere, from the current state).</summary>
        public void DORestart(bool fromHere = false)
        {
            restartCount++;
        }
    }
}
