/*
 * Sets a white-fill amount on the object's shader and passes the end of death, revive and other
 * animations on to callbacks. SetWhite stores the value and writes it to the _FillPhase property
 * of the Renderer's material, or to the SkeletonGraphic's material when there is no Renderer.
 */
using System;
using UnityEngine;
using Spine.Unity;

namespace BAT
{
	[Serializable]
	public class WhiteColorSetter : MonoBehaviour
	{
		private bool isChecked;

	    [Range(0, 1)]
	    public float White;

	    public Action DeathAnimationCallback;
	    public Action ReviveAnimCallback;
	    public Action ReviveAnimDisableDeathCallback;

	    private Renderer rend;
	    private SkeletonGraphic skGraph;

		public event Action AnimationEnd;

	    public void SetWhite(float normalizedPercent)
	    {
	        White = normalizedPercent;
	        ApplyWhite(normalizedPercent);
	    }

	    private void ApplyWhite(float normalizedPercent)
	    {
	        // Components are looked up only while both are null; once one is found, later calls
	        // reuse it.
	        if (rend == null && skGraph == null)
	        {
	            rend = GetComponent<Renderer>();
	            if (rend == null)
	            {
	                skGraph = GetComponent<SkeletonGraphic>();
	            }
	        }

	        if (rend != null)
	        {
	            rend.material.SetFloat("_FillPhase", normalizedPercent);
	        }
	        else if (skGraph != null)
	        {
	            skGraph.material.SetFloat("_FillPhase", normalizedPercent);
	        }
	    }

		public void OnAnimationEnd()
		{
			Animator anim = GetComponent<Animator>();
			anim.enabled = false;
			if(AnimationEnd != null)
			{
				AnimationEnd();
			}
		}

	    public void OnDeathAnimationEnd()
	    {
	        if (DeathAnimationCallback != null)
	        {
	            DeathAnimationCallback();
	        }
	        // Each end handler runs its own callback first, then OnAnimationEnd, which disables
	        // the Animator and raises AnimationEnd.
	        OnAnimationEnd();
	    }

	    public void OnReviveDisableDeath()
	    {
	        if(ReviveAnimDisableDeathCallback != null)
	        {
	            ReviveAnimDisableDeathCallback();
	        }
	    }

	    public void OnReviveAnimationEnd()
	    {
	        if(ReviveAnimCallback != null)
	        {
	            ReviveAnimCallback();
	        }
	        OnAnimationEnd();
	    }
	}
}
