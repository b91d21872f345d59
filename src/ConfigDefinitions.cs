/*
 * Names config sets and defines loading steps as bit flags, with All as their union.
 */
namespace BAT {

	public enum TypeOfConfigs {
		Release,
		GameDev,
		ReleaseEven,
		Dev
	}

	[System.Flags]
	public enum TypeOfLoadingProgress {
		Nothing = 0,
		Version = 1 << 0,
		Login = 1 << 1,
		Configs = 1 << 2,
		Audio = 1 << 3,
		All = Version | Login | Configs | Audio
	}
}
