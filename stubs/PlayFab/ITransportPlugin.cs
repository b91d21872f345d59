// Stand-in for PlayFab.ITransportPlugin (PlayFab SDK): marker of the SDK's transport plug-ins.
namespace PlayFab
{
    public interface ITransportPlugin
    {
    }
}
