/*
 * One stat row made of a text value and a background image. UpdateView recolors the current text
 * by the sign of delta, using the positive or negative color, and leaves it unchanged at zero.
 */
namespace BAT
{
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class GuiTextParameter : MonoBehaviour
	{
	public	 TextMeshProUGUI	ParameterValue;
	public	 Image			ValueBG;

		/// <summary>
		/// The colors are fetched once, on the first UpdateView.
		/// </summary>
		bool _isInited;
		Color _posColor, _negColor;

		void Init()
		{
			if (_isInited)
			{
				return;
			}

			_isInited = true;
			_posColor = LocalizationManager.Instance.PositiveColor;
			_negColor = LocalizationManager.Instance.NegativeColor;
		}

		public void UpdateView(float delta)
		{
			Init();
			if (delta > 0f)
			{
				ParameterValue.text = ParameterValue.text.ToStringColorize(_posColor);
			}
			else if (delta < 0f)
			{
				ParameterValue.text = ParameterValue.text.ToStringColorize(_negColor);
			}
		}
	}
}
