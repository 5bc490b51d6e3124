/*
 * Scales and positions immediate-mode GUI rectangles for the screen's pixel density. Awake picks a
 * level that indexes the parallel dpi, resourcePath and scaleFactor arrays, and the Scaled*
 * methods multiply base sizes by that factor. Update keeps matrix as a translate-rotate-scale
 * transform built on matrixCenter, rebuilding it only when its inputs change. The corner and
 * center helpers subtract matrixCenter, so their rectangles land in the right place once matrix is
 * assigned to GUI.matrix.
 */
using UnityEngine;

public class ScreenCtrl : MonoBehaviour {
    static ScreenCtrl s_Instance = null;

    public static ScreenCtrl instance {
        get {
            // The first access searches the scene and caches the result. If nothing is found, it
            // warns and returns null, and the search repeats on the next access.
            if (s_Instance == null) {
                s_Instance = FindObjectOfType(typeof(ScreenCtrl)) as ScreenCtrl;

                if (s_Instance == null) {
                    Debug.LogWarning("Could not locate an ScreenCtrl object. You have to have exactly one ScreenCtrl in the scene.");
                }
            }

            return s_Instance;
        }
    }

    /// <summary>
    /// These arrays are indexed together by currentLevel. With ascending dpi thresholds, Awake
    /// selects the highest level whose threshold the screen exceeds.
    /// </summary>
    public float[] dpi = { 0, 210};
    public int[] screenWidth = {480, 960};
    public string[] resourcePath = { "100percent/", "200percent/" };
    public float[] scaleFactor = { 1f, 2f };
    public int currentLevel = 0;
    public bool centerMatrixOnScreen = true;
    public Matrix4x4 matrix = Matrix4x4.identity;
    public float matrixAngle = 0;
    private float prevMatrixAngle = -1;
    public Vector3 matrixCenter = Vector3.zero;
    private Vector3 prevMatrixCenter;
    public Vector3 matrixCenterOffset = Vector3.zero;
    private Vector3 prevMatrixCenterOffset;
    public Vector3 matrixScale = Vector3.one;
    private Vector3 prevMatrixScale;
    private Quaternion quat = Quaternion.identity;
    private int savedScreenWidth = 0;
    private int savedScreenHeight = 0;

    public bool showDebugInfo = false;

    public void Awake() {
        Debug.Log("ScreenCtrl: " + Screen.width + "x" + Screen.height + " @ " + Screen.dpi + " dpi");
        // Screen.dpi is 0 when the platform cannot report it, which keeps level 0. Otherwise the
        // loop keeps the last index with a lower threshold: 160 dpi gives level 0, and 320 dpi
        // gives level 1.
        if (Screen.dpi > 1) {
            for (int i = 0; i < dpi.Length; i++) {
                if (Screen.dpi > dpi[i])
                    currentLevel = i;
            }
        }
    }

    public float ScaleFactor { get { return scaleFactor[currentLevel]; } }
    public string ResourcePath { get { return resourcePath[currentLevel]; } }

    public Rect ScaledRect(float x, float y, float width, float height) {
        return ScaledRect(new Rect(x, y, width, height));
    }
    public Rect ScaledRect(Rect baseRect) {
        // Position and size are all scaled from the top-left origin, so (10,10,100,20) at factor 2
        // becomes (20,20,200,40).
        baseRect.x *= ScaleFactor;
        baseRect.y *= ScaleFactor;
        baseRect.width *= ScaleFactor;
        baseRect.height *= ScaleFactor;
        return baseRect;
    }

    public Rect ScaledRectTopLeft(float xDistanceFromCorner, float yDistanceFromCorner, float width, float height) {
        return ScaledRectTopLeft(new Rect(xDistanceFromCorner, yDistanceFromCorner, width, height));
    }
    public Rect ScaledRectTopLeft(Rect baseRect) {
        // Subtracting matrixCenter cancels the matrix translation, so the base offsets measure
        // from the screen's top-left corner.
        baseRect.x = -matrixCenter.x + baseRect.x * ScaleFactor;
        baseRect.y = -matrixCenter.y + baseRect.y * ScaleFactor;
        baseRect.width *= ScaleFactor;
        baseRect.height *= ScaleFactor;
        return baseRect;
    }

    public Rect ScaledRectTopRight(float xDistanceFromCorner, float yDistanceFromCorner, float width, float height) {
        return ScaledRectTopRight(new Rect(xDistanceFromCorner, yDistanceFromCorner, width, height));
    }
    public Rect ScaledRectTopRight(Rect baseRect) {
        // Example on a 960-wide screen with center 480 and factor 2: x=5, width 200 gives
        // 960-480-205*2 = 70. After the matrix adds 480, the rect spans 550..950, ending 10 pixels
        // from the right edge.
        baseRect.x = Screen.width - matrixCenter.x - (baseRect.x + baseRect.width) * ScaleFactor;
        baseRect.y = -matrixCenter.y + baseRect.y * ScaleFactor;
        baseRect.width *= ScaleFactor;
        baseRect.height *= ScaleFactor;
        return baseRect;
    }

