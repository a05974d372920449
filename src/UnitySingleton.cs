/*
 * Gives a component type T one shared instance. The getter returns the cached instance, else finds
 * one in the scene, else adds one to a new hidden, unsaved GameObject. Awake keeps the first
 * instance across scene loads and destroys the GameObject of any later duplicate.
 */
using UnityEngine;

public class UnitySingleton<T> : MonoBehaviour where T : Component
{
    private static T _instance;
    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();

                if (_instance == null)
                {
                    GameObject obj = new GameObject();
                    // HideAndDontSave keeps the made object out of the hierarchy and out of saved
                    // scenes.
                    obj.hideFlags = HideFlags.HideAndDontSave;
                    _instance = obj.AddComponent<T>();
                }
            }

            return _instance;
        }
    }

    protected virtual void Awake()
    {
        DontDestroyOnLoad(gameObject);

        if (_instance == null)
        {
            _instance = this as T;
        }
        else if (_instance != this as T)
        {
            Destroy(gameObject);
        }
    }
}
