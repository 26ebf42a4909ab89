// Stand-in for TextMesh Pro (namespace only: the project imports TMPro but uses none of its types).
namespace TMPro
{
    /// <summary>Placeholder so that `using TMPro;` compiles.</summary>
    public static class TMPro_Placeholder
    {
    }
}
