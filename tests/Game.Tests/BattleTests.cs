using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static UserDataModel;

namespace Game.Tests
{
	public class BattleTests : GameTest
	{
		static readonly Assembly GameCode = typeof(inGameController).Assembly;

		static object GetProp(object target, string name)
		{
			return target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
		}

		// ---- entering a race as the program does ----

		/// <summary>
		/// A returning player at the menu picks stage 10000102 (race 1: course01, one enemy doll) with team 1, as PrepareBattle does:
		/// the stage cached, start-game sent (for a tutorial inGame sends it), then the "inGame" scene loaded.
		/// </summary>
		void EnterBattle(int timeLimit, bool tutorial = false, Action beforeRestart = null, List<int> nonEntryDollIds = null)
		{
			Registered("バトル", beforeRestart);
			StartUntilScene("RootMenu");
			EngineLoop.RunFrames(100);
			EngineLoop.Exceptions.Clear();

			ModelManager.MasterDataModel.GetRace(1).time_limit = timeLimit;
			// the battle tutorial is entered as Adventure does: the progress saved with set-user-data first
			ModelManager.UserDataModel.user_param.ingame_tutorial_progress = tutorial ? 1 : 7;
			bool saved = false;
			ModelManager.SetCoroutine(APIManager.Instance.setUserData(ModelManager.UserDataModel.user_param, r => saved = true));
			RunUntil(() => saved);
			var stage = new EventData { stage_id = 10000102, title = "第1章 はじめてのレース" };
			CacheManager.Instance.SetGroupCache("EventData", stage);
			CacheManager.Instance.SetGroupCache("EventLocaleData", new EventLocaleData { event_type = tutorial ? 7 : 1, sub_type = 1, event_data = new[] { stage } });
			CacheManager.Instance.SetGroupCache("SelectedTeamIndex", 0);
			CacheManager.Instance.SetGroupCache("NonEntryDollIds", nonEntryDollIds ?? new List<int>());
			served = Server.Served.Count;
			if (!tutorial)
			{
				bool started = false;
				ModelManager.SetCoroutine(APIManager.Instance.StartGame(10000102, 1, new List<int> { 1, 2, 3 }, r => started = true));
				RunUntil(() => started);
			}
			SceneChangeManager.Instance.startChangeScene("inGame", SceneChangeManager.LoadingType.Image, true, false);
		}

		int served;
		List<string> Calls { get { return Server.Served.Skip(served).ToList(); } }

		static string Scene { get { return SceneManager.GetActiveScene().name; } }

		static string State
		{
			get { return inGameController.Instance == null ? "" : GetProp(inGameController.Instance, "CurrentState").ToString(); }
		}

		/// <summary>Runs 20 fps frames (the race's own timers run on them) until the condition holds; a tap skips each intro and ending direction.</summary>
		static void RunBattle(Func<bool> condition, int maxFrames = 1500)
		{
			for (int i = 0; i < maxFrames && !condition(); i++)
			{
				if (State == "EndDirection") Host.Player.Tap("inGame/UI");
				EngineLoop.Frame(0.05f);
				System.Threading.Thread.Sleep(1);
				if (Scene != "inGame") EngineLoop.Exceptions.Clear();
				Assert.Empty(EngineLoop.Exceptions);
			}
			Assert.True(condition(), "condition not met in state " + State + " of scene " + Scene);
		}

		/// <summary>The player's tap on the object at the path, and the frame that sees it.</summary>
		static void Tap(string path)
		{
			Assert.True(Host.Player.Tap(path), path);
			EngineLoop.Frame(0.05f);
		}

		// ---- the race ----

