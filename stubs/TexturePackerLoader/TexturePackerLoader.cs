// Stands in for the TexturePackerLoader plug-in: only its namespace, which two legacy scripts import
// (Assets/PauseMenu.cs, Assets/OutMoves.cs) without using any member. A namespace reaches another assembly only
// through a type, hence the internal marker.
namespace TexturePackerLoader
{
	internal static class NamespaceMarker
	{
	}
}
