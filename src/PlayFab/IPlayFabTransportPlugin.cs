/*
 * Transport plugin that also stores the auth key and entity token.
 */
namespace PlayFab
{
    public interface IPlayFabTransportPlugin : ITransportPlugin, IPlayFabPlugin
    {
        string AuthKey { get; set; }

        string EntityToken { get; set; }
    }
}
