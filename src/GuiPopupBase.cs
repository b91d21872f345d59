/*
 * Base popup that toggles its own GameObject. Show runs a one-time Init, which wires the close
 * button and calls OnInit, then activates and calls OnShow; Hide deactivates and then calls
 * OnHide.
 */
namespace BAT
{
	using UnityEngine;
	using UnityEngine.UI;

	public class GuiPopupBase : MonoBehaviour
	{
	public	 Button			CloseButton;

		bool _isInited;

		public bool IsActive => gameObject.activeSelf;

		void Init()
		{
			if (_isInited)
			{
				return;
			}

			_isInited = true;
			CloseButton.onClick.AddListener(Hide);
			OnInit();
		}

		protected virtual void OnInit()
		{
		}

		public void Show()
		{
			Init();
			gameObject.SetActive(true);
			OnShow();
		}

		protected virtual void OnShow()
		{
		}

		public void Hide()
		{
			gameObject.SetActive(false);
			OnHide();
		}

		protected virtual void OnHide()
		{
		}
	}
}
