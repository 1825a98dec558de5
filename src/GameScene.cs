/*
 * Names three game scenes as an enum with implicit values 0 to 2.
 */
using UnityEngine.UI;

public enum GameScene
{
    Home,
    WriteLetter,
    Sekkyou,
}
