/*
 * Runs the teleport stage of an encounter: each living fighter gets a pooled Spine effect drawn
 * just above it and starts its teleport animation after a delay, and the stage finishes once the
 * longest delay plus the animation time has passed. TeleportPart plays one direction, in or out,
 * for every fighter, with start delays drawn at random. A delayed call and the per-frame Update
 * can both start a fighter, and the stage can also end once every fighter's WhiteSetter has
 * reported AnimationEnd. TeleportPartSpecial only teleports fighters in, reading a per-cell delay
 * and entry style from sData. Both hide the status effect icons in StartPart and hand their pooled
 * effects back before finishing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

namespace BAT
{
    /// <summary>
    /// InitCharactersData must fill charsData before StartPart. StartPart then schedules each
    /// fighter and Update drives the per-fighter states. The stage finishes either on the time
    /// limit in Update or when CheckEnd sees every subscribed fighter report AnimationEnd,
    /// whichever comes first.
    /// </summary>
    public class TeleportPart : EncounterPart
    {
        public enum TypeOfTeleport
        {
            Out,
            In
        }

        public enum TypeOfTeleportState
        {
            None,
            Out,
            In
        }
        /// <summary>
        /// Starts at None, so the first assignment from Update always differs and runs the change
        /// logic once.
        /// </summary>
        private TypeOfTeleportState teleportState ;

        public TypeOfTeleportState TeleportState
        {
            get { return teleportState; }
            set
            {
                // This guard matters because Update assigns the state every frame. Without it,
                // the sound and the state-change handler would repeat on every frame.
                if(teleportState == value)
                    return;
                teleportState = value;
                OnTeleportStateChanged();
                // The state names double as sound clip names: entering In plays the TeleportIn
                // clip, entering Out plays TeleportOut, and None plays nothing.
                if (teleportState == TypeOfTeleportState.In)
                {
                    Singleton<GameSoundManager>.Instance.PlayClip(teleportInAnimState, TypeOfSound.sfx);
                }
                else if (teleportState == TypeOfTeleportState.Out)
                {
                    Singleton<GameSoundManager>.Instance.PlayClip(teleportOutAnimState, TypeOfSound.sfx);                    
                }
            }
        }

        /// <summary>
        /// Runs on every real change of TeleportState, and both directions do the same thing. Each
        /// fighter gets a fresh start time up to StartDelayRange seconds from now and goes back to
        /// idle, so UpdateAnimation starts it again once that time is reached. For example, at
        /// Time.time 12 with StartDelayRange 0.5, a fighter may be given 12.31. Subscribers are
        /// notified only after the fighters are reset.
        /// </summary>
        private void OnTeleportStateChanged()
        {
            float currentTime = Time.time;
            switch (teleportState)
            {
                case TypeOfTeleportState.Out:
                    for (int i = 0; i < charsData.Count; i++)
                    {
                        var charData = charsData[i];
                        charData.startTime = currentTime + Random.Range(0f, StartDelayRange);
                        charData.State = TypeOfPartState.idle;
                    }
                    break;
                case TypeOfTeleportState.In:
                    for (int i = 0; i < charsData.Count; i++)
                    {
                        var charData = charsData[i];
                        charData.startTime = currentTime + Random.Range(0f, StartDelayRange);
                        charData.State = TypeOfPartState.idle;
                    }
                    break;
            }

            // Copying the delegate to a local first means a subscriber removing itself between the
            // null check and the call can't make the call throw.
            Action<TeleportPart, TypeOfTeleportState> handler = TeleportStateChanged;
            if (handler != null)
            {
                handler(this, teleportState);
            }
        }

        public event Action<TeleportPart, TypeOfTeleportState> TeleportStateChanged;

        /// <summary>
        /// Picks the duration used by StartPart, as well as the animation name and sound used while
        /// updating.
        /// </summary>
        public TypeOfTeleport TeleportType = TypeOfTeleport.In;

        /// <summary>
        /// Upper bound, in seconds, of the random start delay for each fighter. It is also added to
        /// the stage's overall time limit in Update.
        /// </summary>
        public float StartDelayRange = 0.5f;
        public string TeleportSpineId = "teleport_rectangle";
        /// <summary>
        /// Durations are in seconds at normal animation speed. StartPart divides the chosen one by
        /// AnimationSpeed for the stage limit, while UpdateAnimation uses the undivided value for
        /// each fighter.
        /// </summary>
        public float TeleportInDurartion = 0.74f;
        public float TeleportOutDuration = 0.74f;
        public float OutInPauseDuration = 1f;

        private const string teleportInAnimState = "TeleportIn";
        private const string teleportOutAnimState = "TeleportOut";

        /// <summary>
        /// Set by StartPart; Update measures the stage limit from it.
        /// </summary>
        private float startTime;
        /// <summary>
        /// The selected duration, already divided by AnimationSpeed.
        /// </summary>
        private float teleportDuration;

        /// <summary>
        /// Per-fighter record: the fighter, its pooled teleport effect, the time it may start and
        /// its own progress state, which goes idle, then inProgress, then finished.
        /// </summary>
        public class CharAnimData
        {
            public BattleCharacter BCharacter;
            public SkeletonAnimation TeleportAnim;

            public float startTime;
            public TypeOfPartState State;
            public bool inPlayed;
            public bool outPlayed;
        }

        /// <summary>
        /// Filled by InitCharactersData and read by every other step; entries hold their pooled
        /// effects until the stage ends.
        /// </summary>
        private List<CharAnimData> charsData = new List<CharAnimData>();
        /// <summary>
        /// Number of fighters still waiting to report AnimationEnd; CheckEnd finishes the stage
        /// when it reaches zero.
        /// </summary>
        private int _charactersCount = 0;

        /// <summary>
        /// Prepares a record for each living fighter, while dead ones get no record and are left
        /// out of the count. Records are appended to charsData, and only the counter is reset here.
        /// </summary>
        protected void InitCharactersData(List<BattleCharacter> characters)
        {
            _charactersCount = 0;
            foreach (var battleCharacter in characters)
            {
                if (battleCharacter.IsAlive)
                {
                    var newData = new CharAnimData();
                    newData.BCharacter = battleCharacter;
                    var teleportSpine = Parent.TeleportPool.GetObject();
                    newData.TeleportAnim = teleportSpine;

                    // The effect is placed on the fighter and takes its sorting layer with the
                    // order plus one, so it draws directly over that fighter; for example, sorting
                    // order 5 gives the effect 6.
                    teleportSpine.transform.position = newData.BCharacter.Transf.position;

                    var renderer = teleportSpine.GetComponent<Renderer>();

                    renderer.sortingLayerName = battleCharacter.Renderer.sortingLayerName;
                    renderer.sortingOrder = battleCharacter.Renderer.sortingOrder + 1;

                    // Each subscription made here is undone in CheckEnd.
                    newData.BCharacter.WhiteSetter.AnimationEnd += OnCharacterAnimationEnd;
                    charsData.Add(newData);
                    _charactersCount++;
                }
            }
        }

        /// <summary>
        /// Runs once per AnimationEnd from a subscribed fighter. With three fighters, the third
        /// call brings the count from 1 to 0 and lets CheckEnd finish the stage.
        /// </summary>
        private void OnCharacterAnimationEnd()
        {
            _charactersCount--;
            CheckEnd();
        }

        /// <summary>
        /// Does nothing while any fighter is still counted. At zero it unsubscribes every fighter,
        /// clears the white value, returns each effect to the pool and finishes the stage.
        /// </summary>
        private void CheckEnd()
        {
            if (_charactersCount > 0)
            {
                return;
            }

            foreach (var charData in charsData)
            {
                charData.BCharacter.WhiteSetter.AnimationEnd -= OnCharacterAnimationEnd;
                charData.BCharacter.WhiteSetter.SetWhite(0);
                Parent.TeleportPool.ReturnToPool(charData.TeleportAnim);
                charData.TeleportAnim = null;
            }

            State = TypeOfPartState.finished;
        }

        /// <summary>
        /// Only sets the flag; repeated calls do nothing.
        /// </summary>
        public override void Init()
        {
            if (IsInited)
            {
                return;
            }


            IsInited = true;
        }
        
        /// <summary>
        /// Starts the stage, scaling the duration by the global AnimationSpeed. For example,
        /// TeleportInDurartion 0.74 at speed 2 gives 0.37, so with StartDelayRange 0.5, Update ends
        /// the stage once more than 0.87 s have passed since startTime.
        /// </summary>
        public override void StartPart()
        {
            startTime = Time.time;

            switch (TeleportType)
                {
                    case TypeOfTeleport.Out:
                        teleportDuration = TeleportOutDuration;
                        break;
                    case TypeOfTeleport.In:
                        teleportDuration = TeleportInDurartion;
                        break;
                }

            teleportDuration /= Singleton<TimeManager>.Instance.AnimationSpeed;
            State = TypeOfPartState.inProgress;
            // Hides the status effect icons under the controller's ActiveRoot for the length of
            // the teleport.
            Singleton<StatusEffectAnimationController>.Instance.HideActive();

            foreach (var charData in charsData)
            {
                charData.State = TypeOfPartState.idle;

                // Each fighter gets its own delay between 0 and StartDelayRange, which is handed
                // with the record to InvokeAction for StartCharacterAnimation.
                float startCharTime = Random.Range(0, StartDelayRange);

                this.InvokeAction(StartCharacterAnimation, startCharTime, charData);
            }
        }

        /// <summary>
        /// Starts one fighter: it runs the Spine effect once at the current animation speed, plays
        /// the direction's state on the fighter's Animator and calls OnTeleportFinished. It then
        /// marks the record inProgress, so that neither this path nor UpdateAnimation starts the
        /// fighter a second time.
        /// </summary>
        private void StartCharacterAnimation(CharAnimData charData)
        {
            // Update may have started this fighter already, or the part may have finished.
            if (State != TypeOfPartState.inProgress || charData.State != TypeOfPartState.idle)
            {
                return;
            }

            charData.TeleportAnim.timeScale = Singleton<TimeManager>.Instance.AnimationSpeed;

            charData.TeleportAnim.gameObject.SetActive(true);
            // Reinitializes the pooled skeleton before the non-looping effect animation is set on
            // track 0.
            charData.TeleportAnim.Initialize(true);
            charData.TeleportAnim.state.SetAnimation(0, TeleportSpineId, false);

            var animationName = TeleportType == TypeOfTeleport.Out ? teleportOutAnimState : teleportInAnimState;
            charData.BCharacter.Animator.Play(animationName);
            charData.BCharacter.Animator.enabled = true;

            charData.BCharacter.OnTeleportFinished();
            charData.State = TypeOfPartState.inProgress;
        }

        /// <summary>
        /// Per-frame driver while the stage is inProgress. Assigning TeleportState here triggers
        /// the one-time reset in OnTeleportStateChanged on the first frame; later frames assign the
        /// same value, which the setter ignores.
        /// </summary>
        private void Update()
        {
            if (State != TypeOfPartState.inProgress)
            {
                return;
            }

            var currentTime = Time.time;

            switch (TeleportType)
            {
                case TypeOfTeleport.Out:
                    TeleportState = TypeOfTeleportState.Out;
                    for (int i = 0; i < charsData.Count; i++)
                    {
                        UpdateAnimation(charsData[i], currentTime, TeleportOutDuration, teleportOutAnimState);
                    }
                    break;
                case TypeOfTeleport.In:
                    TeleportState = TypeOfTeleportState.In;
                    for (int i = 0; i < charsData.Count; i++)
                    {
                        UpdateAnimation(charsData[i], currentTime, TeleportInDurartion, teleportInAnimState);
                    }
                    break;
            }

            // The stage ends on time, whatever each fighter's own state is. Every fighter's white
            // value is cleared and every effect goes back to the pool before the state changes.
            if (currentTime > startTime + StartDelayRange + teleportDuration)
            {
                foreach (var charData in charsData)
                {
                    charData.BCharacter.WhiteSetter.SetWhite(0);
                    Parent.TeleportPool.ReturnToPool(charData.TeleportAnim);
                    charData.TeleportAnim = null;
                }

                State = TypeOfPartState.finished;
            }
        }

        /// <summary>
        /// Per-frame step for one fighter. Before its start time nothing happens, and on the first
        /// frame at or after it the animations start just as in StartCharacterAnimation. Once more
        /// than duration seconds have passed since the start time, the record is marked finished;
        /// for example, start 10.2 and duration 0.74 give finished from just after 10.94.
        /// </summary>
        private void UpdateAnimation(CharAnimData charData, float currentTime, float duration, string animationName)
        {
            if (currentTime < charData.startTime)
            {
                return;
            }

            if (charData.State == TypeOfPartState.idle)
            {
                charData.TeleportAnim.timeScale = Singleton<TimeManager>.Instance.AnimationSpeed;


                charData.TeleportAnim.gameObject.SetActive(true);
                charData.TeleportAnim.Initialize(true);
                
                charData.TeleportAnim.state.SetAnimation(0, TeleportSpineId, false);
                
              
                charData.BCharacter.Animator.Play(animationName);
                charData.BCharacter.Animator.enabled = true;

                charData.BCharacter.OnTeleportFinished();
                charData.State = TypeOfPartState.inProgress;
            }

            if (currentTime > charData.startTime + duration)
            {
                charData.State = TypeOfPartState.finished;
            }
        }
    }

    /// <summary>
    /// Teleport-in stage driven by sData. InitCharactersData runs inside StartPart, and the
    /// per-fighter delays read there only become absolute times when the state turns inProgress.
    /// </summary>
    public class TeleportPartSpecial : EncounterPart
    {
        public class CharAnimationData
        {
            public BattleCharacter BCharacter;
            public SkeletonAnimation TeleportAnim;
            public float startTime;
            public TypeOfPartState State;
            public bool inPlayed;
            /// <summary>
            /// False for fighters whose entry style is not teleport; they get no effect and are
            /// skipped in Update.
            /// </summary>
            public bool isNeedAnimation;
        }

        public sPlayerInSpecial sData { get; set; }

        public enum TypeOfTeleportState
        {
            None,
            Out,
            In,
            Wait
        }

        private void OnTeleportStateChanged()
        {
        }

        /// <summary>
        /// On inProgress, each stored delay is shifted by the current time into an absolute start
        /// time, and each fighter is reset to idle; for example, delay 0.3 at Time.time 20 becomes
        /// 20.3. This relies on StartPart filling charsData before it sets State. On finished, the
        /// status effect icons hidden by StartPart are shown again.
        /// </summary>
        protected override void OnStateChanged(TypeOfPartState previousvalue, TypeOfPartState newvalue)
        {
            base.OnStateChanged(previousvalue, newvalue);
            switch (newvalue)
            {
                case TypeOfPartState.idle:
                    break;
                case TypeOfPartState.inProgress:
                    float currentTime = Time.time;
                    for (int i = 0; i < charsData.Count; i++)
                    {
                        var charData = charsData[i];
                        charData.startTime += currentTime;
                        charData.State = TypeOfPartState.idle;
                    }
                    break;
                case TypeOfPartState.finished:
                    Singleton<StatusEffectAnimationController>.Instance.ShowActive();
                    break;
            }
        }


        public string TeleportSpineId = "teleport_rectangle";

        /// <summary>
        /// Seconds each teleporting fighter plays, also added to the largest delay for the stage
        /// limit; it is not scaled by animation speed here.
        /// </summary>
        public float teleportDuration = 0.74f;

        private const string teleportInAnimState = "TeleportIn";
        private const string teleportOutAnimState = "TeleportOut";
        private float startTime;

        private List<CharAnimationData> charsData = new List<CharAnimationData>();
        /// <summary>
        /// Largest delay read from sData; it starts at 0, so negative delays never lower it.
        /// </summary>
        private float maxDelay;

        /// <summary>
        /// Builds a record for each living fighter and hides dead ones. A fighter's entry is the
        /// sData position whose number matches its cell. Without one, it enters straight with no
        /// delay, and an entry style that doesn't parse also falls back to straight.
        /// </summary>
        protected void InitCharactersData(List<BattleCharacter> characters)
        {
            for (int i = 0; i < characters.Count; i++)
            {
                BattleCharacter character = characters[i];

                if (character.IsAlive)
                {
                    var newData = new CharAnimationData();
                    newData.BCharacter = character;

                    var charData = sData.positions.FirstOrDefault(x => x.position == character.Cell.Number);
                    if (charData == null)
                    {
                        charData = new sPlayerInItem()
                        {
                            inType = PlayerInAnimType.straight.ToString(),
                            delay = 0f
                        };
                    }

                    PlayerInAnimType inType;
                    if (!charData.inType.TryParseToEnum<PlayerInAnimType>(out inType, true))
                    {
                        inType = PlayerInAnimType.straight;
                    }

                    // Holds the relative delay for now; OnStateChanged turns it into an absolute
                    // time.
                    newData.startTime = charData.delay;

                    if (charData.delay > maxDelay)
                    {
                        maxDelay = charData.delay;
                    }

                    // Fighters not entering by teleport are released at once through
                    // OnTeleportFinished and get no pooled effect, but their delay still counts
                    // toward maxDelay.
                    if (inType != PlayerInAnimType.teleport)
                    {
                        newData.isNeedAnimation = false;
                        newData.BCharacter.OnTeleportFinished();
                    }
                    else
                    {
                        newData.isNeedAnimation = true;

                        var teleportSpine = Parent.TeleportPool.GetObject();

                        newData.TeleportAnim = teleportSpine;

                        // As in TeleportPart, the effect sits on the fighter and draws one sorting
                        // order above it.
                        teleportSpine.transform.position = newData.BCharacter.Transf.position;

                        var renderer = teleportSpine.GetComponent<Renderer>();

                        renderer.sortingLayerName = character.Renderer.sortingLayerName;
                        renderer.sortingOrder = character.Renderer.sortingOrder + 1;
                    }

                    charsData.Add(newData);
                }
                else
                {
                    character.Hide();
                }
            }
        }

        public override void  Init()
        {
           
            if (IsInited)
            {
                return;
            }


            IsInited = true;
        }

        /// <summary>
        /// The order matters: records must exist before State becomes inProgress, because that
        /// state change converts their delays. The fighters come from
        /// Parent.PlayerField.BattleCommand.
        /// </summary>
        public override void StartPart()
        {
            startTime = Time.time;
            InitCharactersData(Parent.PlayerField.BattleCommand);
            State = TypeOfPartState.inProgress;
            Singleton<StatusEffectAnimationController>.Instance.HideActive();
        }

        private void Update()
        {
            if (State != TypeOfPartState.inProgress)
            {
                return;
            }

            float currentTime = Time.time;

            for (int i = 0; i < charsData.Count; i++)
            {
                var charData = charsData[i];
                if (!charData.isNeedAnimation)
                {
                    continue;
                }

                UpdateAnimation(charData, currentTime, teleportDuration, teleportInAnimState);
            }

            // Ends the stage once the largest delay plus teleportDuration has passed; with
            // maxDelay 1.2 and 0.74 that is more than 1.94 s after startTime. Only fighters that
            // got an effect hand one back to the pool.
            if (currentTime > startTime + maxDelay + teleportDuration)
            {
                foreach (var charData in charsData)
                {
                    charData.BCharacter.WhiteSetter.SetWhite(0);
                    if (charData.TeleportAnim != null)
                    {
                        Parent.TeleportPool.ReturnToPool(charData.TeleportAnim);
                        charData.TeleportAnim = null;
                    }
                }

                State = TypeOfPartState.finished;
            }
        }

        /// <summary>
        /// Same timing as TeleportPart.UpdateAnimation, but here the TeleportIn sound plays once
        /// per fighter as its effect starts. A record without an effect still gets the Animator
        /// state and OnTeleportFinished.
        /// </summary>
        private void UpdateAnimation(CharAnimationData charData, float currentTime, float duration, string animationName)
        {
            if (currentTime < charData.startTime)
            {
                return;
            }

            if (charData.State == TypeOfPartState.idle)
            {
                if (charData.TeleportAnim != null)
                {
                    charData.TeleportAnim.gameObject.SetActive(true);
                    charData.TeleportAnim.Initialize(true);
                    charData.TeleportAnim.state.SetAnimation(0, TeleportSpineId, false);
                    Singleton<GameSoundManager>.Instance.PlayClip(teleportInAnimState, TypeOfSound.sfx);
                }
                charData.BCharacter.Animator.Play(animationName);
                charData.BCharacter.Animator.enabled = true;
                charData.BCharacter.OnTeleportFinished();
                charData.State = TypeOfPartState.inProgress;
            }

            if (currentTime > charData.startTime + duration)
            {
                charData.State = TypeOfPartState.finished;
            }
        }
    }
}