		[Fact]
		public void ARaceSetUpFromTheTeamAndStageIsWonByAPsychicBlastThenEndGameAndTheResult()
		{
			EnterBattle(180);
			Assert.Contains("start-game", Calls);

			RunBattle(() => State == "Game");
			var me = ActorManager.Instance.GetActivePlayer(0);
			var enemy = ActorManager.Instance.GetActivePlayer(1);
			Assert.Equal(3, ActorManager.Instance.GetTeam(0).MemberCount);
			Assert.Equal(1, ActorManager.Instance.GetTeam(1).MemberCount);
			Assert.Equal(1000, me.Status.MaxHP);
			Assert.Equal(800, enemy.Status.MaxHP);
			Assert.Equal(180f, inGameController.Instance.LimitTime);

			RunBattle(() => me.Move.Progress > 0.05f);
			Assert.InRange(enemy.Move.Progress, 0.02f, 0.1f);
			Assert.True(me.transform.position.z > 30f, "the racer moves along the route (+z)");
			Assert.InRange(inGameController.Instance.GameTimer, 170f, 179.5f);

			// the enemy's attacks hit: HP falls, the icon's gauge follows, the psychic gauge rises with the damage taken
			RunBattle(() => me.Status.CurrentHP < me.Status.MaxHP);
			EngineLoop.Frame(0.05f);
			var icons = IngameUIManager.Instance.GetPlayerTeamIconController();
			Assert.Equal(me.Status.CurrentHPRate, GetField<IngamePlayerHpGauge>(icons.GetIconController(0), "HpGauge").HpRate);
			Assert.True(me.Status.CurrentPsychicPower > 0f);

			// a tap on the second member's icon changes members
			Assert.True(Host.Player.Tap("inGame/UI/PlayerTeam/_iconRoot/Icon1"));
			RunBattle(() => ActorManager.Instance.GetActivePlayerIndex(0) == 1);
			var second = ActorManager.Instance.GetActivePlayer(0);
			Assert.NotSame(me, second);

			// once its gauge is full, a tap on its icon uses its psychic, which downs the enemy
			RunBattle(() => second.Psychic.CanUse);
			Assert.True(Host.Player.Tap("inGame/UI/PlayerTeam/_iconRoot/Icon1"));
			Assert.True(inGameController.Instance.ReservedPsychic);
			RunBattle(() => !enemy.Status.IsAlive);
			Assert.Equal(0, enemy.Status.CurrentHP);

			RunBattle(() => Scene == SceneChangeManager.RESULT_SCENE && Calls.Contains("end-game"));
			Assert.DoesNotContain("end-quest", Calls);
		}

		[Fact]
		public void PartsOnTheLeaderArmItWithTheirAdditionsAndAMemberDownAtZeroHpIsReplacedByTheNext()
		{
			// ブレードL (addition 1, rarity 3) and ライフルM (addition 2, rarity 2) saved on the leader's board, as the assembly's save sends them
			EnterBattle(180, beforeRestart: () =>
			{
				bool saved = false;
				ModelManager.SetCoroutine(APIManager.Instance.SetBoardInfo(1, "{\"partsList\":[{\"i_PartsID\":4},{\"i_PartsID\":5}]}", () => saved = true));
				RunUntil(() => saved);
			});
			RunBattle(() => State == "Game");
			var me = ActorManager.Instance.GetActivePlayer(0);

			// the shipped addition list's rarity entries: the blade's hits x1.75, the rifle's shot x1.2
			Assert.Equal(175f, me.AI.WrestleParam.Single().WrestleParam.HitParameters.Single().Attack, 3);
			Assert.Equal(96f, me.AI.ShootingParam.Single().ShootingParam._attack, 3);

			// at HP 0 the member plays the death action, then the next member races
			me.Status.AddDamage(me.Status.MaxHP, null);
			RunBattle(() => me.Attacker.IsDeathAction);
			RunBattle(() => ActorManager.Instance.GetActivePlayerIndex(0) == 1);
			Assert.True(me.Status.IsDead);
			Assert.True(ActorManager.Instance.GetActivePlayer(0).Status.IsAlive);
		}

