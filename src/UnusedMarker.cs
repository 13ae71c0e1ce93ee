/// <summary>
/// An empty internal class with no members.
/// </summary>
internal class UnusedMarker
{
}
