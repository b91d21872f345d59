/*
 * Fills a popup with a character's main attack and its first special spell, showing each one's
 * icon and localized title and description. Show activates the popup, subscribes the close button
 * once, then uses GetPosition to keep both the frame and its pointer on screen around the pressed
 * button. SetSprite keeps the icons it finds in a list, which later calls check before loading.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
	public class GuiSpellInfoPopup : MonoBehaviour
	{
		public Image MainAttack;
		public Image SpecialAttack;

		public TMPro.TextMeshProUGUI MainTitle;
		public TMPro.TextMeshProUGUI SpecialTitle;
		public TMPro.TextMeshProUGUI MainDescription;
		public TMPro.TextMeshProUGUI SpecialDescription;

		public Button CloseButton;

		public RectTransform Pointer;
		public int PointerBorderOffsetX = 3;

		public RectTransform PopupFrame;

		private List<Sprite> _spellSprites = new List<Sprite>();

		/// <summary>
		/// Set by Init so that repeated Show calls add the Hide listener only once.
		/// </summary>
		private bool _isInited;

		private void Init()
		{
			if (_isInited) return;
			_isInited = true;

			CloseButton.onClick.AddListener(Hide);
		}

		public void Show(GuiCharButton button)
		{
			this.gameObject.SetActive(true);

			Init();

			float pointX = button.transform.position.x;

			CanvasScaler scaler = MainAttack.canvas.GetComponent<CanvasScaler>();
			float refRes = scaler.referenceResolution.x;

			int width = Screen.width;
			// Converts rect widths from reference units to screen pixels; for example, a reference
			// width of 1080 on a 2160-pixel screen gives 2.
			float scale = Screen.width / refRes;

			PopupFrame.position = GetPosition(PopupFrame, 0, width, pointX, scale);
			Pointer.position = GetPosition(Pointer, PointerBorderOffsetX, width - PointerBorderOffsetX, pointX, scale, true);

			sCharacter character = button.Character;

			// First() throws if the character has no spells.
			string specialSpell = character.spells.First();

			SetSprite(MainAttack, character.attackSpell);
			SetSprite(SpecialAttack, specialSpell);

			MainTitle.text = LocalizationManager.Instance.GetTranslation(character.attackSpell);
			MainDescription.text = LocalizationManager.Instance.GetDescriptionTranslation(character.attackSpell);

			SpecialTitle.text = LocalizationManager.Instance.GetTranslation(specialSpell);
			SpecialDescription.text = LocalizationManager.Instance.GetDescriptionTranslation(specialSpell);
		}

		/// <summary>
		/// Puts the rect at x, then shifts it back inside minPos..maxPos using its pivot-based
		/// extents. With width 200, pivot 0.5, maxPos 1000 and x 950: leftOffset 100, rightCorner
		/// -50, so x becomes 900.
		/// </summary>
		public Vector3 GetPosition(RectTransform rTransf, float minPos, float maxPos, float x, float scale, bool isFlip = false)
		{
			float width = rTransf.rect.width * scale;
			Vector3 rectPos = rTransf.position;

			rectPos.x = x;

			float rightOffset = width * rTransf.pivot.x;
			float leftOffset = width - rightOffset;

			// A flipped pointer on the left half of the screen is mirrored, so its two extents
			// trade places.
			if (x < maxPos * 0.5f && isFlip)
			{
				float buf = rightOffset;
				rightOffset = leftOffset;
				leftOffset = buf;

				rTransf.localScale = new Vector3(-1f, 1f, 1f);
			}
			else
			{
				rTransf.localScale = new Vector3(1f, 1f, 1f);
			}

			float rightCorner = maxPos - rectPos.x - leftOffset;
			float leftCorner = rectPos.x - rightOffset - minPos;

			// The right edge is checked first, and the left edge only when the right fits.
			if (rightCorner < 0)
			{
				rectPos.x += rightCorner;
			}
			else if (leftCorner < 0)
			{
				rectPos.x -= leftCorner;
			}

			return rectPos;
		}

		/// <summary>
		/// Leaves the image unchanged when no sprite is found for the data's viewId.
		/// </summary>
		protected void SetSprite(Image image, string dataId)
		{
			// Get current resource data
			sResourcePair viewData = ResourcesManager.Instance.GetResourceData(dataId);

			// Check loaded modification icons
			Sprite viewSprite = _spellSprites.FirstOrDefault(x => x.name == viewData.viewId);

			// Load new icon
			if (viewSprite == null)
			{
				viewSprite = ResourcesManager.Instance.GetSpriteByViewId(viewData.viewId, "Spells/");
			}

			if (viewSprite != null)
			{
				image.sprite = viewSprite;
				if (!_spellSprites.Contains(viewSprite))
					_spellSprites.Add(viewSprite);
			}
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}
	}
}