    public Rect ScaledRectBottomLeft(float xDistanceFromCorner, float yDistanceFromCorner, float width, float height) {
        return ScaledRectBottomLeft(new Rect(xDistanceFromCorner, yDistanceFromCorner, width, height));
    }
    public Rect ScaledRectBottomLeft(Rect baseRect) {
        baseRect.x = -matrixCenter.x + baseRect.x * ScaleFactor;
        // This mirrors the right-edge formula vertically, so y measures the distance from the
        // bottom edge to the rect's bottom.
        baseRect.y = Screen.height - matrixCenter.y - (baseRect.y + baseRect.height) * ScaleFactor;
        baseRect.width *= ScaleFactor;
        baseRect.height *= ScaleFactor;
        return baseRect;
    }

    public Rect ScaledRectBottomRight(float xDistanceFromCorner, float yDistanceFromCorner, float width, float height) {
        return ScaledRectBottomRight(new Rect(xDistanceFromCorner, yDistanceFromCorner, width, height));
    }
    public Rect ScaledRectBottomRight(Rect baseRect) {
        baseRect.x = Screen.width - matrixCenter.x - (baseRect.x + baseRect.width) * ScaleFactor;
        baseRect.y = Screen.height - matrixCenter.y - (baseRect.y + baseRect.height) * ScaleFactor;
        baseRect.width *= ScaleFactor;
        baseRect.height *= ScaleFactor;
        return baseRect;
    }

    public Rect ScaledRectCenter(float xDistanceFromCorner, float yDistanceFromCorner, float width, float height) {
        return ScaledRectCenter(new Rect(xDistanceFromCorner, yDistanceFromCorner, width, height));
    }
    public Rect ScaledRectCenter(Rect baseRect) {
        // The width is halved before scaling, while x offsets the rect and is scaled too. With
        // screen 960, center 480, factor 2, x=0 and width 100, the result is -480+480+(0-50)*2 =
        // -100, so the 200-wide rect is centered.
        baseRect.x = -matrixCenter.x + Mathf.Round(Screen.width * 0.5f) + (baseRect.x - Mathf.Round(baseRect.width * 0.5f)) * ScaleFactor;
        baseRect.y = -matrixCenter.y + Mathf.Round(Screen.height * 0.5f) + (baseRect.y - Mathf.Round(baseRect.height * 0.5f)) * ScaleFactor;
        baseRect.width *= ScaleFactor;
        baseRect.height *= ScaleFactor;
        return baseRect;
    }

    public Rect FullScreenRect() {
        // The size is not scaled. After translation, this rect covers the screen from its top-left
        // corner.
        return new Rect(-matrixCenter.x, -matrixCenter.y, Screen.width, Screen.height);
    }

    public Vector2 ScaledVector2(float x, float y) {
        return ScaledVector2(new Vector2(x, y));
    }
    public Vector2 ScaledVector2(Vector2 baseVector2) {
        return baseVector2 * ScaleFactor;
    }
    public Vector2 AlignInput(Vector2 input) {
        // Y is flipped from a bottom-left origin to the GUI's top-left. The inverse matrix then
        // maps the point into the same space as the Scaled* rectangles.
        Vector3 unalignedPos = new Vector3(input.x, Screen.height - input.y, 0);
        Vector3 alignedPos = matrix.inverse.MultiplyPoint3x4(unalignedPos);
        return new Vector2(alignedPos.x, alignedPos.y);
    }

    void CheckScreenDimensions() {
        // This also fires on the first frame, because the saved sizes start at 0. When
        // centerMatrixOnScreen is off, matrixCenter keeps its externally set value.
        if (Screen.width != savedScreenWidth || Screen.height != savedScreenHeight || matrixCenterOffset != prevMatrixCenterOffset) {
            if (centerMatrixOnScreen) {
                // Mathf.Round sends halves to even, so a width of 961 gives a center of 480, not
                // 481.
                matrixCenter.x = Mathf.Round(Screen.width * 0.5f) + matrixCenterOffset.x;
                matrixCenter.y = Mathf.Round(Screen.height * 0.5f) + matrixCenterOffset.y;
            }

            savedScreenWidth = Screen.width;
            savedScreenHeight = Screen.height;
            prevMatrixCenterOffset = matrixCenterOffset;
        }
    }

    void Update () {
        // This runs first so a resize changes matrixCenter in time for this frame's matrix
        // rebuild.
        CheckScreenDimensions ();

		// prevMatrixAngle starts at -1, so the first frame builds the rotation for the default
		// angle of 0.
		if (matrixAngle != prevMatrixAngle)
			quat.eulerAngles = new Vector3(0, 0, matrixAngle);

		if (matrixAngle != prevMatrixAngle || matrixCenter != prevMatrixCenter || matrixScale != prevMatrixScale) {
			// The rotation and scale are applied about the origin and then translated to
			// matrixCenter. GUI content placed relative to the center therefore rotates and scales
			// around it.
			matrix = Matrix4x4.TRS(matrixCenter, quat, matrixScale);

			prevMatrixAngle = matrixAngle;
			prevMatrixCenter = matrixCenter;
			prevMatrixScale = matrixScale;
		}
    }

    void OnGUI() {
        if (showDebugInfo) {
            // GUI.matrix is assigned here only while debug info is shown. It stays active for the
            // rest of this OnGUI call.
            GUI.matrix = matrix;
            GUI.Label(ScaledRectBottomRight(5, 5, 200, 40), Screen.width + "x" + Screen.height + "px @ " + Screen.dpi.ToString("0.00") + " dpi");
        }
    }
}
