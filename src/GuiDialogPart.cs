/*
 * Shows a dialog as typewriter-style scrolling text. On show, every dialog element becomes a
 * speaker-name line followed by wrapped message lines, each with character offsets. Each frame,
 * the current element's message is revealed according to its elapsed progress. ShowElement counts
 * the revealed characters and draws the line being typed with a highlighted last character. It
 * then fills the rest of a fixed window with earlier lines of this and previous elements, faded by
 * precomputed alpha values, while the left and right portrait animators follow the speaker. Dialog
 * must be set before Show; the skip button advances the dialog, and when the dialog reports
 * finished the screen hides and OnHide unsubscribes and clears Dialog.
 */
using System;
using TMPro;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiDialogPart : GuiScreen<GuiDialogPart>
    {
        #region GuiDialogLine
        /// <summary>
        /// One rendered row of a dialog element: either the speaker-name head or a slice of the
        /// wrapped message. StartIndex and LastIndex are inclusive character offsets into the
        /// message as counted by GetLines, and the head keeps offset 0.
        /// </summary>
        public class GuiDialogLine
        {
            public DialogElement Element;
            public bool IsHead;
            public int StartIndex;
            public int LastIndex;
            public string LineText;
            public Color LineColor;
            /// <summary>
            /// Shared by every line and written once in Init from the screen's inspector values.
            /// </summary>
            public static Color LastSymbolColor;
            public static int NameFontSize;

            /// <summary>
            /// Renders a finished line for the history area: the line color is passed through SetA
            /// with the alpha from the Init table, and a head line is also sized with NameFontSize.
            /// </summary>
            public string GetTextWithAlpha(float alpha)
            {
                var colorWithAlpha = LineColor.SetA(alpha);
                var resText = LineText.ToStringColorize(colorWithAlpha);
                if (!IsHead) return resText;

                resText = resText.ToStringSized(NameFontSize);
                return resText;
            }

            /// <summary>
            /// Renders the line being typed: count is how many of its characters are revealed,
            /// clamped to the line, and the character at count is drawn in LastSymbolColor as a
            /// cursor. Example: StartIndex 38 and currentIndex 45 give count 7, so characters 0–6
            /// use LineColor and character 7 is highlighted. Any index past the line end still
            /// shows the last character highlighted. LineText must not be empty, because the
            /// character at count is always read.
            /// </summary>
            public string GetText(int currentIndex)
            {
                var count = currentIndex - StartIndex;
                count = Mathf.Clamp(count, 0, LineText.Length - 1);
                // Nothing revealed yet, so only the first character is shown, highlighted.
                if (count == 0)
                {
                    return (LineText[count]).ToStringColorize(LastSymbolColor);
                }

                var firstString = LineText.Substring(0, count).ToStringColorize(LineColor);
                var lastString = (LineText[count]).ToStringColorize(LastSymbolColor);
                return firstString + lastString;
            }
        }
        #endregion

        /// <summary>
        /// Head colors choose the name line color by speaker side in GetLines; LastSymbolColor is
        /// copied into GuiDialogLine in Init.
        /// </summary>
        public Color LeftHeadColor, RightHeadColor, LastSymbolColor;

        public TextMeshProUGUI VisibleText;
        private DialogPart dialog;
        private DialogElement current;
        private StringBuilder visibleStringsBuilder = new StringBuilder();
        /// <summary>
        /// Rebuilt on every change of the revealed count; visibleStrings holds lines bottom-up,
        /// index 0 being the line being typed.
        /// </summary>
        private List<string> visibleStrings = new List<string>();
        /// <summary>
        /// Lines per dialog element, rebuilt in OnShow. ShowElement looks up the current element
        /// and earlier ones here, so every element of the dialog must be a key.
        /// </summary>
        private Dictionary<DialogElement, List<GuiDialogLine>> guiLines = 
            new Dictionary<DialogElement, List<GuiDialogLine>>();
        /// <summary>
        /// Alpha per history row, indexed by distance from the typing line and filled once in Init.
        /// </summary>
        private List<float> alpha = new List<float>();
        public Color MessageColor = Color.white;
        private Text currentText;
        public int NameFontSize = 32;
        /// <summary>
        /// Window height in lines, which is also the size of the alpha table.
        /// </summary>
        public int VisibleLinesCount = 8;
        /// <summary>
        /// Revealed character count of the last render; starting at -1 forces the first frame to
        /// draw.
        /// </summary>
        private int previousCount = -1;
        /// <summary>
        /// Maximum characters per wrapped message line, passed to SplitToLines.
        /// </summary>
        public int LineSize = 40;
        public Image LeftHead, RightHead;
        public Animator LeftHeadAnimator, RightHeadAnimator;
        private Button skipButton;
        /// <summary>
        /// Gates Update: set at the end of OnShow and cleared in OnHide.
        /// </summary>
        private bool isVisible = false;

        public float EndMessagePause = 2;

        public DialogPart Dialog
        {
            get
            {
                return dialog;
            }

            set
            {
                dialog = value;
            }
        }

        /// <summary>
        /// One key is picked at random each time the revealed count changes; a null or empty pick
        /// plays nothing.
        /// </summary>
        public List<string> soundKeys = new List<string>();

        protected override void Awake()
        {
            base.Awake();
            // Passing true includes inactive children, so the skip button is found even while
            // hidden.
            skipButton = GetComponentInChildren<Button>(true);
            skipButton.onClick.AddListener(Skip);
        }

        private void Skip()
        {
            // Advancing is left to the dialog; the next Update sees its new CurrentElement and
            // starts typing it.
            Dialog.ShowNext();
        }

        private bool isInited;

        /// <summary>
        /// Runs once per instance: it pushes colors and font size into the static line settings and
        /// builds the fade table. Example with 8 lines: row 0 gets 1 - (1/8)^2 = 0.984, row 1 gets
        /// 0.9375 and row 7 gets 0, so the oldest visible row is fully transparent.
        /// </summary>
        private void Init()
        {
            if (isInited)
            {
                return;
            }
            isInited = true;

            GuiDialogLine.LastSymbolColor = LastSymbolColor;
            GuiDialogLine.NameFontSize = NameFontSize;

            for (int i = 0; i < VisibleLinesCount; i++)
            {
                var percent = (VisibleLinesCount - i - 1) / (float)VisibleLinesCount;
                float curAlpha = 1 - Mathf.Pow(1 - percent, 2);
                alpha.Add(curAlpha);
            }
        }

        /// <summary>
        /// Lines are built for every element first, which also sets each element's MessageLength
        /// that ShowElement relies on. Dictionary.Add throws if the same element appears twice.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            Init();
            guiLines.Clear();
            for (int i = 0; i < dialog.Elements.Count; i++)
            {
                var elem = dialog.Elements[i];
                guiLines.Add(elem, GetLines(elem));
            }
            VisibleText.text = string.Empty;
            Dialog.StateChanged += OnDialogStateChanged;

            Sprite lSprite = null;
            Sprite rSprite = null;

            // Initial portraits are the sprites of the first left-side and the first right-side
            // speakers; a side with no speaker has its animator object disabled.
            foreach (var dialogElement in dialog.Elements)
            {
                if (dialogElement.IsLeft && lSprite == null)
                {
                    lSprite = dialogElement.Sprite;
                }
                if (!dialogElement.IsLeft && rSprite == null)
                {
                    rSprite = dialogElement.Sprite;
                }
            }

            LeftHeadAnimator.gameObject.SetActive(lSprite != null);
            RightHeadAnimator.gameObject.SetActive(rSprite != null);

            LeftHead.sprite = lSprite;
            RightHead.sprite = rSprite;
            
            isVisible = true;
        }

        /// <summary>
        /// Only the finished state matters; Hide follows, and OnHide then detaches this handler.
        /// </summary>
        private void OnDialogStateChanged(EncounterPart sender, TypeOfPartState previousValue, TypeOfPartState newValue)
        {
            if (sender.State == TypeOfPartState.finished) Hide();
        }

        /// <summary>
        /// Polls the dialog every frame; nothing is drawn while hidden or after the dialog
        /// finishes.
        /// </summary>
        void Update()
        {
            if (!isVisible || dialog == null || dialog.State == TypeOfPartState.finished)
            {
                return;
            }

            var current = dialog.CurrentElement;
            var time = Time.time;
            ShowElement(current, time);
        }

        /// <summary>
        /// On a new element it stamps StartTime with the current time, then switches the portrait
        /// animators and sprite to the speaker's side. The revealed count is MessageLength times
        /// progress capped at 1, rounded: MessageLength 120 at progress 0.5 gives 60. Text and the
        /// typing sound are rebuilt only when this count changes.
        /// </summary>
        private void ShowElement(DialogElement element, float time)
        {
            if (this.current != element)
            {
                this.current = element;
                element.StartTime = time;

                if (this.current.IsLeft)
                {
                    LeftHeadAnimator.SetTrigger("show");
                    RightHeadAnimator.SetTrigger("hide");

                    LeftHead.sprite = element.Sprite;
                }
                else
                {
                    LeftHeadAnimator.SetTrigger("hide");
                    RightHeadAnimator.SetTrigger("show");

                    RightHead.sprite = element.Sprite;
                }
            }

            var progress = element.GetProgress(time);
            if (progress > 1)
            {
                progress = 1;
            }
            var count = Mathf.RoundToInt(element.MessageLength*progress);

            if (previousCount == count)
            {
                return;
            }

            previousCount = count;

            var soundKey = soundKeys.Random();
            if (!string.IsNullOrEmpty(soundKey))
            {
                GameSoundManager.Instance.PlayClip(soundKey, TypeOfSound.ui);
            }

            visibleStringsBuilder = new StringBuilder();
            visibleStrings.Clear();

            List<GuiDialogLine> curLines = guiLines[element];
            GuiDialogLine currElementCurrLine = null; // текущая линия текущего элемента
            // Walks the element's lines from last to first and skips lines that start after the
            // revealed count. The first line reached is the typing line; older lines, including
            // the head, take the alpha of their row. Example: lines starting at 0, 40 and 80 with
            // count 60 skip the third, type 20 characters of the second, and fade the first and
            // the head with rows 1 and 2.
            for (int i = curLines.Count - 1; i >= 0 ; i--)
            {
                var begLine = curLines[i];
                if (begLine.StartIndex > count)
                {
                    continue;
                }
                if (visibleStrings.Count == VisibleLinesCount)
                {
                    break;
                }

                if (currElementCurrLine == null)
                {
                    currElementCurrLine = begLine;
                    var text = begLine.GetText(count);
                    visibleStrings.Add(text);
                    continue;
                }

                var curAlpha = alpha[visibleStrings.Count];
                var lineText = begLine.GetTextWithAlpha(curAlpha);
                visibleStrings.Add(lineText);
            }

            // If room is left, it continues upward through earlier elements, newest line first,
            // until the window is full. Checking the count after each add keeps the alpha index
            // below VisibleLinesCount.
            if (visibleStrings.Count < VisibleLinesCount)
            {
                var index = dialog.Elements.IndexOf(element);
                for (int i = index - 1; i >= 0; i--)
                {
                    var prevElem = dialog.Elements[i];
                    var prevElemLines = guiLines[prevElem];
                    for (int j = prevElemLines.Count - 1; j >= 0; j--)
                    {
                        var begLine = prevElemLines[j];
                        var curAlpha = alpha[visibleStrings.Count];
                        var lineText = begLine.GetTextWithAlpha(curAlpha);
                        visibleStrings.Add(lineText);
                        if (visibleStrings.Count == VisibleLinesCount)
                        {
                            break;
                        }
                    }
                    if (visibleStrings.Count == VisibleLinesCount)
                    {
                        break;
                    }
                }
            }

            // visibleStrings is bottom-up, so it is written in reverse, and the typing line goes
            // last without a trailing line break.
            for (int i = visibleStrings.Count - 1; i > 0; i--)
            {
                visibleStringsBuilder.AppendLine(visibleStrings[i]);
            }
            visibleStringsBuilder.Append(visibleStrings[0]);

            VisibleText.text = visibleStringsBuilder.ToString();
        }

        /// <summary>
        /// Dialog is cleared here, so a dialog must be assigned again before the next Show.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();
            isVisible = false;
            if (Dialog != null)
            {
                Dialog.StateChanged -= OnDialogStateChanged;
                Dialog = null;
            }

        }

        void OnElementChanged(DialogPart sender, DialogElement element)
        {
            ShowElement(element, Time.time);
        }

        /// <summary>
        /// Builds the head line, colored by speaker side, and the wrapped message lines with
        /// running offsets. MessageLength is the sum of the wrapped line lengths, so it counts only
        /// the characters kept by SplitToLines. Example: lines of 38 and 35 characters get offsets
        /// 0–37 and 38–72, and MessageLength is 73.
        /// </summary>
        public List<GuiDialogLine> GetLines(DialogElement element)
        {
            List<GuiDialogLine> guiDialogLines = new List<GuiDialogLine>();

            // add head
            GuiDialogLine head = new GuiDialogLine();
            head.Element = element;
            head.IsHead = true;
            head.LineText = element.HeadName;
            if (element.IsLeft)
            {
                head.LineColor = LeftHeadColor;
            }
            else
            {
                head.LineColor = RightHeadColor;
            }

            guiDialogLines.Add(head);

            var lines = element.Message.SplitToLines(LineSize);
            element.MessageLength = lines.Sum(x => x.Length);
           
            int currCount = 0;
            // add text
            for (int i = 0; i < lines.Count; i++)
            {
                var textLine = new GuiDialogLine();
                textLine.Element = element;
                textLine.LineText = lines[i];
                textLine.LineColor = MessageColor;

                textLine.StartIndex = currCount;
                currCount += textLine.LineText.Length;
                textLine.LastIndex = currCount - 1;
                guiDialogLines.Add(textLine);
            }

            return guiDialogLines;
        }
    }
}
