namespace BAT
{
    /// <summary>
    /// A battle module: starts the combat with the parties placed on the mission's fields and
    /// turns its outcome into the module state (won: finished, lost: lost).
    /// </summary>
    public class BattlePart : EncounterPart
    {
        private CombatManager _combat;

        public sBattle sData { get; set; }

        public override void Init()
        {
            IsInited = sData != null;
        }

        public override void StartPart()
        {
            _combat = CombatManager.Instance;
            _combat.ResetBattle();
            _combat.BattleWin += OnBattleWin;
            _combat.BattleLoose += OnBattleLoose;
            State = TypeOfPartState.inProgress;
            _combat.Init();
        }

        private void OnBattleWin()
        {
            Unsubscribe();
            State = TypeOfPartState.finished;
        }

        private void OnBattleLoose()
        {
            Unsubscribe();
            State = TypeOfPartState.lost;
        }

        private void Unsubscribe()
        {
            if (_combat == null)
                return;
            _combat.BattleWin -= OnBattleWin;
            _combat.BattleLoose -= OnBattleLoose;
            _combat = null;
        }

        private void OnDestroy()
        {
            Unsubscribe();
        }
    }
}
