/// <summary>
/// Layer indices used by the scripts.
/// </summary>
public static class TagManager
{
	public static int obstacleLayer = 10;
}
