// Stand-in for PlayFab.PlayFabError (PlayFab SDK): why a call failed.
namespace PlayFab
{
    public class PlayFabError
    {
        public int HttpCode;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
    }
}
