/*
 * Wraps a fill image and optional labels as a progress bar, whose full state swaps the bar colour
 * and shows an arrow image.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace BAT
{
	public class GuiProgressBarWithArrow : MonoBehaviour
	{
		public Image ProgressImage;
		public TextMeshProUGUI ProgressTextComp;

		public Color MainColor;
		public Color FullColor;

		public Image FullArrow;
		public TextMeshProUGUI ArrowTextComp;

		private float progress;
		private bool isFull;

	    public float Progress
	    {
	        get { return progress; }
	        set {
	            progress = value;
	            // The stored value stays unclamped while the fill is clamped: setting 1.3 fills
	            // the bar completely, but Progress still returns 1.3.
	            ProgressImage.fillAmount = Mathf.Clamp01(progress);
	        }
	    }

	    public bool IsFull
	    {
	        get { return isFull; }
	        set
	        {
	            isFull = value;
	            FullArrow.gameObject.SetActive(isFull);
	            ProgressImage.color = isFull ? FullColor : MainColor;
	        }
	    }

	    public string ProgressText
	    {
	        // A missing text component is tolerated: reads return an empty string and writes are
	        // ignored.
	        get { return ProgressTextComp != null ? ProgressTextComp.text : string.Empty; }
	        set { if(ProgressTextComp != null) ProgressTextComp.text = value; }
	    }

	    public string ArrowText
	    {
	        get { return ArrowTextComp != null ? ArrowTextComp.text : string.Empty; }
	        set { if(ArrowTextComp != null) ArrowTextComp.text = value; }
	    }
	}
}
