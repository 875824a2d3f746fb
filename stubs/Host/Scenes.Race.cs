// Stand-in for the game's scene files (races), which are not written: see Scenes.cs.
using System.Collections.Generic;
using System.Linq;

namespace Host
{
	public static partial class Scenes
	{
		static Dictionary<string, string[]> RaceScenes()
		{
			return new Dictionary<string, string[]>
			{
			};
		}
	}
}
