// Stand-in for the NGUI plug-in (not a rebuild, no rendering): the root's pixel scale, labels,
// sprites, the pressed object and the unscaled frame time.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public float pixelSizeAdjustment = 1;
}

public class UILabel : MonoBehaviour
{
	public string text = "";
}

public class UISprite : MonoBehaviour
{
	public float fillAmount = 1;
}

public static class UICamera
{
	/// <summary>The object that was last pressed.</summary>
	public static GameObject selectedObject;
}

public static class RealTime
{
	/// <summary>Real time since the last frame, whatever Time.timeScale is.</summary>
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
