/*
 * Runs a wrap-around carousel of characters with five visible slots, two on each side of the
 * current one. Buttons or the start of a drag choose a direction and play an Animator state. The
 * animation then calls ListAnimationFinished, which moves the current index by one and refreshes
 * every slot. The isPlaying flag blocks new input until that call arrives, and each refresh
 * reports the new index through the callback given to Init.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

namespace BAT
{
	public class GuiCharacterSelectionList : MonoBehaviour, UnityEngine.EventSystems.IBeginDragHandler
	{
		/// <summary>
		/// Per-character data handed to each slot's SetData; Init fills in character and icon.
		/// </summary>
		public class CharSelectionData
		{
			public sCharacter character;
			public Sprite icon;
			public Sprite mainAttack;
			public Sprite specialAttack;
		}

		public GuCharSelectionListItem CharLeft2;
		public GuCharSelectionListItem CharLeft1;
		public GuCharSelectionListItem CharCurrent;
		public GuCharSelectionListItem CharRight1;
		public GuCharSelectionListItem CharRight2;

		public UnityEngine.UI.Button SelectLeftButton;
		public UnityEngine.UI.Button SelectRightButton;

		private List<CharSelectionData> charactersData = new List<CharSelectionData>();
		private System.Action<int> updateView;
		private Animator listAnimator;
		/// <summary>
		/// True from PlayAnimation until ListAnimationFinished; the screen reads it to ignore its
		/// own buttons in the meantime.
		/// </summary>
		private bool isPlaying;

		/// <summary>
		/// Direction of the pending move: true means the index goes down by one when the animation
		/// finishes.
		/// </summary>
		private bool isLeft;
		private int currentIndex;

		public bool IsPlaying
		{
			get
			{
				return isPlaying;
			}
		}

		private void Awake()
		{
			SelectLeftButton.onClick.AddListener(OnSelectLeftButton);
			SelectRightButton.onClick.AddListener(OnSelectRightButton);

			listAnimator = GetComponent<Animator> ();
		}

		private void OnSelectLeftButton()
		{
			if (isPlaying)
			{
				return;
			}

			isLeft = true;
			PlayAnimation();
		}

		private void OnSelectRightButton()
		{
			if (isPlaying)
			{
				return;
			}

			isLeft = false;
			PlayAnimation();
		}

		/// <summary>
		/// currentCharacterId is matched by dataId; if none matches, currentIndex keeps its old value,
		/// which UpdateView wraps into range.
		/// </summary>
		public void Init(List<sCharacter> characters, string currentCharacterId, System.Action<int> updateViewCallback)
		{
			updateView = updateViewCallback;

			charactersData.Clear();
			for(int i = 0; i < characters.Count; i++)
			{
				CharSelectionData data = new CharSelectionData();
				data.character = characters[i];

				string viewId = Singleton<CharacterViewManager>.Instance.GetViewId(data.character.dataId);
				data.icon = Singleton<ContentLoader>.Instance.Load<Sprite>(viewId);

                charactersData.Add(data);

                if (data.character.dataId == currentCharacterId)
				{
					currentIndex = i;
				}
			}

			UpdateView();
		}

		public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (isPlaying)
			{
				return;
			}

			// A drag moving right, with positive delta x, counts as left, so the index decreases
			// and the DraggingRight state plays.
			isLeft = eventData.delta.x > 0;
			PlayAnimation();
		}

		private const string DraggingRight = "CharacterSelecttionList_dragging_right";
		private const string DraggingLeft = "CharacterSelecttionList_dragging_left";
		private const string Idle = "CharacterSelecttionList_normal";

		public void PlayAnimation()
		{
			isPlaying = true;
			listAnimator.Play(isLeft ? DraggingRight : DraggingLeft);
		}

		/// <summary>
		/// Called by the dragging animations' event; the isPlaying guard stops a second call
		/// from moving the index twice.
		/// </summary>
		public void ListAnimationFinished()
		{
			if (!isPlaying)
			{
				return;
			}

			isPlaying = false;

			if (isLeft)
			{
				currentIndex--;
			}
			else
			{
				currentIndex++;
			}

			UpdateView();
		}

		/// <summary>
		/// Wraps any index into 0 to Count-1. C# keeps the sign of the remainder, so with 5
		/// characters -2 % 5 is -2 and becomes 3, while 7 becomes 2.
		/// </summary>
		private int CheckIndex(int index)
		{
			index %= charactersData.Count;
			if (index < 0)
			{
				index = charactersData.Count + index;
			}

			return index;
		}

		/// <summary>
		/// The current index is normalized first, so it can run past either end; with 5 characters
		/// and index 0, the slots show 3, 4, 0, 1, 2 from left to right.
		/// </summary>
		private void UpdateView()
		{
			currentIndex = CheckIndex(currentIndex);
			CharCurrent.SetData(charactersData[currentIndex]);

			int index = CheckIndex(currentIndex - 2);
			CharLeft2.SetData(charactersData[index]);

			index = CheckIndex(currentIndex - 1);
			CharLeft1.SetData(charactersData[index]);

			index = CheckIndex(currentIndex + 1);
			CharRight1.SetData(charactersData[index]);

			index = CheckIndex(currentIndex + 2);
			CharRight2.SetData(charactersData[index]);

			if (updateView != null)
			{
				updateView(currentIndex);
			}
		}
	}
}
