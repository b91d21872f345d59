/*
 * In Awake, caches the attack animation controller's clip and its bassist main-attack flag, before
 * any tap arrives.
 */
using UnityEngine;

namespace BAT
{
    public class GuiBattleTap : MonoBehaviour
    {
        private bool isBassist;
        private AudioClip attackClip;

        void Awake ()
        {
            attackClip = Singleton<AttackAnimationController>.Instance.clip;
            isBassist = Singleton<AttackAnimationController>.Instance.isBassistMainAttack;
        }

        public void OnTap ()
        {
        }
    }
}
