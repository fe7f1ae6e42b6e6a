/*
 * Selectable ship kinds, given explicit consecutive values from 0 to 5.
 */
namespace TronGame.Classes.Player_Classes
{
    public enum ShipType
    {
        Virus = 0, BlackGuard = 1, Iso = 2,
        Tron = 3, Clu = 4, DataWraith = 5
    }
}
