// Stand-in for UnityEngine.Canvas (Unity engine): the root of a UI hierarchy; enabling it shows its UI, nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}
