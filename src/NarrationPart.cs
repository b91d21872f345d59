/*
 * Turns the pages of sNarration into translated messages and sprites at Init, then steps through
 * them. StartPart shows the first page, each ShowNext shows the following one, and the part
 * finishes when ShowNext is called on the last page. Every change of page raises
 * CurrentElementChanged with the new element.
 */
using System;
using System.Collections.Generic;

namespace BAT
{
    /// <summary>
    /// A narration module: the pages of its sNarration, shown one after another.
    /// </summary>
    public class NarrationPart : EncounterPart
    {
        private readonly List<NarrationElement> _elements = new List<NarrationElement>();
        /// <summary>
        /// -1 means no page is shown yet, so CurrentElement is null before StartPart.
        /// </summary>
        private int _index = -1;

        public event Action<NarrationPart, NarrationElement> CurrentElementChanged;

        public sNarration sData { get; set; }
        public NarrationElement CurrentElement => _index >= 0 && _index < _elements.Count ? _elements[_index] : null;

        public override void Init()
        {
            // A narration with no pages leaves IsInited false, so a later call builds the list
            // again, for example once sData is set.
            if (IsInited)
                return;

            _elements.Clear();
            if (sData != null)
            {
                foreach (var page in sData.pages)
                {
                    // A page without an image gets a null sprite, and a null text key becomes an
                    // empty message.
                    _elements.Add(new NarrationElement
                    {
                        Message = Singleton<LocalizationManager>.Instance.GetTranslation(page.text) ?? string.Empty,
                        Sprite = string.IsNullOrEmpty(page.image) ? null : Singleton<ResourcesManager>.Instance.GetSpriteByViewId(page.image)
                    });
                }
            }
            IsInited = _elements.Count != 0;
        }

        public override void StartPart()
        {
            State = TypeOfPartState.inProgress;
            // StartPart does not check IsInited; with no pages the event is raised with a null
            // element.
            SetIndex(0);
        }

        /// <summary>
        /// Moves to the next page; after the last one the narration is finished.
        /// </summary>
        public void ShowNext()
        {
            // Calls before StartPart or after the narration has finished are ignored.
            if (State != TypeOfPartState.inProgress)
                return;

            // With 3 pages and _index 2, 3 >= 3 finishes the part without raising the event, so
            // the last page stays current.
            if (_index + 1 >= _elements.Count)
            {
                State = TypeOfPartState.finished;
                return;
            }
            SetIndex(_index + 1);
        }

        private void SetIndex(int index)
        {
            _index = index;
            CurrentElementChanged?.Invoke(this, CurrentElement);
        }
    }
}
