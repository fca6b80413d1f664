/*
 * Level list result whose Results list is created empty by the constructor, so a new instance
 * never holds null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Zenvodor.XQuest1.Online.Entity
{
	public class ListLevelsResult : BaseResult
	{
		public List<ListLevelsSingleResult> Results { get; set; }

		public ListLevelsResult()
		{
			Results = new List<ListLevelsSingleResult>();
		}
	}
}
