using UnityEngine;

/// <summary>
/// One scene-wide instance of T: the scene's own when it holds one, otherwise a new object made on
/// first use and kept across scene loads.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if( instance == null )
            {
                instance = (T)FindObjectOfType( typeof( T ) );
                if( instance == null )
                {
                    GameObject go = new GameObject( typeof( T ).Name );
                    DontDestroyOnLoad( go );
                    instance = go.AddComponent<T>();
                }
            }
            return instance;
        }
    }
}
