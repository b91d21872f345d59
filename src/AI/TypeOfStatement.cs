/*
 * Enumerates comparison operators; equal is an alias sharing the equals value.
 */
namespace BAT.AI
{
    public enum TypeOfStatement
    {
        equals,
        notEquals,
        moreThan,
        moreOrEqualsThan,
        lessThan,
        lessOrEqualsThan,
        equal = equals
    }
}
