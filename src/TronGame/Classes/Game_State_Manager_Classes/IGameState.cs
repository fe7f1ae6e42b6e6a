/*
 * Contract for each game screen: per-frame update and draw, content loading and unloading, and a
 * query for the state to switch to.
 */
namespace TronGame.Classes.Game_State_Manager_Classes
{
    public interface IGameState
    {
        void Update(float deltaTime);

        void Draw(bool IsRunningSlowly);

        void LoadSpecificContent();

        void UnloadSpecificContent();

        void LoadContent();

        void UnloadContent();

        IGameState GetGameStateSwitch();
    }
}
