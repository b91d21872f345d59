/*
 * While the hard tutorial is unfinished, shows the child screen whose step id matches each active
 * step, hides it when the step finishes, and chains screens via NextScreen before finishing the
 * step. Soft screens are only gathered for lookup; subscriptions end when a scene starts loading.
 */
using BAT;
using UnityEngine;

namespace BAT.Tutorial
{
    public class TutorialMenuManager : Singleton<TutorialMenuManager>
    {
		private bool _isHardTutorial;
		private bool _isSoftTutorial;

		private TutorialScreen[] _tutorialScreens;
		private TutorialScreen _currentTutScreen;
		private TutorialSoftScreen[] _softScreens;

	    void Awake()
	    {
			Init();
		}

		// Use this for initialization
		private void Init () 
		{
			_isHardTutorial = !TutorialManager.Instance.IsHardFinished;
			_isSoftTutorial = !TutorialManager.Instance.IsSoftFinished;

			if (_isHardTutorial)
			{
				TutorialManager.Instance.StepChanged += OnStepChanged;
				TutorialManager.Instance.StepStateChanged += OnStepChanged;
				GameManager.Instance.StartSceneLoadingEH += OnSceneLoading;
				_tutorialScreens = GetComponentsInChildren<TutorialScreen>(true);
				// Runs once for the current step so that a step already active when this object
				// wakes up gets its screen.
				OnStepChanged(TutorialManager.Instance.CurrentStep);
				
			}

			if (_isSoftTutorial)
			{
				_softScreens = GetComponentsInChildren<TutorialSoftScreen>(true);
			}
		}

		private void OnSceneLoading(string sceneName)
		{
			TutorialManager.Instance.StepChanged -= OnStepChanged;
			TutorialManager.Instance.StepStateChanged -= OnStepChanged;
			GameManager.Instance.StartSceneLoadingEH -= OnSceneLoading;
		}

		private void OnStepChanged(TutoriaHardStep step)
		{
			string stepId = step.StepData.dataId;

			if (step.State == TypeOfTutStepState.active)
			{
				TutorialScreen tutScreen = null;

				foreach (var tutorialScreen in _tutorialScreens)
				{
					if (tutorialScreen.StepId == stepId)
					{
						tutScreen = tutorialScreen;
						break;
					}
				}

				// The old screen is hidden whenever a different screen takes over; if no screen
				// matches, tutScreen is null and the old one is still hidden.
				if (_currentTutScreen != null && _currentTutScreen.IsActive && _currentTutScreen != tutScreen)
				{
					_currentTutScreen.Hide();
				}

				_currentTutScreen = tutScreen;

				if (_currentTutScreen != null)
				{
					_currentTutScreen.Show(OnGuiScreenFinish);
				}
				else
				{
					Debug.Log("No tutorial screen. StepId: " + stepId);
				}
			}
			else if(step.State == TypeOfTutStepState.finished)
			{
				// A finished step hides its screen only if that screen is still showing this step
				// and is not flagged to stay visible.
				if (_currentTutScreen != null && _currentTutScreen.IsActive && _currentTutScreen.StepId == stepId)
				{
					if (!_currentTutScreen.IsDontHide)
					{
						_currentTutScreen.Hide();
					}
				}
			}
		}

		public TutorialSoftScreen GetSoftScreen(TypeOfSoftTutStep stepId, int index = 0)
		{
			foreach (var softScreen in _softScreens)
			{
				if (softScreen.StepId == stepId && softScreen.Index == index) return softScreen;
			}
			return null;
		}

		private void OnGuiScreenFinish(TutorialScreen tutScreen)
		{
			// Chained screens show in turn under the same step; only the last one in the chain
			// reports the step finished.
			if (tutScreen.NextScreen != null)
			{
				_currentTutScreen = tutScreen.NextScreen;
				_currentTutScreen.Show(OnGuiScreenFinish);
			}
			else
			{
                TutorialManager.Instance.FinishStep(tutScreen.StepId);
            }
		}

		private void UpdateControls () 
		{
		
		}
	}
}
