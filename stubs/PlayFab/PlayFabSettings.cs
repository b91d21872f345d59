// Stand-in for PlayFab.PlayFabSettings (PlayFab SDK): the title id, set by the host.
namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId { get; set; }
    }
}
