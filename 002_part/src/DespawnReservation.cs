using System.Collections;
using UnityEngine;

/// <summary>
/// Puts a spawned effect (a tap's coin particle) back in its SpawnManager pool, under the given parent,
/// after the given seconds of game time.
/// </summary>
public class DespawnReservation : MonoBehaviour
{
    public void Init(string sort, float seconds, Transform parent)
    {
        StopAllCoroutines();
        StartCoroutine(DespawnDelayed(sort, seconds, parent));
    }

    IEnumerator DespawnDelayed(string sort, float seconds, Transform parent)
    {
        yield return new WaitForSeconds(seconds);

        SingletonMonoBehaviour<SpawnManager>.Instance.DeSpawn(sort, transform, true, parent);
    }
}
