// Stands in for ApplicationChrome, the community Android status/navigation bar script: there are no bars here.
public static class ApplicationChrome
{
	public enum States { Visible, Hidden }

	public static States statusBarState;
	public static States navigationBarState;
	public static bool dimmed;
}
