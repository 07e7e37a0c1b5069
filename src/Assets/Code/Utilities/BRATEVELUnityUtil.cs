/*
 * Keeps one persistent object, renamed to its type and kept across scene loads, reachable through
 * Instance and used to host coroutines.
 */
using UnityEngine;

public class BRATEVELUnityUtil : MonoBehaviour 
{
    #region Singleton Implementation

    protected static BRATEVELUnityUtil instance = null;

    public static BRATEVELUnityUtil Instance
    {
        get { return instance; }
    }

    #endregion

    #region Unity Events

    private void Awake()
    {
        if(instance == null)
        {
            instance = this;
            gameObject.name = this.GetType().Name;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A later instance only logs this error; the first one stays as Instance.
            Debug.LogError("More than one instance of BRATEVELUnityUtil has been created! Only one instance is allowed.");
        }
    }

    #endregion
}
