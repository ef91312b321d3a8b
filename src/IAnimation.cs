/// <summary>
/// A handle on a running creature animation; Retain keeps it valid while it is polled.
/// </summary>
public interface IAnimation
{
	void Retain();
	void Release();
	string currentEvent { get; }
	bool isFinished { get; }
}
