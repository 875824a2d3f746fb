// Stand-in for the game's scene files (stories and the home talk), which are not written: see Scenes.cs.
using System.Collections.Generic;
using System.Linq;

namespace Host
{
	public static partial class Scenes
	{
		static Dictionary<string, string[]> StoryScenes()
		{
			return new Dictionary<string, string[]>
			{
			};
		}
	}
}
