/*
 * Generic singleton screen whose visible content is its first child. Show and Hide toggle that
 * child and then call the OnShow or OnHide hook, and IsActive reports its state. The two flags
 * tell callers whether the controls and currency panels go with this screen.
 */
namespace BAT
{
	using UnityEngine;

	public class GuiScreen<T> : Singleton<T>, IGuiScreen where T : MonoBehaviour
	{
		GameObject _screenRoot;

		[SerializeField] protected bool isControlsPanel	= true;
		[SerializeField] protected bool isCurrencyPanel	= true;

		public bool IsControlsPanel => isControlsPanel;
		public bool IsCurrencyPanel => isCurrencyPanel;

		public GameObject screenRoot
		{
			get
			{
				if (_screenRoot == null)
				{
					// Looked up on first access and cached, so the screen needs at least one
					// child.
					_screenRoot = transform.GetChild(0).gameObject;
				}
				return _screenRoot;
			}
		}

		public bool IsActive => screenRoot.activeSelf;

		[ContextMenu("Show")]
		public void Show()
		{
			screenRoot.SetActive(true);
			OnShow();
		}

		[ContextMenu("Hide")]
		public void Hide()
		{
			screenRoot.SetActive(false);
			OnHide();
		}

		protected virtual void OnShow()
		{
		}

		protected virtual void OnHide()
		{
		}

		protected void EnableBlur()
		{
		}

		protected void DisableBlur()
		{
		}
	}
}
