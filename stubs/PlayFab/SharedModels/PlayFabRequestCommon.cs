// Stand-in for PlayFab.SharedModels.PlayFabRequestCommon (PlayFab SDK): base of the request models.
namespace PlayFab.SharedModels
{
    public class PlayFabRequestCommon
    {
    }
}
