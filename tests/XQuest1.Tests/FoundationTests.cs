using System.Linq;
using Xunit;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Engine.Autogen;

namespace XQuest1.Tests
{
    public class FoundationTests : GameTest
    {
        [Fact]
        public void RandomDungeonHoldsStartSquaresAnExitAndEnemies()
        {
            var level = new EditorLevelInfo { AutogenOptions = new GeneratorOptions { RoomsCount = 9, DifficultyLevel = 1, CorridorsFactor = 1 } };

            LevelHelper.LoadRandomLevel(level);

            var items = level.MapItems.SelectMany(r => r).Where(m => m.Item != null).Select(m => m.Item).ToList();
            Assert.Equal(4, items.Count(i => i.ItemType == EditorItem.EditorItemTypes.Character && i.Name.StartsWith("start")));
            Assert.Single(items, i => i.Name == "exit01");
            Assert.Contains(items, i => i.ItemType == EditorItem.EditorItemTypes.Character && !i.Name.StartsWith("start"));
        }
    }
}
