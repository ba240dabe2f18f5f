/*
 * An aiming window fires the player's weapon from a given fire point. Init stores the point and
 * the weapon config, then opens the window one second later. On opening, the sight and the power
 * meter are placed in screen space over the fire point and mirrored on the left side, power is
 * reset and the player is moved to the point. Update fires whenever the shoot input is held and
 * the cooldown has run out, scaling bullet speed by power, while left and right adjust power.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShootWnd : WindowRoot<ShootWnd>
{
    public Transform fireRoot;
    public RectTransform sight;
    public Transform power_base;
    public Transform guide;
    public Image power_Color;

    public WeaponCfg cfg;

    public float power;
    private float cool;

    public static void Init(Transform fireRoot, WeaponCfg cfg)
    {
        Instance.fireRoot = fireRoot;
        Instance.cfg = cfg;
        GameRoot.CreateTimer(()=> { WndState(); }, 1f);
    }

    protected override void InitWnd()
    {
        bool isLeft = Tool.IsLeft(fireRoot.position.x);
        sight.position = Camera.main.WorldToScreenPoint(fireRoot.position);
        sight.localScale = new Vector3(isLeft ? -1 : 1, 1, 1);

        guide.position = power_base.position = Camera.main.WorldToScreenPoint(fireRoot.position + Vector3.down);
        power_base.localScale = new Vector3(isLeft ? -1 : 1, 1, 1);

        // 0.34 gives a speed factor of 0.15 + 2.5 * 0.34 = 1.0, so the bullet starts at the config
        // speed.
        power = 0.34f;
        power_Color.fillAmount = power;
        BattleManager.Player.Move(fireRoot.position.x, 0.1f);

        WndRootTool.SetText(guide.GetChild(0).GetChild(0), isLeft ? "→" : "←");
        WndRootTool.SetText(guide.GetChild(0).GetChild(1), "降低力度");

        WndRootTool.SetText(guide.GetChild(1).GetChild(0), isLeft ? "←" : "→");
        WndRootTool.SetText(guide.GetChild(1).GetChild(1), "加大力度");
    }
    private void Update()
    {
        // The cooldown keeps running down without input, so the first shot fires at once.
        cool -= Time.deltaTime;
        if (InputManager.Get(InputState.Shoot))
        {
            if(cool <0 )
            {
                var bullet = BulletView.CreateBullet(BattleManager.Player, cfg, fireRoot);
                // Over the clamped range, the factor goes from 0.575 at power 0.17 to 2.65 at
                // power 1.
                bullet.speed *= (0.15f + 2.5f * power);
                cool = cfg.attackSpeed;
            }
        }
        if (InputManager.Get(InputState.Left) || InputManager.Get(InputState.Right))
        {
            // Power changes 0.25 per second. On the left side the sign flips, so Left raises power
            // there, matching the arrow labels set in InitWnd.
            if (InputManager.Get(InputState.Left))
                power -= Time.deltaTime * 0.25f * (Tool.IsLeft(fireRoot.position.x) ? -1 : 1);
            else
                power += Time.deltaTime * 0.25f * (Tool.IsLeft(fireRoot.position.x) ? -1 : 1);
            power = Mathf.Clamp(power, 0.17f, 1);
            power_Color.fillAmount = power;
            // The sight's width tracks power, 1024 units at full power.
            sight.sizeDelta = new Vector2(1024 * power, sight.sizeDelta.y);
        }
    }
}
