namespace BAT
{
    /// <summary>
    /// Marker for serializable game data (classes and structs) that SData.Copy and IDataUser work with.
    /// </summary>
    public interface ISData
    {
    }
}
