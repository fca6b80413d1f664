/*
 * Describes one piece placed on the generator grid by its row, column, width and height, wrapping
 * an editor item and holding its connections to other pieces.
 */
using System;
using System.Collections.Generic;
using Zenvodor.XQuest1.Domain.Quest;

namespace Zenvodor.XQuest1.Engine.Autogen
{
    public class GeneratorItem
    {
        public int row;
        public int col;
        public int w;
        public int h;
        public EditorItem item;
        public List<GenConnection> Connections;

        public GeneratorItem()
        {
            this.Connections = new List<GenConnection>();
        }

        /// <summary>
        /// Returns true at the first connection whose item name starts with "xcor", and false for
        /// an empty list. Each connection's item and inner item must be non-null, or the loop
        /// throws.
        /// </summary>
        public Boolean HasCorridorConnection()
        {
            foreach (GenConnection c in this.Connections)
            {
                if (c.Item.item.Name.StartsWith("xcor"))
                {
                    return true;
                }
            }

            return false;
        }

    }
}
