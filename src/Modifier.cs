namespace BAT
{
    /// <summary>
    /// A change applied to a field object (see FieldObject.ApplyModifiers).
    /// </summary>
    public class Modifier
    {
    }
}
