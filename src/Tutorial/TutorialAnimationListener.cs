/*
 * MonoBehaviour with one public method, CopyElements, whose body is empty.
 */
using UnityEngine;

namespace BAT.Tutorial
{	
	public class TutorialAnimationListener : MonoBehaviour
    {
        public void CopyElements()
        {
            
        }
    }
}
