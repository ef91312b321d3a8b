/// <summary>
/// Opacity controller added at run time to map icons that can fade.
/// </summary>
public class WorldMapOpacityController : PPOpacityController
{}
