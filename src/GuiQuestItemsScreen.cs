/*
 * Lists each quest-item prerequisite of every mission as its own row. Rows are cloned on demand
 * from a template child and kept in guiItems for reuse. Rows beyond the number shown this time are
 * hidden rather than destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BAT {

	public class GuiQuestItemsScreen : GuiScreen<GuiQuestItemsScreen> {
		public Button CloseButton;

		private GuiQuestItem _prefabItem;

		private readonly List<GuiQuestItem> guiItems = new List<GuiQuestItem>();

		/// <summary>
		/// Finds the template on first use, searching inactive children too, so the template itself
		/// can stay hidden.
		/// </summary>
		private GuiQuestItem prefabItem {
			get {
				if(_prefabItem == null) {
					_prefabItem = GetComponentInChildren<GuiQuestItem>(true);
				}
				return _prefabItem;
			}
		}

		protected override void Awake() {
			base.Awake();
			CloseButton.onClick.AddListener(OnClose);
		}

		private void OnClose() {
			GuiMenuManager.Instance.CurrentScreen = GuiMenuManager.Instance.PreviousScreen;
		}

		GuiQuestItem GetItem(int index) {
			if (index < guiItems.Count) {
				return guiItems[index];
			}

			var item = prefabItem.GetInstanceSameParent(false);
			guiItems.Add(item);
			return item;
		}

		protected override void OnShow() {
			base.OnShow();

			var missions = MissionManager.Instance.GetAllMissions();
			var shownCount = 0;
			foreach(var mission in missions) {
				var questItems = mission.prerequisites.Where(x => x.prereqType == "questItem").ToList();
				foreach(var item in questItems) {
					var el = GetItem(shownCount);
					el.gameObject.SetActive(true);
					el.SetData(mission, item.prereqValue, item.prereqAmount);

					shownCount++;
				}
			}

			for(int i=shownCount;i<guiItems.Count;i++) {
				guiItems[i].gameObject.SetActive(false);
			}

		}

	}
}
