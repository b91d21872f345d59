// Stand-in for PlayFab.PlayFabErrorCode (PlayFab SDK): the error codes the stand-in server answers with.
namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        InvalidParams,
        AccountNotFound,
        InvalidUsernameOrPassword,
        NotAuthenticated,
        AccountAlreadyLinked,
        LinkedAccountAlreadyClaimed,
        CloudScriptNotFound
    }
}
