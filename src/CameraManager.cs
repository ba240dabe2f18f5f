/*
 * Drives the camera and sky. Init records the screen aspect and main camera and schedules fog
 * setup. Update follows the player, or another object set through SetFollow, along x within the
 * map, then refreshes the fog. The sun and moon methods switch the shared sky animator and
 * material between day and night looks.
 */
using UnityEngine;

public partial class CameraManager : Singleton<CameraManager>
{
    public static Camera camera;
    [SerializeField]
    Animator sunMoon;
    [SerializeField]
    Material sunMoonMaterial;
    private static float resolution;
    [SerializeField]
    Transform skyTrans;
    public Material skyMat;
    [SerializeField]
    GameObject followObject;
    public static void Init()
    {
        resolution = (float)Screen.width / Screen.height;
        camera = Camera.main;
        GameRoot.CreateTimer(Instance.InitFow, 0.5f);
        // Scale is set to 1 / (2 * dayTime), e.g. 1/120 for a dayTime of 60.
        Instance.sunMoon.SetFloat("Scale", 1f / (BattleManager.Instance.dayTime * 2));
    }
    public static void UpdateMoon(bool isBloodMoon)
    {
        // Normal nights cycle moon textures 1 to 5 by day, so day 7 uses moon2; a blood moon
        // always uses moon5.
        int id = isBloodMoon ? 5 : (BattleManager.Instance.day - 1) % 5 + 1;
        Instance.sunMoonMaterial.SetTexture("_BlendTex", ResManager.LoadTexture2D("moon" + id, true));
        Color color;
        switch(BattleManager.NightType)
        {
            case NightType.Red:
                color = new Color(1, 0.4f, 0.4f);
                break;
            case NightType.Blue:
                color = new Color(0.5f, 0.8f, 1f);
                break;
            default:
                color = new Color(0.3f, 0.7f, 1f);
                break;
        }
        Instance.sunMoonMaterial.SetColor("_BaseColor", color);
        Instance.sunMoon.transform.GetChild(0).GetComponent<SpuriousLight>().color = color;
        Instance.sunMoon.Play("Moon");
    }
    public static void UpdateSun()
    {
        Instance.sunMoonMaterial.SetColor("_BaseColor", new Color(1, 1, 1));
        Instance.sunMoon.transform.GetChild(0).GetComponent<SpuriousLight>().color = new Color(1, 0.8f, 0.2f);
        Instance.sunMoon.Play("Sun");
    }
    public static void PauseMoon(bool isPause)
    {
        Instance.sunMoon.speed = isPause ? 0 : 1;
    }
    private void Update()
    {
        if (BattleManager.Player && !followObject)
        {
            followObject = BattleManager.Player.gameObject;
        }
        if (followObject && followObject.activeSelf)
        {
            var followX = followObject.transform.position.x;
            // Beyond 0.3 units the camera lerps toward the target with factor deltaTime * (2 + 0.1
            // * distance), closing far gaps faster; within 0.3 it snaps. x is clamped to
            // 0..mapSize, and y and z are fixed.
            if(Mathf.Abs(followX - transform.position.x) > 0.3f)
            transform.position = new Vector3(Mathf.Clamp(Mathf.Lerp(transform.position.x, followX, Time.deltaTime * (2 + 0.1f * Mathf.Abs(followX - transform.position.x))), 0, BattleManager.Cfg.mapSize), 4.5f, -10f);
            else
                transform.position = new Vector3(Mathf.Clamp(followX, 0, BattleManager.Cfg.mapSize), 4.5f, -10f);
            // Sky parallax runs from -0.75 at x = 0 to 0.75 at the map's end.
            skyTrans.localPosition = new Vector3(1.5f * (followX / (BattleManager.MapSize + 0f) - 0.5f), skyTrans.localPosition.y, skyTrans.localPosition.z);
        }
        // Fog is computed after the camera moves, so leftVector matches this frame's position.
        CalculateVision();
    }
    public static void StartShoot(Transform fireRoot, Transform focuRoot, WeaponCfg cfg)
    {

        SetFollow(focuRoot.gameObject);
        ShootWnd.Init(fireRoot, cfg);
    }
    public static void EndShoot()
    {
        SetFollow(BattleManager.Player.gameObject);
        ShootWnd.WndState(false);
    }

    public static void SetFollow(GameObject gameObject)
    {
        Instance.followObject = gameObject;
    }
}
