/*
 * Shows and hides a Spine death animation; the first Show subscribes once to completion events, so
 * a finished intro switches track 0 to a looping idle when IsIdleExists is set.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace BAT
{
  public class DeathAnimationController : AutocachedBehaviour<SkeletonAnimation>
  {
    public const string DEATH_IDLE = "death_idle";
    public const string DEATH_INTRO = "death_intro";

    public bool IsIdleExists;
    private bool isInited;

    public void Show()
    {
      gameObject.SetActive(true);
      // The skeleton state must exist before Init subscribes to its events.
      if (Cached.state == null)
        Cached.Initialize(true);
      Init();
    }

    public void Hide()
    {
      gameObject.SetActive(false);
    }

    private void Animation_state_Complete(TrackEntry trackEntry)
    {
      if (trackEntry.animation.name != DEATH_INTRO)
        return;
      if (IsIdleExists == false)
        return;
      Cached.state.SetAnimation(0, DEATH_IDLE, true);
    }

    private void Init()
    {
      // Repeated Show calls would otherwise add the Complete handler more than once.
      if (isInited)
        return;
      isInited = true;

      Cached.state.Complete += Animation_state_Complete;
    }
  }
}
