/*
 * A GUI screen that shows or hides itself and reports flags for the controls and currency panels.
 */
namespace BAT {

	public interface IGuiScreen {
		bool IsActive { get; }
		bool IsControlsPanel { get; }
		bool IsCurrencyPanel { get; }
		void Show();
		void Hide();
	}
}
