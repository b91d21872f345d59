/*
 * A pooled object gets a callback on return and reports whether it can be used.
 */
using UnityEngine;

public interface IPoolable{
	void OnReturnToPool ();

	bool CanUse { get; }
}
