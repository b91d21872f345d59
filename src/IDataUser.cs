/*
 * Objects that load from and export a typed ISData record.
 */
using UnityEngine;

namespace BAT {
	public interface IDataUser<T> where T : ISData {
		void Init(T data);
		T GetSData();
	}

}
