/// <summary>
/// Receives the call WaitIcon makes once its wait outlasts timeLimit.
/// </summary>
public interface WaitListener {
	void TimeLimit();
}
