using UnityEngine;

namespace BAT
{
    /// <summary>
    /// A party slot of the team selection. A locked slot takes no hero; a fixed slot holds a hero
    /// the mission sets, which the player can't take out.
    /// </summary>
    public class GuiCommandCharButton : GuiCharButton
    {
        public GameObject LockRoot;
        public GameObject FixedRoot;

        private bool _isLocked;
        private bool _isFixed;

        public int Position { get; set; }

        public bool IsLocked
        {
            get => _isLocked;
            set
            {
                _isLocked = value;
                if (LockRoot != null)
                    LockRoot.SetActive(value);
            }
        }

        public bool IsFixed
        {
            get => _isFixed;
            set
            {
                _isFixed = value;
                if (FixedRoot != null)
                    FixedRoot.SetActive(value);
            }
        }

        /// <summary>
        /// The hero put in this slot takes its position, which places it on the battlefield.
        /// </summary>
        public override void SetCharUsageInfo(sCharacterUsage usage)
        {
            if (usage != null)
                usage.position = Position;
            base.SetCharUsageInfo(usage);
        }

        protected override void OnClick()
        {
            if (IsLocked || IsFixed)
                return;
            base.OnClick();
        }
    }
}
