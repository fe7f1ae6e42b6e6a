/*
 * Player phases, split by prefix into in-game states and main-menu selection states.
 */
namespace TronGame.Classes.Player_Classes
{
    public enum PlayerStates
    {
        PlayingGame_Alive, PlayingGame_Dead, PlayingGame_OutOfBoundsHorizontal,
        MainMenu_WaitForInitalInput, MainMenu_Choosing, MainMenu_Ready
    }
}
