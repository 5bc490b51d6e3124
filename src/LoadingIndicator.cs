/*
 * Draws a spinning texture while on is set; Show stores a position offset and sets on, and Hide
 * clears it. Each GUI pass rotates by Time.time * speedFactor degrees about Z (200 gives 200
 * degrees per second). It also shifts by the scaled offset from a screen-centred base.
 */
using UnityEngine;

public class LoadingIndicator : MonoBehaviour {
	
	public Texture2D loadingIndicatorTex;
	public bool on = false;
	private Quaternion quat = Quaternion.identity;
	private Matrix4x4 matrix = Matrix4x4.identity;
	public float speedFactor = 200f; //200 = rather quick?
	private Rect texRect = new Rect(0,0,32,32);
	private Vector2 offset = Vector2.zero;
	
	// Use this for initialization
	void Start () {
		// The size comes from the inspector texture before it is replaced by the same-named
		// resource.
		texRect.width = loadingIndicatorTex.width;
		texRect.height = loadingIndicatorTex.height;
		loadingIndicatorTex = Resources.Load(ScreenCtrl.instance.ResourcePath + loadingIndicatorTex.name, typeof(Texture2D)) as Texture2D;
	}
	
	public void Show()
	{
		Show( Vector2.zero );
	}
	
	public void Show(Vector2 pos)
	{
		offset = pos;
		on = true;
	}
	
	public void Hide()
	{
		on = false;
	}
	
	void OnGUI()
	{
		if(on)
		{
			quat.eulerAngles = new Vector3(0, 0, Time.time * speedFactor);
			matrix = Matrix4x4.TRS(ScreenCtrl.instance.matrixCenter - new Vector3(Screen.width * 0.5f, Screen.height *
				0.5f, 0) + new Vector3(offset.x, offset.y, 0) * ScreenCtrl.instance.ScaleFactor, quat, Vector3.one);
			GUI.matrix = matrix;
			GUI.DrawTexture(ScreenCtrl.instance.ScaledRectCenter(texRect), loadingIndicatorTex);
		}
	}
}
