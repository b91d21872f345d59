/*
 * Tags an AI template part as a branch, spell or target node.
 */
namespace BAT.AI {
	public enum TypeOfAITemplatePart {
		branch,
		spell,
		target
	}
}
