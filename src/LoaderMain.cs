/// <summary>
/// The book's main loading screen ("Prefabs/LoaderMain"); Loader does the work.
/// </summary>
public class LoaderMain : Loader
{}
