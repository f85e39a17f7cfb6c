/*
 * Keeps the first instance's GameObject alive across scene loads and destroys later duplicates on
 * Awake.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour
{

    private static DontDestroy _instance;
    private void Awake()
    {
        if (!_instance)
        {
            _instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
        DontDestroyOnLoad(this.gameObject);
    }

}
