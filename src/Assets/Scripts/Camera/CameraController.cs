/*
 * Keeps one camera following the player. Each FixedUpdate lerps it toward a target point that is
 * offset by the mouse, a locked target, a boss or the right stick, and then clamped to bounds. On
 * normal levels the bounds come from the generated map size, shrunk by the orthographic view; in a
 * boss arena they come from the cameraDefaults entry for the location. Managers, player and boss
 * are looked up lazily on the first FixedUpdates that can find them. Scroll input changes zoomMod
 * within a fixed range, and Shake turns off following through controled while a coroutine jitters
 * the position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// While false, FixedUpdate stops moving the camera; ShakeCoroutine clears it and sets it
    /// again.
    /// </summary>
    public bool controled = true;
    public float camOffset_Z = -10;
    public float smooth = 0.25f;
    private Transform target;
    public bool smartCamera = true;
    /// <summary>
    /// Kept within -0.35 to 0.6 by ScrollAdd and ScrollSet and read through ScrollGet.
    /// </summary>
    public float zoomMod;
    public bool clampCamera;
    [HideInInspector]
    public Vector2 minPosition;
    Vector2 maxPosition;
    public bool shake;
    public bool dialogueOffset = false;
    public bool useBossArenaOffset = true;
    Vector2 targetPosition = new Vector2();
    GenerationManager generationManager;
    bool clampFounded;
    GameManager gameManager;
    Camera cam;
    PlayerInputManager PIM;
    Transform bossTransform;
    PlayerController PC;
    Vector2 lastPosition;
    Vector2 stickOffset;

    public List<CameraCustomSettings> cameraDefaults;

    private const string adUnitIdStatic = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
    private const string adUnitIdRewarded = "ca-app-pub-XXXXXXXXXXXXXXXX/YYYYYYYYYY";
    public static CameraController Instance;

    public VignetteAndChromaticAberration blur;

    private void Awake()
    {
        // If FindObjectOfType returns another camera controller, this copy destroys itself;
        // otherwise it becomes Instance.
        if (FindObjectOfType<CameraController>() != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            Instance = this;
        }

        cam = GetComponent<Camera>();
        if (FindObjectOfType<PlayerController>())
            transform.position = FindObjectOfType<PlayerController>().transform.position;
    }
    private void Start()
    {
        // Moves the serialized zoom by 0.1 at start, with clamping.
        ScrollAdd(0.1f);
    }
    private void OnLevelWasLoaded(int level)
    {
        dialogueOffset = false;
        if (FindObjectOfType<PlayerController>())
            transform.position = FindObjectOfType<PlayerController>().transform.position;
    }
    private void Update()
    {
        if (Input.GetAxis("Mouse ScrollWheel")!= 0f)
        {
            // Scrolling up gives a positive axis value, which lowers zoomMod.
            ScrollAdd(-Input.GetAxis("Mouse ScrollWheel"));
        }
    }
    public void ScrollAdd(float value)
    {
        // Clamped after adding: 0.55 + 0.1 gives 0.6.
        zoomMod+= value;
        zoomMod = Mathf.Clamp(zoomMod, -0.35f,0.6f);
    }
    public void ScrollSet(float value)
    {
        zoomMod = Mathf.Clamp(value, -0.35f, 0.6f);
    }
    public float ScrollGet()
    {
        return zoomMod;
    }

    private void FixedUpdate()
    {
        // Lazy setup that waits until a GameManager exists; until then each FixedUpdate returns
        // early.
        if (gameManager == null)
        {
            gameManager = FindObjectOfType<GameManager>();
            if (!gameManager)
            {
                return;
            }
            PIM = FindObjectOfType<PlayerInputManager>();
            generationManager = FindObjectOfType<GenerationManager>();
            if (gameManager.BossArena)
            {
                // If several entries match the location, the last one wins.
                foreach (CameraCustomSettings arena in cameraDefaults)
                {
                    if (arena.location == gameManager.location)
                    {
                        minPosition = arena.minPosition;
                        maxPosition = arena.maxPosition;
                    }
                }
                if (bossTransform == null)
                {
                    if (!FindObjectOfType<BossAI>())
                    {
                        // With no boss, the player transform is used instead, which may still be
                        // null at this point.
                        bossTransform = target;
                    }
                    else
                    {
                        bossTransform = (FindObjectOfType<BossAI>()).transform;
                        transform.position = bossTransform.position - Vector3.up;
                    }
                }
            }
        }
        if (!gameManager.BossArena)
        {
            // Bounds keep the view inside the map, using 1.5x the orthographic size horizontally.
            // With size 5 and sizeX 60, x runs from 8.5 to 50.5.
            minPosition.x = cam.orthographicSize * 1.5f + 1;
            minPosition.y = cam.orthographicSize + 1;
            maxPosition.x = generationManager.GEN.sizeX - 1 - cam.orthographicSize * 1.5f - 1f;
            maxPosition.y = generationManager.GEN.sizeY - 1 - cam.orthographicSize - 1;
        }
        // The camera stays where it is while the death screen shows.
        if (gameManager.screenState == GameManager.ScreenStates.DEATHSCREEN) return;
        if (target == null)
        {
            if (GameObject.FindGameObjectWithTag("Player"))
            {
                target = GameObject.FindGameObjectWithTag("Player").transform;
                gameManager = FindObjectOfType<GameManager>();
                generationManager = FindObjectOfType<GenerationManager>();
                PC = target.GetComponent<PlayerController>();
                if(!gameManager.BossArena || !useBossArenaOffset)
                    transform.position = target.position;
            }
            else return;
        }
        if (controled)
        {
            if (gameManager.inputType == GameManager.InputTypes.PC)
            {
                // The mouse point is clamped to 1.5 units around the player on each axis and then
                // averaged with the player position, so the camera leads by at most 0.75 units.
                Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                float max = 1.5f;
                mousePos.x = Mathf.Clamp(mousePos.x, target.position.x - max, target.position.x + max);
                mousePos.y = Mathf.Clamp(mousePos.y, target.position.y - max, target.position.y + max);
                targetPosition = ((Vector2)(target.position) + mousePos) / 2;
            }
            else if (PC.playerTarget != null && smartCamera)
            {
                // Frames the midpoint between the player and the player's locked target.
                targetPosition = (target.position + PC.playerTarget.transform.position) / 2;
            }
            else if(gameManager.BossArena && useBossArenaOffset)
            {
                if (bossTransform == null)
                {
                    if (!FindObjectOfType<BossAI>())
                    {
                        bossTransform = target;
                    }
                    else
                    {
                        bossTransform = (FindObjectOfType<BossAI>()).transform;
                        transform.position = bossTransform.position - Vector3.up;
                    }
                }
                targetPosition = (target.position + bossTransform.position) / 2;
            }
            else
            {
                targetPosition = target.position;
            }
            // The right stick adds up to 1 unit of offset; longer inputs are normalized.
            stickOffset.x = Input.GetAxisRaw("StickHorizontal");
            stickOffset.y = Input.GetAxisRaw("StickVertical");
            if (stickOffset.magnitude > 1)
            {
                stickOffset.Normalize();
            }
            targetPosition += stickOffset;
            // The clamp comes before the dialogue shift, so the +3 may go past maxPosition.x.
            targetPosition.x = Mathf.Clamp(targetPosition.x, minPosition.x, maxPosition.x);
            targetPosition.y = Mathf.Clamp(targetPosition.y, minPosition.y, maxPosition.y);

                if (dialogueOffset)
                {
                    targetPosition.x += 3;
                }
                // Inside FixedUpdate, Time.deltaTime is the fixed step, so smooth 0.25 at 0.02 s
                // moves 15% of the gap each step. Assigning a Vector2 sets z to 0, which the check
                // below puts back.
                transform.position = Vector2.LerpUnclamped(transform.position, targetPosition, smooth * 30 * Time.deltaTime);
        }
        if (transform.position.z != camOffset_Z)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, camOffset_Z);
        }
    }

    /// <summary>
    /// Ends any shake and turns following back on.
    /// </summary>
    public void Stop()
    {
        StopAllCoroutines();
        controled = true;
    }

    /// <summary>
    /// The requested shake is damped to 80% of the time and 85% of the strength.
    /// </summary>
    public void Shake(float time, float str)
    {
        if (shake)
        {
            StartCoroutine(ShakeCoroutine(time * 0.8f, str* 0.85f));
        }
    }

    private IEnumerator ShakeCoroutine(float time, float str)
    {
        // Only one shake runs at a time; a coroutine started while following is off does nothing.
        if (controled)
        {
            controled = false;
            float next = Time.time + time;
            while (next > Time.time)
            {
                targetPosition = transform.position;
                // Jitters up to ±str on each axis, kept inside the camera bounds.
                targetPosition.x = Mathf.Clamp(targetPosition.x + Random.Range(-str, str), minPosition.x, maxPosition.x);
                targetPosition.y = Mathf.Clamp(targetPosition.y + Random.Range(-str, str), minPosition.y, maxPosition.y);
                // A Lerp with t=1 just jumps to the target point, which sets z to 0; the check
                // below restores it.
                transform.position = Vector2.Lerp(transform.position, targetPosition, 1);
                if (transform.position.z != camOffset_Z)
                {
                    transform.position = new Vector3(transform.position.x, transform.position.y, camOffset_Z);
                }
                // The shake stops early when the game is paused.
                if (Time.timeScale == 0) break;
                yield return new WaitForFixedUpdate();
            }
            controled = true;
        }

    }
   
}

/// <summary>
/// Camera bounds for one boss-arena location.
/// </summary>
[System.Serializable]public class CameraCustomSettings
{
    public Locations location;
    public Vector2 minPosition;
    public Vector2 maxPosition;
}
