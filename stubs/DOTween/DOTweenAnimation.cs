// Stand-in for the DOTween Pro animation component (DG.Tweening.DOTweenAnimation): it animates nothing.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>An authored tween on a UI object; here it plays nothing.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        /// <summary>Plays the animation again from its start (or, with fromHere, from the current state).</summary>
        public void DORestart(bool fromHere = false) { }
    }
}
