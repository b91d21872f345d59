/*
 * Enumerates the account types that backend login and linking calls take.
 */
namespace BAT.Backend
{
    public enum TypeOfAccount
    {
        DeviceId,
        GoolgeAccount,
        Facebook,
        Steam,
        GameCenter,
        PlayFab,
        Twitch,
        Email,
        Kongregate,
    }
}