		[Fact]
		public void WithTheFirstMemberLeftOutTheNewLeaderRacesWithThePartsOnItsOwnBoard()
		{
			// doll 1 cached as one that may not enter, as PrepareBattle does; the blade and the rifle saved on doll 2's board
			EnterBattle(180, nonEntryDollIds: new List<int> { 1 }, beforeRestart: () =>
			{
				bool saved = false;
				ModelManager.SetCoroutine(APIManager.Instance.SetBoardInfo(2, "{\"partsList\":[{\"i_PartsID\":4},{\"i_PartsID\":5}]}", () => saved = true));
				RunUntil(() => saved);
			});
			RunBattle(() => State == "Game");
			Assert.Equal(2, ActorManager.Instance.GetTeam(0).MemberCount);
			var me = ActorManager.Instance.GetActivePlayer(0);
			Assert.Equal(175f, me.AI.WrestleParam.Single().WrestleParam.HitParameters.Single().Attack, 3);
			Assert.Equal(96f, me.AI.ShootingParam.Single().ShootingParam._attack, 3);
		}

		[Fact]
		public void ARaceWithoutATimeLimitRunsToTheGoalWhichLosesUnderTheDestroyRule()
		{
			EnterBattle(0);
			RunBattle(() => State == "Game");
			Assert.False(GetField<IngameTimeText>(IngameUIManager.Instance, "TimeText").gameObject.activeSelf);

			// members downed by the enemy on the way are replaced; the one racing reaches the goal
			RunBattle(() => inGameController.Instance.IsDecideWinner);
			Assert.True(ActorManager.Instance.GetActivePlayer(0).Move.IsGoal, "no time-out with a limit of 0");

			RunBattle(() => Scene == "town_map");
			Assert.Contains("end-game", Calls);
		}

		[Fact]
		public void ARaceLostOnTimeSendsEndGameAndGoesToTheTown()
		{
			EnterBattle(2);
			RunBattle(() => State == "Game");
			RunBattle(() => State != "Game");
			Assert.InRange(inGameController.Instance.GameTimerFromStart, 1.9f, 2.2f);
			Assert.False(inGameController.Instance.IsDecideWinner);
			Assert.True(ActorManager.Instance.GetActivePlayer(0).Move.Progress < 0.5f);

			RunBattle(() => Scene == "town_map");
			Assert.Contains("end-game", Calls);
		}

		// ---- the screen ----

		[Fact]
		public void TheHudFollowsTheRaceAndTheTutorialStepAdvancesOnATap()
		{
			EnterBattle(62, tutorial: true);
			RunBattle(() => State == "Game");
			Assert.Equal("start-game", Calls.First(c => c == "start-game" || c == "end-game"));
			var ui = IngameUIManager.Instance;
			var me = ActorManager.Instance.GetActivePlayer(0);
			var enemy = ActorManager.Instance.GetActivePlayer(1);

			// the tutorial's first step: at 0.5 s the race pauses, the message shows, changing members is forbidden
			RunBattle(() => PauseManager.IsGamePause);
			Assert.True(IngameTutorialManager.IsForbid(0, IngameDefs.TutorialActionFlag.ForbidChange));
			Assert.False(IngameTutorialManager.IsForbid(0, IngameDefs.TutorialActionFlag.ForbidPsychic));
			var window = GetField<IngameTutorialMessageWindow>(ui.TutorialUI, "_messageWindow");
			EngineLoop.Frame(0.05f);
			Assert.True(window.gameObject.activeSelf);
			float paused = inGameController.Instance.GameTimer;
			Tap("inGame/UI/_tutorialUI/_messageWindow");
			Assert.Equal("はじめのメッセージ", GetField<UnityEngine.UI.Text>(window, "_messageText").text);
			Assert.True(PauseManager.IsGamePause);
			Assert.Equal(paused, inGameController.Instance.GameTimer);
			Tap("inGame/UI/_tutorialUI/_messageWindow");
			Assert.False(PauseManager.IsGamePause);
			Assert.False(window.gameObject.activeSelf);

			// time text
			EngineLoop.Frame(0.05f);
			var time = GetField<IngameTimeText>(ui, "TimeText");
			int left = (int)inGameController.Instance.GameTimer;
			Assert.Equal((left / 60).ToString("00"), GetField<UnityEngine.UI.Text>(time, "MinutesText").text);
			Assert.Equal((left % 60).ToString("00"), GetField<UnityEngine.UI.Text>(time, "SecondText").text);

			// cool-time gauge of the active member's wrestle action
			var gauge = GetField<IngameCoolTimeGauge[]>(ui, "CoolTimeGauge").Last();
			Assert.True(gauge.gameObject.activeSelf);
			Assert.Equal("ブレード", GetField<UnityEngine.UI.Text>(gauge, "_textName").text);
			me.Status.SetWrestleCoolTime(0, 1.0f);
			EngineLoop.Frame(0.05f);
			Assert.True(GetField<GameObject>(gauge, "_gaugeRoot").activeSelf);
			Assert.False(GetField<GameObject>(gauge, "_textRoot").activeSelf);
			RunBattle(() => !me.Status.IsWrestleCooling(0));
			EngineLoop.Frame(0.05f);
			Assert.False(GetField<GameObject>(gauge, "_gaugeRoot").activeSelf);
			Assert.True(GetField<GameObject>(gauge, "_textRoot").activeSelf);

			// the last-minute warning
			var warning = GetField<GameObject>(ui, "TimeLimitWarningObj").GetComponent<IngameTimeLimitWarning>();
			Assert.False(GetField<UnityEngine.UI.Image>(warning, "BgImage").gameObject.activeSelf);
			RunBattle(() => inGameController.Instance.GameTimer < 59.9f);
			EngineLoop.Frame(0.05f);
			Assert.True(GetField<UnityEngine.UI.Image>(warning, "BgImage").gameObject.activeSelf);

			// the pause button stops the race behind the pause dialog, whose "バトルに戻る" closes it
			var pause = GetField<GeneralDialog>(ui, "PauseDialog");
			Tap("inGame/UI/PauseButton");
			RunBattle(() => pause.IsOpen);
			Assert.True(PauseManager.IsPause);
			Assert.Equal("バトルに戻る", Host.Player.Find("inGame/UI/PauseDialog/RootDialog/Dialog/ButtonBox/YesNo/ButtonYes/Text").GetComponent<UnityEngine.UI.Text>().text);
			Tap("inGame/UI/PauseDialog/RootDialog/Dialog/ButtonBox/YesNo/ButtonYes");
			RunBattle(() => !pause.IsOpen);
		}

