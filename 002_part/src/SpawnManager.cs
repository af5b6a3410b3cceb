/*
 * Pools prefab instances, grouped by a sort name and matched by prefab name. Spawn takes a free
 * instance of that prefab from the sort's pool, or loads and makes one, then marks it used.
 * DeSpawn hides an instance and returns it to the free pool. Init returns every used instance, and
 * ForceDestroy destroys all of them and forgets the pools.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools of prefab instances by sort ("UI", "Particles", "Vehicles"): Spawn reuses a despawned
/// instance of the same prefab before it makes a new one.
/// </summary>
public class SpawnManager : SingletonMonoBehaviour<SpawnManager>
{
    /// <summary>
    /// Free holds hidden instances ready for reuse, Used the shown ones; each sort has one list in
    /// each dictionary.
    /// </summary>
    private Dictionary<string, List<Transform>> m_FreeList = new Dictionary<string, List<Transform>>();
    private Dictionary<string, List<Transform>> m_UsedList = new Dictionary<string, List<Transform>>();
    /// <summary>
    /// Records the prefab each instance came from, so Spawn can match a free instance to the
    /// requested name within a sort.
    /// </summary>
    private Dictionary<Transform, string> m_PrefabName = new Dictionary<Transform, string>();

    private List<Transform> GetList( Dictionary<string, List<Transform>> pools, string sort )
    {
        // A sort's list is made on first use, and destroyed instances are dropped on every access.
        if( !pools.ContainsKey( sort ) )
            pools.Add( sort, new List<Transform>() );

        pools[sort].RemoveAll( tr => tr == null );
        return pools[sort];
    }

    private Transform Make( string name, string dir, Transform parent )
    {
        Object prefab = Resources.Load( dir + name );
        if( prefab == null )
        {
            MUtil.LogError( "Not Exist Prefab : " + dir + name );
            return null;
        }

        GameObject go = (GameObject)Instantiate( prefab );
        // Naming the instance after the prefab drops the "(Clone)" suffix Instantiate adds.
        go.name = name;
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        m_PrefabName[go.transform] = name;
        return go.transform;
    }

    /// <summary>
    /// Makes count instances ahead of use, put away in the pool.
    /// </summary>
    public List<Transform> Create( int count, string sort, string name, string dir, Transform parent )
    {
        List<Transform> list = new List<Transform>();
        for( int i = 0; i < count; i++ )
        {
            Transform tr = Make( name, dir, parent );
            // Stops at the first missing prefab, so the returned list may hold fewer than count
            // instances.
            if( tr == null )
                break;

            tr.gameObject.SetActive( false );
            GetList( m_FreeList, sort ).Add( tr );
            list.Add( tr );
        }
        return list;
    }

    public Transform Spawn( string sort, string name, string dir, Transform parent )
    {
        List<Transform> freeList = GetList( m_FreeList, sort );
        Transform tr = freeList.Find( t => m_PrefabName[t] == name );
        if( tr != null )
        {
            freeList.Remove( tr );
            tr.parent = parent;
            // On reuse only the parent and local position are set; other transform values stay as
            // the instance last had them.
            tr.localPosition = Vector3.zero;
        }
        else
        {
            tr = Make( name, dir, parent );
            if( tr == null )
                return null;
        }

        // The instance is listed as used before it is shown, whether it was reused or newly made.
        GetList( m_UsedList, sort ).Add( tr );
        tr.gameObject.SetActive( true );
        return tr;
    }

    /// <summary>
    /// Puts the instance back in its pool, under parent when setParent is true.
    /// </summary>
    public void DeSpawn( string sort, Transform tr, bool setParent = false, Transform parent = null )
    {
        if( tr == null )
            return;

        tr.gameObject.SetActive( false );
        // Without setParent the instance stays under its current parent while hidden.
        if( setParent )
            tr.parent = parent;

        GetList( m_UsedList, sort ).Remove( tr );
        // The Contains check keeps a repeated DeSpawn from listing an instance twice in the free
        // pool.
        if( !GetList( m_FreeList, sort ).Contains( tr ) )
            GetList( m_FreeList, sort ).Add( tr );
    }

    /// <summary>
    /// Puts every instance in use back in its pool.
    /// </summary>
    public void Init()
    {
        foreach( string sort in new List<string>( m_UsedList.Keys ) )
        {
            // The keys and the used list are copied because DeSpawn removes from that list during
            // the loop.
            foreach( Transform tr in GetList( m_UsedList, sort ).ToArray() )
                DeSpawn( sort, tr );
        }
    }

    /// <summary>
    /// Destroys every pooled instance.
    /// </summary>
    public void ForceDestroy()
    {
        foreach( List<Transform> list in m_FreeList.Values )
        {
            foreach( Transform tr in list )
            {
                if( tr != null )
                    Destroy( tr.gameObject );
            }
        }
        foreach( List<Transform> list in m_UsedList.Values )
        {
            foreach( Transform tr in list )
            {
                if( tr != null )
                    Destroy( tr.gameObject );
            }
        }
        // Clearing all three maps means later Spawn calls load fresh instances.
        m_FreeList.Clear();
        m_UsedList.Clear();
        m_PrefabName.Clear();
    }
}
