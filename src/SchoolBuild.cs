/*
 * School, a kind of NestBuild, that builds its surroundings when a new game starts, depending on
 * Cfg.level. Depending on the level it creates buildings, sets the afforest type of nearby ground,
 * and clears or handles nearby walls and towers. Schools below level 6 become
 * BattleManager.MainBuild and set BattleManager.Level. A level-0 school whose first guide flag is
 * unset hooks OnAnyClear to show a one-time guide. CreateTraderBuild places a trader building in
 * the wider free gap near the town and shows its own guide.
 */
using BaseLibrary;
using UnityEngine;

public class SchoolBuild : NestBuild
{
    protected override void Init()
    {
        base.Init();
        // When a save is loaded, none of this per-level generation runs. Only the MainBuild
        // registration and the guide hook after the switch still apply.
        if (!ArchivesData_SO.isLoad)
            switch (Cfg.level)
            {
                case 0:
                    break;
                // Level 10 places a road sign, lets the player choose a shop, ensures there is a
                // wall 5 units out, turns the ground to grass, and may create the trader.
                case 10:
                    {
                        //生成路牌
                        Vector2 left = BattleManager.FindSpaceV(new Vector3(transform.position.x - 13f, 0, 0), 16f, 8f, true, false);
                        Vector2 right = BattleManager.FindSpaceV(new Vector3(transform.position.x + 13f, 0, 0), 16f, 8f, true, false);
                        // Each gap is a Vector2 range (x to y). Left is chosen only when it is
                        // strictly wider, so ties go to right. For example, left (2, 10) has width
                        // 8 and right (20, 26) has width 6, so left is chosen. The same choice is
                        // made in case 2 and in CreateTraderBuild.
                        Vector2 mark = (left.y - left.x - (right.y - right.x) > 0) ? left : right;
                        BattleManager.CreatBuilding(ResManager.LoadRes<GameObject>("Prefab/Build/RoadSign"), Random.Range(mark.x, mark.y), 0, BattleManager.Instance.buildRoot);
                        // The shop goes +3 from the school when Tool.IsLeft(Pos.x) is true and -3
                        // otherwise. The wall check below uses the opposite sign, so the shop and
                        // the wall end up on opposite sides of the school.
                        SelectWnd.Creat(new Sprite[] { ResManager.LoadSprite("Shop_Hunter"), ResManager.LoadSprite("Shop_Engineer") }, (re) =>
                        {
                            string type = "";
                            switch (re)
                            {
                                case 0:
                                    type = "Hunter";
                                    break;
                                case 1:
                                    type = "Engineer";
                                    break;
                                default:
                                    break;
                            }
                            BattleManager.CreatBuilding(ResManager.LoadRes<GameObject>("Prefab/Build/Shop/Shop_" + type), Pos.x + (Tool.IsLeft(Pos.x) ? 3 : -3), 0, BattleManager.Instance.buildRoot);
                        });
                        //如果缺少墙则创建墙
                        if (!BattleManager.Builds.Find((item) => item is WallBuild && Tool.LogicDis(item, Pos.x + (Tool.IsLeft(Pos.x) ? -5 : 5)) < 2))
                        {
                            // A random prefab is picked from those loaded under Wall_Base. It is
                            // placed at the free spot that FindSpaceF returns, then handled at
                            // once.
                            GameObject wallPath = Tool.RandomTake(ResManager.LoadObjects<GameObject>("Prefab/Build/Wall_Base"));
                            GameObject wall = BattleManager.CreatBuilding(wallPath, BattleManager.FindSpaceF(Pos + Vector3.right * (Tool.IsLeft(Pos.x) ? -5f : 5f), 3f, 1, true, false), 0, BattleManager.Instance.buildRoot, false);
                            wall.GetComponent<BuildBase>().Handle();
                        }
                        AfforestManager.Instance.Set(true, Pos.x, new Color(0, 0.01f, 0), AfforestType.Grass);
                        // The trader is created only when a school with level In(2, 6) exists and
                        // no ShopBuild with ID 14 exists yet. ID 14 is the building that
                        // CreateTraderBuild creates.
                        if (BattleManager.Builds.Find((build) => build is SchoolBuild && build.Cfg.level.In(2, 6)))
                            if (!BattleManager.Builds.Find((build) => build is ShopBuild && build.Cfg.ID == 14))
                                CreateTraderBuild();
                        break;
                    }

                // Level 9 offers four shop choices. It places the chosen shop with the sign
                // opposite to level 10 and turns the ground at ±5 to grass.
                case 9:
                    {
                        // Index 0 maps to Hunter, 1 to Engineer, 2 to Trader and 3 to Shoe, and
                        // the chosen name completes the prefab path.
                        SelectWnd.Creat(new Sprite[] { ResManager.LoadSprite("Shop_Hunter"), ResManager.LoadSprite("Shop_Engineer"), ResManager.LoadSprite("Shop_Trader"), ResManager.LoadSprite("Shop_Shoe") }, (re) =>
                        {
                            string type = "";
                            switch (re)
                            {
                                case 0:
                                    type = "Hunter";
                                    break;
                                case 1:
                                    type = "Engineer";
                                    break;
                                case 2:
                                    type = "Trader";
                                    break;
                                case 3:
                                    type = "Shoe";
                                    break;
                                default:
                                    break;
                            }
                            BattleManager.CreatBuilding(ResManager.LoadRes<GameObject>("Prefab/Build/Shop/Shop_" + type), Pos.x + (Tool.IsLeft(Pos.x) ? -3 : 3), 0, BattleManager.Instance.buildRoot);
                        });
                        AfforestManager.Instance.Set(true, Pos.x + 5f, new Color(0.01f, 0, 0), AfforestType.Grass);
                        AfforestManager.Instance.Set(true, Pos.x - 5f, new Color(0, 0, 0.01f), AfforestType.Grass);
                        break;
                    }
                // Level 1 creates config buildings 12 and 13 seven units to either side, sets
                // grass at the centre and desert at ±10, then runs ClearComplete on level-0 walls
                // within 14.
                case 1:
                    {
                        BattleManager.CreatBuilding(12, transform.position.x + 7, 0, null);
                        BattleManager.CreatBuilding(13, transform.position.x - 7, 0, null);

                        AfforestManager.Instance.Set(true, Pos.x, new Color(0, 0.01f, 0), AfforestType.Grass);
                        AfforestManager.Instance.Set(true, Pos.x + 10f, new Color(0, 0, 0), AfforestType.Desert, false);
                        AfforestManager.Instance.Set(true, Pos.x - 10f, new Color(0, 0, 0), AfforestType.Desert, false);
                        var list = BattleManager.Builds.FindAll((build) => 
                        {
                            return Tool.LogicDis(Pos, build) < 14 && build is WallBuild && build.Cfg.level == 0;
                        });
                        foreach (var item in list)
                        {
                            item.ClearComplete();
                        }
                        break;
                    }
                case 2:
                    {
                        AfforestManager.Instance.Set(true, Pos.x + 5f, new Color(0.01f, 0, 0), AfforestType.Grass);
                        AfforestManager.Instance.Set(true, Pos.x - 5f, new Color(0, 0, 0.01f), AfforestType.Grass);
                        // The search is centred 17 units to each side of BattleManager.TownVector,
                        // not of the school, and building 16 goes at a random x inside the wider
                        // gap.
                        Vector2 left = BattleManager.FindSpaceV(new Vector3(BattleManager.TownVector - 17, 0, 0), 6, 4, true, false);
                        Vector2 right = BattleManager.FindSpaceV(new Vector3(BattleManager.TownVector + 17, 0, 0), 6, 4, true, false);
                        Vector2 create = (left.y - left.x - (right.y - right.x) > 0) ? left : right;
                        BattleManager.CreatBuilding(16, UnityEngine.Random.Range(create.x, create.y), 0, null);
                        // Level-0 towers within logic distance 14 are cleared. Case 1 does the
                        // same for walls.
                        var list = BattleManager.Builds.FindAll((build) => {
                            return Tool.LogicDis(Pos, build) < 14 && build is TowerBuild && build.Cfg.level == 0; });
                        foreach (var item in list)
                        {
                            item.ClearComplete();
                        }

                        break;
                    }
                case 3:
                    {
                        // Pairs with the check in the level-10 branch, so the trader can be
                        // created from either side of the pairing.
                        if (BattleManager.Builds.Find((build) => build is SchoolBuild && (build.Cfg.level == 10)))
                            CreateTraderBuild();
                        AfforestManager.Instance.Set(true, Pos.x + 10f, new Color(0.01f, 0, 0), AfforestType.Grass);
                        AfforestManager.Instance.Set(true, Pos.x - 10f, new Color(0, 0, 0.01f), AfforestType.Grass);
                        // Handle is called on level-1 walls and towers within 14. Level 4 does the
                        // same for level-2 walls, and level 5 for level-3 walls.
                        var list = BattleManager.Builds.FindAll((build) => 
                        { 
                            return Tool.LogicDis(Pos, build) < 14 && (build is WallBuild || build is TowerBuild) && build.Cfg.level == 1;
                        });
                        foreach (var item in list)
                        {
                            item.Handle();
                        }

                        break;
                    }
                case 4:
                    {
                        var left = BattleManager.Builds.FindAll((build) => 
                        {
                            return Tool.LogicDis(Pos, build) < 14 && build is WallBuild && build.Cfg.level == 2;
                        });
                        foreach (var item in left)
                        {
                            item.Handle();
                        }
                        // Created at x 0 and then moved, which gives an exact 3D offset from Pos,
                        // including z -0.2.
                        BattleManager.CreatBuilding(15, 0, 0, null).transform.position = Pos + new Vector3(-2.5f, 0, -0.2f);
                        BattleManager.CreatBuilding(15, 0, 0, null).transform.position = Pos + new Vector3(2.5f, 0, -0.2f);
                        break;
                    }
                case 5:
                    {                        
                        // Level 5 places one building 65 at -1 and two building 15s at ±4.2,
                        // slightly raised.
                        BattleManager.CreatBuilding(65, 0, 0, null).transform.position = Pos + new Vector3(-1, 0, 0);
                        BattleManager.CreatBuilding(15, 0, 0, null).transform.position = Pos + new Vector3(-4.2f, 0.186f, -0.2f);
                        BattleManager.CreatBuilding(15, 0, 0, null).transform.position = Pos + new Vector3(4.2f, 0.186f, -0.2f);
                        var left = BattleManager.Builds.FindAll((build) =>
                        {
                            return Tool.LogicDis(Pos, build) < 14 && build is WallBuild && build.Cfg.level == 3;
                        });
                        foreach (var item in left)
                        {
                            item.Handle();
                        }
                        break;
                    }
            }
        // Levels 0 to 5 register as the main building, and a school initialized later overwrites
        // an earlier one. Levels 9 and 10 never register.
        if (Cfg.level < 6)
        {
            BattleManager.Level = Cfg.level;
            BattleManager.MainBuild = this;
        }
        //教学
        if (Cfg.level == 0 && !ArchivesData_SO.playArchive.guide[0])
        {
            OnAnyClear += Guide;
        }
    }

