/// <summary>
/// PreLoading calls these when its loading view is shown and hidden.
/// </summary>
public interface PreLoadingListener {
	void PreLoadingStart();
	void PreLoadingEnd();
}
