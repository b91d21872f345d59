/*
 * Keeps its game object, with its children, alive across scene loads by marking it in Awake.
 */
using UnityEngine;

namespace BAT
{
    public class DontDestroyOnLoad : MonoBehaviour
    {		    
        void Awake ()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
