// Stand-in for the game's scene files (races), which are not written: see Scenes.cs.
using System.Collections.Generic;
using System.Linq;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Builds the race scene table: "inGame" lists the race's managers, cameras, HUD and bullet
		/// prefabs, and "assets" lists the bundled effects, one straight stage piece and four
		/// racers made by Doll. The fixed array is extended with generated entries: six cool time
		/// gauges numbered 0 to 5, matching the CoolTimeGauge0 to CoolTimeGauge5 names the UI entry
		/// lists, and their icon effects. It also adds three combo digits, each with an N, E, X and
		/// XE image matching the names in the ComboCounter entry. The stage piece's route points
		/// sit at z 0, 50 and 100, in line with its _routeLength of 100.
		/// </summary>
		static Dictionary<string, string[]> RaceScenes()
		{
			return new Dictionary<string, string[]>
			{
				{ "inGame", new[] {
					"inGame/Controller:inGameController,IngameDirectionController", "inGame/ActorManager:ActorManager,ActorLateUpdater",
					"inGame/ResourceManager:IngameResourceManager", "inGame/StageManager:IngameStageManager", "inGame/EffectManager:IngameEffectManager",
					"inGame/BulletManager:BulletManager(_wrestleBullet=/Prefabs/WrestleBullet;_shootingBullet=/Prefabs/ShootingBullet;_explosionBullet=/Prefabs/ExplosionBullet)",
					"inGame/PauseManager:PauseManager", "inGame/InputManager:IngameInputManager", "inGame/TutorialManager:IngameTutorialManager",
					"inGame/VoiceManager:IngameVoiceManager", "inGame/Param:IngameParam",
					"inGame/Cameras:IngameCameraManager(_uiCamera=UICamera;_playerCamera=PlayerCamera;_fixedCamera=FixedCamera;_directionCamera=DirectionCamera)",
					"inGame/Cameras/UICamera:Camera,IngameCameraBase", "inGame/Cameras/PlayerCamera!:Camera,IngamePlayerCamera",
					"inGame/Cameras/FixedCamera!:Camera,IngameFixedCamera", "inGame/Cameras/DirectionCamera!:Camera,Animator,IngameAnimationCamera",
					// The HUD: the team's icons (a tap on the active one uses its psychic, on another changes members), the enemies' status, time, cool times, pause.
					"inGame/UI:Canvas,IngameUIManager(DamagePopup=/Prefabs/DamagePopup;TextPopup=/Prefabs/TextPopup;CoolTimeGauge=CoolTimeGauge0+CoolTimeGauge1+CoolTimeGauge2+CoolTimeGauge3+CoolTimeGauge4+CoolTimeGauge5)",
					"inGame/UI/PlayerTeam:IngamePlayerTeamIconController(_iconPrefab=/Prefabs/Icon)", "inGame/UI/EnemyTeamStatus:IngameEnemyTeamStatus(SimpleStatus=Simple0+Simple1+Simple2)",
					"inGame/UI/EnemyTeamStatus/SelectedStatus:IngameSelectedEnemyStatus(_attributeIconTable=blank+blank+blank)", "inGame/UI/EnemyTeamStatus/SelectedStatus/_hpGauge:IngamePlayerHpGauge",
					"inGame/UI/EnemyTeamStatus/SelectedStatus/_stateIcones:IngamePlayerStateIcones",
					"inGame/UI/EnemyTeamStatus/Simple0:IngameSimpleEnemyStatus", "inGame/UI/EnemyTeamStatus/Simple1:IngameSimpleEnemyStatus", "inGame/UI/EnemyTeamStatus/Simple2:IngameSimpleEnemyStatus",
					"inGame/UI/FlickTimeGauge:IngameFlickCoolTimeGauge", "inGame/UI/TimeText:IngameTimeText",
					// The combo counter's three digits: shown (N), their flash (E) and the next number's (X, its flash XE).
					"inGame/UI/ComboCounter:IngameComboCounter(_numberSettings=" + Blanks(10) + ";_numberImage=N0+N1+N2;_numberTrans=N0+N1+N2;_numberEffectImage=E0+E1+E2;_numberAlpha=N0+N1+N2;"
						+ "_numberEffectAlpha=E0+E1+E2;_nextNumberImage=X0+X1+X2;_nextNumberTrans=X0+X1+X2;_nextNumberTweens=X0&X0&XE0&XE0+X1&X1&XE1&XE1+X2&X2&XE2&XE2)",
					"inGame/UI/VersusDirection:IngameVersusDirectionController", "inGame/UI/WinOrLoseDirection:IngameWinOrLoseDirectionController",
					"inGame/UI/CountDownDirection:IngameCountDownDirection",
					"inGame/UI/_tutorialUI:IngameTutorialUI", "inGame/UI/_tutorialUI/_touchTrans!:EventTrigger(PointerDown=/inGame/UI/_tutorialUI>OnPointerDown;PointerUp=/inGame/UI/_tutorialUI>OnPointerUp)", "inGame/UI/_tutorialUI/_messageWindow:IngameTutorialMessageWindow",
					"inGame/UI/psychicInst:CanvasGroup,Animator", "inGame/UI/psychicInst/Chara:Image", "inGame/UI/psychicInst/Circle/Title:Text", "inGame/UI/psychicInst/Circle/Inst:Text",
					"inGame/UI/Cutin:Animator", "inGame/UI/Cutin/Chara:Image", "inGame/UI/Cutin/SkillName:Text",
					"inGame/UI/TimeLimitWarningObj:IngameTimeLimitWarning(ToTheEndThreshold=10;OnceTimeThreshold=60+30;ViewTime=1.0;FadeSpeed=0.3)",
					"inGame/UI/TimeLimitWarningObj/TimeGraphicsText:GraphicsText",
					"inGame/UI/PauseButton:Button(onClick=/inGame/UI>OnClickedPause)", "inGame/UI/AutoButton:Button(onClick=/inGame/UI>OnClickedAuto)",
					"inGame/UI/PauseDialog:GeneralDialog", "inGame/UI/PauseDialog/{dialog}",
					"Prefabs/Icon:IngameIconController(SkillGaugePrefab=/Prefabs/SkillGauge;BgTable=blank+blank+blank+blank+blank;AttributeIconTable=blank+blank+blank),EventTrigger(PointerDown=/Prefabs/Icon>PointerDown;PointerUp=/Prefabs/Icon>PointerUp)", "Prefabs/Icon/HpGauge:IngamePlayerHpGauge", "Prefabs/Icon/StatusIcones:IngamePlayerStateIcones",
					"Prefabs/SkillGauge/SpecialGurge_Mask/SpecialGurge",
					"Prefabs/DamagePopup:IngameDamagePopup(numbers=blank+blank+blank+blank+blank+blank+blank+blank+blank+blank;damages=D0+D1+D2+D3+D4+D5)",
					"Prefabs/DamagePopup/D0:Image", "Prefabs/DamagePopup/D1:Image", "Prefabs/DamagePopup/D2:Image", "Prefabs/DamagePopup/D3:Image", "Prefabs/DamagePopup/D4:Image", "Prefabs/DamagePopup/D5:Image",
					"Prefabs/TextPopup:IngameTextPopup",
					// A bullet's colliders are on its own object, tagged so that a racer's damager knows it.
					"Prefabs/WrestleBullet:WrestleBullet(tag=Bullet;_scollider=/Prefabs/WrestleBullet;_ccollider=/Prefabs/WrestleBullet;_bcollider=/Prefabs/WrestleBullet),SphereCollider,CapsuleCollider,BoxCollider",
					"Prefabs/ShootingBullet:ShootingBullet(tag=Bullet;_scollider=/Prefabs/ShootingBullet;_ccollider=/Prefabs/ShootingBullet;_bcollider=/Prefabs/ShootingBullet),SphereCollider,CapsuleCollider,BoxCollider",
					"Prefabs/ExplosionBullet:ExplosionBullet(tag=Bullet;_scollider=/Prefabs/ExplosionBullet;_ccollider=/Prefabs/ExplosionBullet;_bcollider=/Prefabs/ExplosionBullet),SphereCollider,CapsuleCollider,BoxCollider",
				}.Concat(Enumerable.Range(0, 6).Select(i => "inGame/UI/CoolTimeGauge" + i
					+ ":IngameCoolTimeGauge(_wrestleGaugeSprite=blank+blank+blank;_shootingGaugeSprite=blank+blank+blank;_wrestleSprite=blank;_shootingSprite=blank;_iconEffectImage=IconEffect)"))
					.Concat(Enumerable.Range(0, 6).Select(i => "inGame/UI/CoolTimeGauge" + i + "/IconEffect:Image"))
					.Concat(Enumerable.Range(0, 3).SelectMany(i => new[] { "inGame/UI/ComboCounter/N" + i + ":Image,uTweenAlpha", "inGame/UI/ComboCounter/E" + i + ":Image,uTweenAlpha",
						"inGame/UI/ComboCounter/X" + i + ":Image,uTweenAlpha,uTweenScale", "inGame/UI/ComboCounter/XE" + i + ":Image,uTweenAlpha,uTweenScale" })).ToArray() },
				// The race's prefabs in their bundles (src/StreamingAssets/AssetBundles holds the parameter assets that name them).
				{ "assets", Join(
					"Bundles/ingame/effect/effect_resource/VSDirection:Animator,IngameVersusDirectionController",
					"Bundles/ingame/effect/effect_resource/VSDirection/PlayerImageObj:Image", "Bundles/ingame/effect/effect_resource/VSDirection/EnemyImageObj:Image",
					"Bundles/ingame/effect/effect_resource/VSDirection/PlayerImageObjBr:Image", "Bundles/ingame/effect/effect_resource/VSDirection/EnemyImageObjBr:Image",
					"Bundles/ingame/effect/effect_resource/WinOrLoseDirection:Animator,IngameWinOrLoseDirectionController",
					"Bundles/ingame/effect/effect_resource/CountDownDirection:Animator,IngameCountDownDirection",
					"Bundles/ingame/effect/effect_resource/DirectionWorld:Animator,DirectionWorld(_AttributeParticles=P0+P1+P2)", "Bundles/ingame/effect/effect_resource/DirectionWorld/CameraObj:Camera,Animator",
					"Bundles/ingame/effect/effect_resource/DirectionWorld/P0:ParticleSystem", "Bundles/ingame/effect/effect_resource/DirectionWorld/P1:ParticleSystem", "Bundles/ingame/effect/effect_resource/DirectionWorld/P2:ParticleSystem",
					"Bundles/ingame/effect/effect_resource/Effect:ParticleSystem",
					"Bundles/ingame/stage/st01/Goal",
					"Bundles/ingame/stage/st01/st01_straight:StageParts(routePoint=Path/Point0+Path/Point1+Path/Point2;_routeLength=100)",
					"Bundles/ingame/stage/st01/st01_straight/Path/Point0:RoutePoint", "Bundles/ingame/stage/st01/st01_straight/Path/Point1:RoutePoint,Transform(localPosition=0 0 50)",
					"Bundles/ingame/stage/st01/st01_straight/Path/Point2:RoutePoint,Transform(localPosition=0 0 100)", "Bundles/ingame/stage/st01/st01_straight/EndPoint:Transform(localPosition=0 0 100)",
					"Bundles/ingame/chara/character_common/EnemySymbol:IngameEnemySymbol",
					"Bundles/ingame/broom/broom00/broom00:MeshRenderer,BroomController",
					Doll("ch0001_00"), Doll("ch0002_01"), Doll("ch0003_00"), Doll("ch0004_03")) },
			};
		}

		/// <summary>A racer's model: a blank placeholder with the components the race looks up, its body collider on a rigid body tagged Player.</summary>
		static string[] Doll(string chara)
		{
			string d = "Bundles/ingame/chara/" + chara + "/Doll";
			return new[] {
				d + ":ActorPlayer(tag=Player;_move=/" + d + ";_anim=/" + d + ";_attacker=/" + d + ";_damager=/" + d + ";_faceAnim=/" + d + ";_status=/" + d + ";_ai=/" + d + ";_ability=/" + d + ";_psychic=/" + d
					+ ";_bodyCollider=/" + d + ";_modelRoot=Model;_bodyRenderer=Model/Body;_faceRenderer=Model/Face;broomAttachTrans=Model/Hips/Spine/BroomAttach),"
					+ "PlayerMove,PlayerAnimation(_animation=Model),Animator,PlayerAttacker,PlayerDamager,FaceAnimation,PlayerStatus,PlayerAI,PlayerAbility,PlayerPsychic,SphereCollider,Rigidbody",
				d + "/_fannel:Fannel", d + "/Model:Animator", d + "/Model/Body:SkinnedMeshRenderer(sharedMesh=blank)", d + "/Model/Face:SkinnedMeshRenderer(sharedMesh=blank)",
				d + "/Model/Hips/Spine/BroomAttach" };
		}
	}
}
