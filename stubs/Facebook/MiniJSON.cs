// Stand-in for the MiniJSON namespace that the Facebook SDK ships; the game only imports it.
namespace MiniJSON
{
    internal static class Json { }
}
