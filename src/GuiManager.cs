/*
 * Base for singleton screen managers in which at most one IGuiScreen is current. Assigning
 * CurrentScreen hides the old screen and remembers it as PreviousScreen, then shows the new one.
 * OnScreenChanged is called next for subclasses, and CurrentScreenChangedEH is raised last.
 */
using UnityEngine;
using System;

namespace BAT
{
    // Реализует принцип содержимого страницы.
    public class GuiManager<T> : Singleton<T> where T : MonoBehaviour
    {
        protected IGuiScreen currentScreen;
        protected IGuiScreen previousScreen;

        public event Action <IGuiScreen> CurrentScreenChangedEH;

        public IGuiScreen PreviousScreen
        {
            get
            {
                return previousScreen;
            }
        }

        public IGuiScreen CurrentScreen
        {
            get
            {
                return currentScreen;
            }

            // Assigning the current screen again does nothing, which also absorbs re-entrant
            // assignments from subclasses. Assigning null hides the current screen and shows
            // nothing; PreviousScreen changes only when there was a screen to hide.
            set
            {
                if (currentScreen == value)
                {
                    return;
                }

                if (currentScreen != null)
                {
                    previousScreen = currentScreen;
                    currentScreen.Hide();
                }
                currentScreen = value;
                if (currentScreen != null)
                {
                    currentScreen.Show();
                }
                OnScreenChanged(currentScreen);

                if (CurrentScreenChangedEH != null)
                    CurrentScreenChangedEH(currentScreen);
            }
        }

        protected virtual void OnScreenChanged(IGuiScreen current)
        {
        }
    }
}
