/*
 * Contract for a named config that saves itself and loads from data of DataType.
 */
using UnityEngine;

namespace BAT {
	public interface IConfigManager {
		string ConfigName { get; }
        object SaveToConfig();
		void Init(object data);
		System.Type DataType { get; }
	}
}
