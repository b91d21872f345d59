/*
 * Mission and combat vocabulary: the module types a mission is built from, how a player enters,
 * effect durations and their triggers, damage and target kinds, push or pull movement, magic
 * effect parts, part progress states and mission categories.
 */
using UnityEngine;

namespace BAT {
	public enum TypeOfMissionModule {
		/// <summary>
		/// none is 0, so an unset module type field reads as none.
		/// </summary>
		none,
		battle,
		enemyIn,
		dialog,
		narration,
		playerIn,
		playerInSpecial,
		playerOut,
		restZone,
		transformation,
		changeLocation,
		phoneBooth
	}

	public enum PlayerInAnimType {
		straight,
		teleport
	}

	public enum TypeOfDuration {
		Immediate,
		TurnsDuration,
		TriggerDuration
	}

	public enum TypeOfTriggerDuration {
		NextTurn,
		DamageReceived,
		DamageDone,
		EndOfBattle
	}

	public enum TypeOfDamage {
		RecoveryOne,
		RacoveryAll,
		RaiseOne,
		RaiseAll,
		AttackOneNear,
		AttackOneRanged,
		AttackAll,
		AttackAllPartly
	}

	public enum TypeOfUnit {
		Player,
		Friend,
		AI
	}

	public enum TypeOfTarget {
		self,
		friend,
		enemy,
		allFriends,
		allEnemies
	}

	public enum TypeOfMovement {
		push,
		pull
	}

	public enum TypeOfMagicPart {
		critical,
		damage,
		damageBuff,
		criticalBuff,
		defenseBuff,
		healthBuff,
		attackMod,
		statusEffect,
		lastingEffect,
		initiativeBuff,
		attackBuff,
        revival
    }

    /// <summary>
    /// idle is 0, so an unset TypeOfPartState field reads as idle.
    /// </summary>
    public enum TypeOfPartState {
        idle,
        inProgress,
        finished,
        lost
    }

    public enum TypeOfMission
    {
        quest,
        dungeon,
        daily,
        tutorial
    }
}