		[Fact]
		public void BackToTheBattleFromThePauseOrTheRetireQuestionResumesTheRaceAndItsMusic()
		{
			EnterBattle(180);
			RunBattle(() => State == "Game");
			var ui = IngameUIManager.Instance;
			var buttons = GetField<GeneralDialog>(ui, "PauseDialog").transform.Find("RootDialog/Dialog/ButtonBox/YesNo");
			var bgm = GetField<AudioSource>(GetField<BGMChannel>(SoundManager.Instance, "_BGMChannelPrimary"), "source");
			foreach (var retire in new[] { false, true })
			{
				ui.OnClickedPause();
				EngineLoop.Frame(0.05f);
				Assert.True(PauseManager.IsPause);
				Assert.False(bgm.isPlaying);
				// "リタイアする" asks again, with its own "バトルに戻る"
				if (retire) buttons.Find("ButtonNo").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
				buttons.Find("ButtonYes").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
				EngineLoop.Frame(0.05f);
				Assert.False(PauseManager.IsPause);
				Assert.True(bgm.isPlaying);
			}
			float left = inGameController.Instance.GameTimer;
			RunBattle(() => inGameController.Instance.GameTimer < left - 0.5f);
		}

		// ---- the rules the race rests on ----

		/// <summary>The race's parameters as IngameParam.Initialize caches them: damage curve 0..100 (rate 0.01), fix value 100, combo +100 per hit capped at 50.</summary>
		static SO_PsychicParamList Rules(params SO_PsychicParam[] psychics)
		{
			var ingame = MakeComponent<IngameParam>("IngameParam");
			var calc = Asset<SO_IngameCalculateParam>();
			calc.DamageParam.param1 = 0f; calc.DamageParam.param2 = 100f; calc.DamageParam.param3 = 0.01f; calc.DamageParam.fixValue1 = 100f;
			calc.ComboParam.param1 = 0f; calc.ComboParam.param2 = 100f; calc.ComboParam.param3 = 1f; calc.ComboParam.power = 1f; calc.ComboParam.max = 50f;
			var list = Asset<SO_PsychicParamList>();
			SetField(list, "_psychicArray", psychics);
			list.Prepare();
			SetField(ingame, "calculateParam", calc);
			SetField(ingame, "psychicParam", list);
			return list;
		}

