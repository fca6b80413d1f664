/*
 * Holds a level's data with no behaviour: its square grid, the hero and enemy lists, difficulty,
 * the current turn against its limit, and the boss and searched-item conditions for exiting.
 */
using System;
using System.Collections.Generic;
using Zenvodor.XQuest1.Common;

namespace Zenvodor.XQuest1.Items
{
	public class LevelState
	{
		public LevelSquare[][]  Squares;
		public List<Enemy>      HeroCreatures;
		public List<Enemy>      Enemies;
		public int        DifficultyLevel;
		public int        TurnsLimit;
		public int        CurrentTurn;
		public Boolean    IsBossInPlay;
		public Boolean    IsBossRequiredToExitAndAlive;
		public Boolean    IsItemRequiredToExitAndToBeSearched;
	}
}
