/*
 * Records one link from a generator item to a neighbouring item.
 */
namespace Zenvodor.XQuest1.Engine.Autogen
{
    public class GenConnection
    {
        public GeneratorEngine.Directions Direction;
        public GeneratorItem Item;
    }
}
