/*
 * Runs the intro cinematic and then the tutorial dialog. Awake wires the skip button and loads the
 * main character's default view, so the intro's character graphic uses that skeleton and its idle
 * animation. Start plays the intro music. OnAnimationFinished builds a DialogPart for the current
 * tutorial step and shows it. When that dialog reports finished, the dialog window is hidden and
 * TutorialManager finishes the step.
 */
using System;
using BAT.Tutorial;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class IntroController : MonoBehaviour
    {
        public string AudioClip = "intro_cinematic";

        private const string stepId = "intoScene";
        public float MusicDelay;
        private Animator introAnimator;
        private Button skipButton;
        private bool isLoaded;
        
        public SkeletonGraphic PlayerCharacter;
        float progress;
        
        bool isDialogInited;
        DialogPart tutorialDialog;
        
        void Awake()
        {
            introAnimator = GetComponent<Animator>();
            skipButton = GetComponentInChildren<Button>(true);
            skipButton.onClick.AddListener(OnContinueClick);
            
            var mainCharacterId = Singleton<PlayerManager>.Instance.MainCharacter.dataId;
            var characterView = Singleton<CharacterViewManager>.Instance.GetCharacterViewData(mainCharacterId);
            var character = Singleton<ContentLoader>.Instance.Load<BattleCharacter>(characterView.defaultViewId);
            PlayerCharacter.skeletonDataAsset = character.Animation.skeletonDataAsset;
            PlayerCharacter.Initialize(true);
            // new Color() has every channel at zero, so the character starts fully transparent.
            PlayerCharacter.color = new Color();
            PlayerCharacter.startingLoop = true;
            PlayerCharacter.startingAnimation = character.View.IdleAnim;
        }

        void Start()
        {
            Singleton<GameSoundManager>.Instance.PlayClip(AudioClip, TypeOfSound.music);
        }

        public float Progress
        {
            get => progress;
            private set
            {
                if (Mathf.Abs(progress - value) < 0.000001f)
                    return;
                
                progress = value;
            }
        }

        void OnContinueClick()
        {
            introAnimator.SetTrigger("skip");
        }

        public void OnAnimationFinished()
        {
            // This guard builds the dialog only once, even if the finish callback fires again.
            if (isDialogInited) return;
            isDialogInited = true;
            
            var tutorialDialogObject = new GameObject("dialog");
            tutorialDialog = tutorialDialogObject.AddComponent<DialogPart>();
            tutorialDialog.StateChanged += OnTutDialogStateChanged;
            // The dialog to play is the one named by the current tutorial step's connected data
            // id.
            var dialogId = Singleton<TutorialManager>.Instance.CurrentStep.StepData.connectedDataId;
            tutorialDialog.sData = Singleton<MissionManager>.Instance.GetDialog(dialogId);
            tutorialDialog.Init();
            // The part is set up by hand: its data is assigned first, then Init runs, then
            // StartPart.
            tutorialDialog.StartPart();
            
            Singleton<GuiDialogPart>.Instance.Dialog = tutorialDialog;
            Singleton<GuiDialogPart>.Instance.Show();
        }

        void OnTutDialogStateChanged(EncounterPart sender, TypeOfPartState previousValue, TypeOfPartState newValue)
        {
            // Only the finished state ends the step; other state changes are ignored.
            if(newValue == TypeOfPartState.finished)
            {
                Singleton<GuiDialogPart>.Instance.Hide();
                Singleton<TutorialManager>.Instance.FinishStep(Singleton<TutorialManager>.Instance.CurrentStep.StepData.dataId);
            }
        }
    }
}
