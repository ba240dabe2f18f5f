/*
 * Game root singleton holding the game mode and window state; the static getters fall back to
 * Offline and Game when no instance exists, while the setters need one.
 */
using BaseLibrary;
using UnityEngine;

//游戏开始的基类
public class GameRoot : GameRootBase<GameRoot>
{
    [CustomLabel("游戏模式")]
    [SerializeField]
    GameType gameType;
    [CustomLabel("游戏状态")]
    [SerializeField]
    WindowState gameState;
    public static GameType GameType { get => !Instance ? GameType.Offline : Instance.gameType; set => Instance.gameType = value; }
    public static WindowState GameState { get => !Instance ? WindowState.Game : Instance.gameState; set => Instance.gameState = value; }
    public MapCfg mapCfg;
}
