/*
 * Serializable data for the tutorial: the config with phases, soft steps, step numbers and the
 * tutorial quest, plus the progress record saved to the backend.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using BAT.Challenges;
namespace BAT.Tutorial {
    [Serializable]
    public class sTutorialManager
    {
        public sDailyQuest tutorialQuest;
        /// <summary>
        /// Phase order matters, because TutorialManager resumes and advances by list index.
        /// </summary>
        public List<sTutorialPhase> phases = new List<sTutorialPhase>();
        public List<sTutorialStep> softSteps = new List<sTutorialStep>();
        public List<sStepNumber> stepNumbers = new List<sStepNumber>();
    }

    [Serializable]
    public class sStepNumber
    {
        public string stepId;
        public int number;
    }

    [Serializable]
    public class sTutorialCombatTurn
    {
        /// <summary>
        /// characterId and target may hold the placeholder player, which SetPlayerId replaces with
        /// the main character's id.
        /// </summary>
        public string characterId;
        public string spellId;
        public string target;
        public bool isNeedToSelect;
        public bool isFixedTarget;
        public string attackResult;
        public bool isControlResultHealth;
        public int resultHealthPercent;
    }

    [Serializable]
    public class sTutorialProgress
    {
        public bool isHardFinished;
        public bool isSoftFinished;
        public bool isCharacterSelected;
        public bool isTutorialQuestCompleted;
        /// <summary>
        /// Holds the partType of the last finished phase, not a step id; SetTutorialProgress
        /// resumes at the phase after it.
        /// </summary>
        public string lastFinishedStep;
        /// <summary>
        /// Names of finished TypeOfSoftTutStep values, as written by FinishSoftStep.
        /// </summary>
        public List<string> finishedSoftSteps = new List<string>();
    }

    [Serializable]
    public class sTutorialStep
    {
        public string dataId;
        public string connectedDataId;
        public List<sTutCondition> conditions;
    }

    [Serializable]
    public class sTutorialPhase
    {
        public string partType;
        public string sceneName;
        public string connectedDataId;
        public List<sTutorialCombatTurn> combatSequence;
        public List<sTutorialStep> steps = new List<sTutorialStep>();
    }

    [Serializable]
    public class sTutCondition : ISData
    {
        /// <summary>
        /// Parsed into a TypeOfTutCondition, and a name that does not parse counts as met. value is
        /// compared as a string, and "player" in it is replaced by the main character's id.
        /// </summary>
        public string condition;
        public string targetType;
        public string value;
        public bool inverted;
    }
}
