/*
 * Backend operation kinds, passed as the first argument of the error event.
 */
namespace BAT.Backend
{
    public enum TypeOfBackendOperation
    {
        Login,
        Linking,
        UpdateUserData,
        ModifyCurrency,
        Catalog,
        ServerTime,
        Friends,
        CloudScript
    }
}