		/// <summary>A racer as its prefab holds it (status, psychic) in a team, kept inactive so only the rule under test runs.</summary>
		static ActorPlayer Racer(int team, Defs.Attribute attribute, float defense = 50f, int psychic = 0)
		{
			var go = new GameObject("Racer");
			go.SetActive(false);
			var actor = go.AddComponent<ActorPlayer>();
			SetField(actor, "_status", go.AddComponent<PlayerStatus>());
			SetField(actor, "_psychic", go.AddComponent<PlayerPsychic>());
			var teamObject = new GameObject("Team");
			teamObject.SetActive(false);
			actor.MyTeam = teamObject.AddComponent<IngameTeam>();
			actor.MyTeam.TeamIndex = team;
			var setting = (SO_IngameSetting.PlayerSetting)Value(typeof(SO_IngameSetting.PlayerSetting));
			setting.SetAttribute(attribute);
			setting.SetDefensePower(defense);
			setting.SetMaxHP(1000);
			setting.SetDurability(50f);
			setting.SetPsychic(psychic);
			actor.Psychic.Prepare(psychic, attribute);
			actor.Status.SetStatus(setting);
			return actor;
		}

		static int Damage(float bullet, float attack, Defs.Attribute atr, ActorPlayer attacker, ActorPlayer damager, out bool weak, out bool resist)
		{
			bool critical;
			return IngameParam.CalculateDamage(bullet, attack, 1f, atr, attacker, damager, null, null, out weak, out resist, out critical);
		}

		[Fact]
		public void DamageFollowsAttributeCompatibilityDefenceComboResistsAndItsBounds()
		{
			Rules();
			var attacker = Racer(1, Defs.Attribute.Heat);
			bool weak, resist;

			// attack 150 - defence 50 = 100 on the curve: 100 * (1 - e^-1) = 63.2, so (100 + 63.2) x rate
			Assert.Equal(163, Damage(100, 150, Defs.Attribute.Heat, attacker, Racer(0, Defs.Attribute.Heat), out weak, out resist));
			Assert.False(weak || resist);
			Assert.Equal(212, Damage(100, 150, Defs.Attribute.Heat, attacker, Racer(0, Defs.Attribute.Blow), out weak, out resist));
			Assert.True(weak);
			Assert.Equal(81, Damage(100, 150, Defs.Attribute.Heat, attacker, Racer(0, Defs.Attribute.Pulse), out weak, out resist));
			Assert.True(resist);
			Assert.Equal(IngameDefs.AttributeCompatibility.Advantage, IngameDefs.CheckAttributeCompatibility(Defs.Attribute.Blow, Defs.Attribute.Pulse));
			Assert.Equal(IngameDefs.AttributeCompatibility.Advantage, IngameDefs.CheckAttributeCompatibility(Defs.Attribute.Pulse, Defs.Attribute.Heat));
			Assert.Equal(IngameDefs.AttributeCompatibility.Even, IngameDefs.CheckAttributeCompatibility(Defs.Attribute.None, Defs.Attribute.Heat));

			// a heat resist of 0.4 takes 40% off heat hits only
			var resisting = Racer(0, Defs.Attribute.Heat);
			resisting.Status.Ailments.SetStatusAilment(IngameDefs.StatusAilments.ResistHeat, 5f, 0.4f);
			Assert.Equal(97, Damage(100, 150, Defs.Attribute.Heat, attacker, resisting, out weak, out resist));
			Assert.Equal(163, Damage(100, 150, Defs.Attribute.None, attacker, resisting, out weak, out resist));

			// from the second hit of a chain the combo bonus (capped at 50) adds to the attack: 150 on the curve
			attacker.MyTeam.AddCombo();
			attacker.MyTeam.AddCombo();
			Assert.Equal(177, Damage(100, 150, Defs.Attribute.Heat, attacker, Racer(0, Defs.Attribute.Heat), out weak, out resist));

			// a defence above the attack gives no damage, a huge hit stops at 9999
			Assert.Equal(0, Damage(100, 150, Defs.Attribute.Heat, attacker, Racer(0, Defs.Attribute.Heat, defense: 1000f), out weak, out resist));
			Assert.Equal(9999, Damage(100000, 150, Defs.Attribute.Heat, attacker, Racer(0, Defs.Attribute.Heat), out weak, out resist));
		}

