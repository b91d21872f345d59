/*
 * A Button that tells a short click from a long press. Pressing down starts a coroutine; if the
 * state is still click after delay seconds, it switches to longPress and fires the long-click
 * event. Releasing first fires the short click. A click or pointer exit resets the state to idle
 * and stops the timer, so a long press never also produces a short click.
 */
namespace BAT
{
	using System;
	using System.Collections;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	[Serializable]
	public class GuiLongPressButton : Button
	{
		[SerializeField] UnityEvent _longClick;
		[SerializeField] UnityEvent _shortClick;

		LongPressButtonState state;
		private enum LongPressButtonState
		{
			idle,
			longPress,
			click
		}

		/// <summary>
		/// Hold time in seconds before a press counts as long.
		/// </summary>
		public float delay = 1.0f;

		public UnityEvent onLongClick
		{
			get { return _longClick ?? (_longClick = new UnityEvent()); }
		}

		public UnityEvent onShortClick
		{
			get { return _shortClick ?? (_shortClick = new UnityEvent()); }
		}

		private void OnBreak()
		{
			state = LongPressButtonState.idle;
			StopAllCoroutines();
		}

		public override void OnPointerClick(PointerEventData eventData)
		{
			if (!interactable)
				return;
			if (state == LongPressButtonState.click && _shortClick != null)
				onShortClick.Invoke();
			OnBreak();
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			if (!interactable)
				return;
			state = LongPressButtonState.click;
			StopAllCoroutines();
			StartCoroutine(OnLongPress());
			base.OnPointerDown(eventData);
		}

		public override void OnPointerExit(PointerEventData eventData)
		{
			OnBreak();
			base.OnPointerExit(eventData);
		}

		IEnumerator OnLongPress()
		{
			yield return new WaitForSeconds(delay);
			// The state is still click only if no release or exit happened during the wait.
			if(state == LongPressButtonState.click && _longClick != null)
			{
				state = LongPressButtonState.longPress;
				_longClick.Invoke();
			}
		}
	}
}
