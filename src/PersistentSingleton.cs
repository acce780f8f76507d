using UnityEngine;

///=============================================================================
/// Persistent singleton makes sure that only one instance of an object is ever loaded.
/// After an object of this type is loaded, any other created instances will self-destruct.
/// The implementation of Awake() offers an alternative "first come first served" method
/// by which the lifetime of the persistent object can be determined. (This assumes that
/// all maybe-be version of the game object are redundant)
///=============================================================================


public class PersistentSingleton<T> : MonoBehaviour where T : Component
{
    /// <summary>
    /// Shared per closed type T, so each subclass type has its own instance.
    /// </summary>
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                // A scene object is searched first; only if none exists is a hidden, unsaved one
                // created.
                _instance = GameObject.FindObjectOfType<T>();
                if (_instance == null)
                {
                    GameObject obj = new GameObject();
                    obj.hideFlags = HideFlags.HideAndDontSave;
                    _instance = obj.AddComponent<T>();
                }
            }

            return _instance;
        }
    }

    public virtual void Awake()
    {
        // Marked persistent before the duplicate check, so even a copy that is then destroyed runs
        // this call.
        DontDestroyOnLoad(this.gameObject);
        if (_instance == null)
        {
            _instance = this as T;
        }
        else if (_instance != this)
        {
            // The first instance wins; later copies destroy their whole GameObject, including any
            // other components on it.
            Destroy(gameObject);
        }
    }
}