		[Fact]
		public void CounterPsychicsApplyTheCounterAilmentsNotTheBarrierOnes()
		{
			var psychic = Asset<SO_PsychicParam>();
			SetField(psychic, "_id", 7);
			var settings = new[] { IngameDefs.PsychicType.WeakenCounter, IngameDefs.PsychicType.ForbidCounter }.Select(type =>
			{
				var e = (SO_PsychicParam.PsychicEffectSetting)Value(typeof(SO_PsychicParam.PsychicEffectSetting));
				SetField(e, "_target", IngameDefs.PsychicTarget.MySelf);
				SetField(e, "_type", type);
				SetField(e, "_effectTime", 3f);
				SetField(e, "_effectValue", 0.5f);
				SetField(e, "_particleNo", IngameDefs.IngameEffectNo.None);
				return e;
			}).ToArray();
			SetField(psychic, "_effectSettings", settings);
			Rules(psychic);
			var racer = Racer(0, Defs.Attribute.Heat, psychic: 7);

			racer.Psychic.UsePsychic();

			var ailments = racer.Status.Ailments;
			Assert.True(ailments.CheckStatusAilments(IngameDefs.StatusAilments.WeakenCounter));
			Assert.True(ailments.CheckStatusAilments(IngameDefs.StatusAilments.ForbidCounter));
			Assert.False(ailments.CheckStatusAilments(IngameDefs.StatusAilments.WeakenBarrier));
			Assert.False(ailments.CheckStatusAilments(IngameDefs.StatusAilments.ForbidBarrier));
			Assert.Equal(0.5f, ailments.GetCounterRate(), 4);
			Assert.Equal(1f, ailments.GetBarrierRate(), 4);
		}

		[Fact]
		public void AWrestleActionsCopyKeepsEveryHitValueIncludingKnockBackDecay()
		{
			var wrestle = Asset<SO_ActionParamWrestle>();
			var hit = new ActionParamWrestleHitParameter { Attack = 120f, KnockBack = 6f, KnockBackDec = 3f };
			wrestle._HitParameters = new List<ActionParamWrestleHitParameter> { hit };

			var copy = (SO_ActionParamWrestle)wrestle.DeepCopy();

			var copied = copy._HitParameters.Single();
			Assert.NotSame(hit, copied);
			Assert.Equal(120f, copied.Attack);
			Assert.Equal(6f, copied.KnockBack);
			Assert.Equal(3f, copied.KnockBackDec);
		}

		/// <summary>A new asset with Unity's serialised defaults, its unset ScriptableObject references new assets too.</summary>
		static T Asset<T>() where T : ScriptableObject { return (T)Asset(typeof(T)); }
		static ScriptableObject Asset(Type type)
		{
			var so = ScriptableObject.CreateInstance(type);
			for (var t = type; t != null && t.Assembly == GameCode; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (typeof(ScriptableObject).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.GetValue(so) as UnityEngine.Object == null)
						f.SetValue(so, Asset(f.FieldType));
			return so;
		}

		/// <summary>A new serialised value as Unity fills one: nested serialisable classes made, arrays and lists empty.</summary>
		static object Value(Type type, int depth = 0)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			var v = Activator.CreateInstance(type, true);
			if (depth > 5 || type.IsPrimitive || type.IsEnum) return v;
			foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (f.GetValue(v) == null && !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)
					&& (f.FieldType == typeof(string) || f.FieldType.IsArray || f.FieldType.IsGenericType || f.FieldType.IsSerializable && f.FieldType.IsClass))
					f.SetValue(v, Value(f.FieldType, depth + 1));
			return v;
		}
	}
}
