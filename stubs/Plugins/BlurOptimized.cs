// Stand-in for UnityStandardAssets.ImageEffects.BlurOptimized (Unity standard assets): the camera blur effect; nothing is drawn here.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
    }
}
