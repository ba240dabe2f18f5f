/*
 * The main menu window shows the app version and offers a new game or a continue. Both buttons
 * play the Exit animation, set ArchivesData_SO.isLoad and then load the Abydos scene, where
 * BattleManager.Init runs with the map config. Each time the window opens, the continue button is
 * greyed out and disabled unless the saved archive has reached day 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class FrontWnd : WindowRoot<FrontWnd>
{
    [SerializeField] private Transform play;
    [SerializeField] private Transform continued;
    [SerializeField] private Transform toGallery;
    [SerializeField] private Transform toSetting;
    [SerializeField] private Transform version;

    protected override void FirstInitWnd()
    {
        WndRootTool.SetText(version, "V " + Application.version);
        WndRootTool.SetClick(play, () => {

            GetComponent<Animator>().Play("Exit");
            // A new game starts with isLoad false, unlike the continue path below.
            ArchivesData_SO.isLoad = false;
            ResManager.AsyncLoadScene("Abydos", () =>
            {
                BattleManager.Init(GameRoot.Instance.mapCfg);
            });
        });
        WndRootTool.SetClick(continued, () => {

            GetComponent<Animator>().Play("Exit");
            ArchivesData_SO.isLoad = true;
            ResManager.AsyncLoadScene("Abydos", () =>
            {
                BattleManager.Init(GameRoot.Instance.mapCfg);
                // isLoad stays true through BattleManager.Init and is cleared one second later.
                GameRoot.CreateTimer(()=> { ArchivesData_SO.isLoad = false; }, 1f);
            });
         });
    }

    protected override void InitWnd()
    {
        // An archive before day 2 has nothing to continue, so both the Button and the FrontOption
        // are disabled.
        if (ArchivesData_SO.playArchive.day < 2)
        {
            continued.GetComponent<Button>().enabled = false;
            continued.GetComponent<FrontOption>().enabled = false;
            WndRootTool.SetColor(continued.GetChild(2), Color.gray);
        }
        else
        {
            continued.GetComponent<Button>().enabled = true;
            continued.GetComponent<FrontOption>().enabled = true;
            WndRootTool.SetColor(continued.GetChild(2), Color.white);
        }
    }

 }
