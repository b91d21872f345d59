/*
 * UI state kinds: cell highlights, animation states, battle text outcomes, and whether a battle
 * animation is permanent, periodic or one-time.
 */
namespace BAT {

	public enum TypeOfCellSelection {
		None,
		Current,
		Ally,
		Enemy,
		EnemySelection
	}

	public enum TypeOfAnimationState {
		None,
		Active,
		Idle,
		Intro,
		Outro,
		Hidden
	}

	public enum TypeOfBattleTextAnimation {
		divine,
		dodge,
		affected,
		miss,
		resisted
	}

	public enum TypeOfBattleAnimation {
		permanent,
		periodic,
		onetime
	}
}
