/*
 * Moves a camera as a scaled copy of the main camera's position, snaps it to the screen's pixel
 * grid, and letterboxes or pillarboxes its viewport to the main camera's aspect ratio. Following
 * starts only after an OnStartGame message. Snapping happens in LateUpdate, so it applies to the
 * position already set in Update. The aspect ratio is applied in Start and again on
 * OnResolutionChanged, which reads aspectRatio from the main camera's MainCameraBahavior.
 */
using UnityEngine;

public class CameraBahavior : MonoBehaviour
{
    public float speedMultiplierX;
    public float speedMultiplierY;
    public GameObject mainCamera;
    private bool start;
    Vector3 moveVector;

    public bool snapToPixel = true;

    void Start ()
    {
        OnResolutionChanged();
    }

    // Update is called once per frame
    void Update ()
    {
        if(start && mainCamera!=null)
            transform.position = new Vector3(mainCamera.transform.position.x * speedMultiplierX,
                mainCamera.transform.position.y * speedMultiplierY,
                this.transform.position.z);
    }

    private void LateUpdate()
    {
        if (snapToPixel)
            transform.position = snapToNearestPixel(transform.position, GetComponent<Camera>());
    }

    public static Vector3 snapToNearestPixel(Vector3 position, Camera camera)
    {
        // Pixels per world unit for an orthographic camera. A screen 1080 px high with
        // orthographicSize 5.4 gives 100, so x = 1.234 rounds to 123 pixels and comes back as
        // 1.23.
        int targetHeight = Mathf.RoundToInt(Screen.height / (camera.orthographicSize * 2f));

        Vector2 res = new Vector2(Mathf.Round(position.x * targetHeight), Mathf.Round(position.y * targetHeight));
        return new Vector3(res.x / targetHeight, res.y / targetHeight, position.z);
    }

    void OnStartGame()
    {
        start = true;
    }

    void OnResolutionChanged()
    {
        keepAspectRatio(GetComponent<Camera>(), mainCamera.GetComponent<MainCameraBahavior>().aspectRatio);
    }

    public static void keepAspectRatio(Camera camera, float targetaspect)
    {
        float windowaspect = (float)Screen.width / (float)Screen.height;
        // Below 1 the window is narrower than the target, so the bars go top and bottom. A 1.6
        // window against a 1.777 target gives height 0.9, centred at y 0.05.
        float scaleheight = windowaspect / targetaspect;
        Rect rect;
        if (scaleheight < 1.0f)
        {
            rect = camera.rect;
            rect.width = 1.0f;
            rect.height = scaleheight;
            rect.x = 0;
            rect.y = (1.0f - scaleheight) / 2.0f;
            camera.rect = rect;
        }
        else // add pillarbox
        {
            float scalewidth = 1.0f / scaleheight;
            rect = camera.rect;
            rect.width = scalewidth;
            rect.height = 1.0f;
            rect.x = (1.0f - scalewidth) / 2.0f;
            rect.y = 0;
            camera.rect = rect;
        }
    }
}
