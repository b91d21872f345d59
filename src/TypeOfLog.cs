/*
 * Selects one of two log categories.
 */
namespace BAT {

	public enum TypeOfLog {
		Dalmevan,
		Landenia
	}
}
