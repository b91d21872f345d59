/*
 * Tutorial step states; inactive aliases idle, so both equal zero.
 */
namespace BAT.Tutorial
{
    public enum TypeOfTutStepState
    {
        idle,
        active,
        finished,
        inactive = idle
    }
}
