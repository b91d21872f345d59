namespace PlayFab
{
    /// <summary>
    /// Two plugin roles, numbered 0 and 1 by position.
    /// </summary>
    public enum PluginContract
    {
        PlayFab_Serializer,
        PlayFab_Transport
    }
}
