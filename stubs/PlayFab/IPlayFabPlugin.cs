// Stand-in for PlayFab.IPlayFabPlugin (PlayFab SDK): marker of the SDK's plug-ins.
namespace PlayFab
{
    public interface IPlayFabPlugin
    {
    }
}
