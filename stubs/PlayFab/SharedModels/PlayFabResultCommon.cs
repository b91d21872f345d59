// Stand-in for PlayFab.SharedModels.PlayFabResultCommon (PlayFab SDK): base of the result models.
namespace PlayFab.SharedModels
{
    public class PlayFabResultCommon
    {
        /// <summary>
        /// The request this result answers.
        /// </summary>
        public PlayFabRequestCommon Request;
    }
}