    protected override void OnDestroy()
    {
        // Mirrors the level-0 condition of the subscription. Removing a handler that was never
        // added has no effect on a C# event.
        if (Cfg.level == 0)
            OnAnyClear-= Guide;
        base.OnDestroy();
    }
    /// <summary>
    /// Runs whenever any building is cleared. guide[0] is set before the guide is built, so the
    /// guide is shown at most once. The guide finishes once a level-10 school exists, and its
    /// reward is a Pyroxene of amount resMeet just above this school.
    /// </summary>
    private void Guide(BuildBase build)
    {
        if(!ArchivesData_SO.playArchive.guide[0] && CanOperate())
        {
            ArchivesData_SO.playArchive.guide[0] = true;
            var list = new System.Collections.Generic.List<GuideController.GuideInfo>();
            list.Add(new GuideController.GuideInfo(Pos.x,
                new int[] { 0, 1, 2 },
                null,
                new int[] { 3 },
                new string[] { "长按进行交互\n升级为分校区" },
                () => BattleManager.Builds.Find((item) => item is SchoolBuild && item.Cfg.level == 10),
                (guide) => Prop_Pyroxene.Creat(Pos + Vector3.up, resMeet, true, true, null, true)));
            GuideController.SetGuide(list);
        }
    }
    /// <summary>
    /// Picks the wider free gap 17 units to either side of the town and creates building 14 there.
    /// It then shows a guide at that building that finishes when any student has WorkType.Trader,
    /// with a reward of 6 at this school.
    /// </summary>
    private void CreateTraderBuild()
    {

        Vector2 left = BattleManager.FindSpaceV(new Vector3(BattleManager.TownVector - 17, 0, 0), 6, 4, true, false);
        Vector2 right = BattleManager.FindSpaceV(new Vector3(BattleManager.TownVector + 17, 0, 0), 6, 4, true, false);
        Vector2 mark = (left.y - left.x - (right.y - right.x) > 0) ? left : right;
        BuildBase build = BattleManager.CreatBuilding(14, UnityEngine.Random.Range(mark.x, mark.y), 0, null).GetComponent<BuildBase>();

        var list = new System.Collections.Generic.List<GuideController.GuideInfo>();
        list.Add(new GuideController.GuideInfo(build.transform.position.x,
                        new int[] { 0, 1, 2 },
                        null,
                        new int[] { 3 },
                        new string[] { "长按进行交互\n商人在校区间行商(高额收益)" },
                        () => BattleManager.Students.Find((item) => item.Worker == WorkType.Trader),
                        (guide) => Prop_Pyroxene.Creat(Pos, 6, true, true, null, true)));
        GuideController.SetGuide(list);

    }
}
