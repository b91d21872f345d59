namespace SimulationUpdate
{
    /// <summary>
    /// Work that the Updater runs once its time stamp has passed.
    /// </summary>
    public delegate void Function();
}
