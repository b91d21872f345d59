using System;
using System.Collections.Generic;

namespace BAT
{
    /// <summary>
    /// A dialog module: the replicas of its sDialog, shown one after another as the player skips
    /// on. Works without a mission too (the intro creates one on its own).
    /// </summary>
    public class DialogPart : EncounterPart
    {
        private readonly List<DialogElement> _elements = new List<DialogElement>();
        private int _index = -1;

        public event Action<DialogPart, DialogElement> ElementChanged;

        public sDialog sData { get; set; }
        public List<DialogElement> Elements => _elements;
        public DialogElement CurrentElement => _index >= 0 && _index < _elements.Count ? _elements[_index] : null;

        public override void Init()
        {
            if (IsInited)
                return;

            _elements.Clear();
            if (sData != null)
            {
                var localization = Singleton<LocalizationManager>.Instance;
                foreach (var replica in sData.replicas)
                {
                    _elements.Add(new DialogElement
                    {
                        HeadName = string.IsNullOrEmpty(replica.speaker) ? string.Empty : localization.GetTranslation(replica.speaker),
                        Message = localization.GetTranslation(replica.text) ?? string.Empty,
                        Sprite = string.IsNullOrEmpty(replica.portrait) ? null : Singleton<ResourcesManager>.Instance.GetSpriteByViewId(replica.portrait),
                        IsLeft = replica.isLeft
                    });
                }
            }
            IsInited = _elements.Count != 0;
        }

        public override void StartPart()
        {
            _index = 0;
            State = TypeOfPartState.inProgress;
            ElementChanged?.Invoke(this, CurrentElement);
        }

        /// <summary>
        /// Moves to the next replica; after the last one the dialog is finished.
        /// </summary>
        public void ShowNext()
        {
            if (State != TypeOfPartState.inProgress)
                return;

            if (_index + 1 >= _elements.Count)
            {
                State = TypeOfPartState.finished;
                return;
            }
            _index++;
            ElementChanged?.Invoke(this, CurrentElement);
        }
    }
}
