// Stand-in for the game's scene files (town, events and encyclopedia), which are not written: see Scenes.cs.
using System.Collections.Generic;
using System.Linq;

namespace Host
{
	public static partial class Scenes
	{
		static Dictionary<string, string[]> TownScenes()
		{
			return new Dictionary<string, string[]>
			{
				{ "town_map", new[] { "CommonLoader:CommonLoader", "town_map:Town", "town_map/_NewTown:NewTown", "town_map/_FragmentSelect/New",
					"town_map/QuestGeneralDialog:QuestGeneralDialog", "town_map/QuestGeneralDialog/{dialog}",
					"town_map/QuestGeneralDialog/_Rewards:HorizontalLayoutGroup,ContentSizeFitter",
					"town_map/PastQuestGeneralDialog:PastQuestGeneralDialog", "town_map/PastQuestGeneralDialog/{dialog}",
					"town_map/PastQuestGeneralDialog/_OldQuests:VerticalLayoutGroup,ContentSizeFitter",
					"town_map/FragmentQuestGeneralDialog:FragmentQuestGeneralDialog", "town_map/FragmentQuestGeneralDialog/{dialog}",
					"town_map/FragmentQuestGeneralDialog/_OldQuests:VerticalLayoutGroup,ContentSizeFitter",
					"town_map/OldQuestGeneralDialog:OldQuestGeneralDialog", "town_map/OldQuestGeneralDialog/{dialog}",
					"town_map/OldQuestGeneralDialog/_OldQuests:VerticalLayoutGroup,ContentSizeFitter", "town_map/OldQuestGeneralDialog/RootDialog/Dialog/TextBox/ToggleBattle",
					"town_map/OldQuestGeneralDialog/RootDialog/Dialog/TextBox/ToggleAdventure", "town_map/OldQuestGeneralDialog/RootDialog/Dialog/TextBox/ProgressBG",
					"town_map/SeasonSelectGeneralDialog:SeasonSelectGeneralDialog", "town_map/SeasonSelectGeneralDialog/{dialog}",
					"town_map/SeasonSelectGeneralDialog/_OldQuests:VerticalLayoutGroup,ContentSizeFitter",
					"town_map/SideStoryGeneralDialog:SideStoryGeneralDialog", "town_map/SideStoryGeneralDialog/{dialog}",
					"town_map/EventQuestGeneralDialog:EventQuestGeneralDialog", "town_map/EventQuestGeneralDialog/{dialog}",
					"town_map/EventQuestGeneralDialog/_Events:VerticalLayoutGroup,ContentSizeFitter",
					"town_map/LevelSelectGeneralDialog:LevelSelectGeneralDialog", "town_map/LevelSelectGeneralDialog/{dialog}",
					"town_map/PastQuestFilterGeneralDialog:PastQuestFilterGeneralDialog", "town_map/PastQuestFilterGeneralDialog/{dialog}" } },
				{ "EventReward", new[] { "CommonLoader:CommonLoader", "EventReward:EventReward",
					"EventReward/_infiniteScroll:InfiniteScroll", "EventReward/_infiniteScroll/RectItemBase:RewardListItem",
					"EventReward/_infiniteScroll2:InfiniteScroll", "EventReward/_infiniteScroll2/RectItemBase:RewardExchangeListItem",
					"EventReward/_infiniteScroll3:InfiniteScroll", "EventReward/_infiniteScroll3/RectItemBase:RankingListItem", "EventReward/_ButtonNext:Button,Image",
					"EventReward/_ChangeGeneralDialog:ChangeGeneralDialog", "EventReward/_ChangeGeneralDialog/{dialog}",
					"EventReward/_ChangeErrorGeneralDialog:ChangeErrorGeneralDialog", "EventReward/_ChangeErrorGeneralDialog/{dialog}",
					"EventReward/QuestGeneralDialog:QuestGeneralDialog", "EventReward/QuestGeneralDialog/{dialog}",
					"EventReward/QuestGeneralDialog/_Rewards:HorizontalLayoutGroup,ContentSizeFitter",
					"EventReward/LevelSelectGeneralDialog:LevelSelectGeneralDialog", "EventReward/LevelSelectGeneralDialog/{dialog}" } },
				{ "Encyclopedia", new[] { "CommonLoader:CommonLoader", "Encyclopedia:Encyclopedia",
					"Encyclopedia/EncyclopediaMain:EncyclopediaMain", "Encyclopedia/EncyclopediaMap:EncyclopediaMap",
					"Encyclopedia/EncyclopediaMap/_DollModelController:DollModelControl", "Encyclopedia/EncyclopediaSoundManager:EncyclopediaSoundManager" } },
			};
		}
	}
}
