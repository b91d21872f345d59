/*
 * Matches MonoBehaviour's own gameObject and transform properties, so any MonoBehaviour subclass
 * satisfies it with no extra code.
 */
using UnityEngine;

namespace BAT {
	public interface IMonoInterface {
		GameObject gameObject { get; }
		Transform transform { get; }
	}
}
