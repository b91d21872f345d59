/*
 * Enumerates buff categories, from none through specific stats to any.
 */
namespace BAT.AI
{
    public enum TypeOfBuff
    {
        none,
        critical,
        damage,
        defense,
        dot,
        health,
        initiative,
        statusEffect,
        attack,
        any
    }
}
