// Stand-in for the game (a Unity host), driven by the host.
using DiceKingdoms.Game;

namespace DiceKingdoms.Game
{
    public enum Building { House, GuardTower, Lighthouse, Cathedral }

    public class Cell(Building building)
    {
        public Building Building => building;
        public int? Planned { get; set; }
        public bool Shoots() => building is Building.GuardTower or Building.Lighthouse;
        public int FishBonus() => building == Building.Lighthouse ? 1 : 0;
    }

    public class Island
    {
        public int Food { get; set; }
        public int Gold { get; set; }
        public List<Cell> Cells { get; } = new();

        public void Harvest()
        {
            foreach (var cell in Cells)
                if (cell.Building == Building.House && Food > 0) Food--;
            foreach (var cell in Cells) cell.Planned = null;
        }
    }

    public record BuildData(Island Island);
}

namespace DiceKingdoms.Interface
{
    public class BuildInterface(BuildData data, IntPtr pointer)
    {
        public BuildData Data => data;
        public IntPtr Pointer => pointer;
        public void OnEnable() { }
        public void OnDisable() { }
        public void RefreshButtons() { }
    }
}
