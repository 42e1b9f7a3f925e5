// Stand-in for NaughtyAttributes: [Button] only draws a button in the Unity editor's inspector.
namespace NaughtyAttributes
{
    public class ButtonAttribute : System.Attribute { }
}
