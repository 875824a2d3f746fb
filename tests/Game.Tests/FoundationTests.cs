using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class FoundationTests : EngineTest
	{
		[Serializable]
		class Handoff { public int stageId; public List<int> dolls = new List<int>(); }

		[Fact]
		public void CacheManagerHandsDataToTheNextScreenAsACopyClearedOnRead()
		{
			var cache = MakeComponent<CacheManager>("CacheManager");
			var sent = new Handoff { stageId = 7 };
			sent.dolls.Add(3);
			cache.SetUnitCache(sent);
			sent.dolls.Add(99);

			var kept = (Handoff)cache.GetUnitCache(false);
			var got = (Handoff)cache.GetUnitCache();
			Assert.NotSame(sent, got);
			Assert.Equal(7, got.stageId);
			Assert.Equal(new[] { 3, 99 }, got.dolls);
			got.dolls.Clear();
			Assert.Equal(2, kept.dolls.Count);
			Assert.Null(cache.GetUnitCache());

			cache.SetGroupCache("quest", sent);
			Assert.NotNull(cache.GetGroupCache("quest", false));
			Assert.NotNull(cache.GetGroupCache("quest"));
			Assert.Null(cache.GetGroupCache("quest"));
		}

		[Fact]
		public void CacheManagerKeepsOneInstanceAcrossScenes()
		{
			var first = MakeComponent<CacheManager>("CacheManager");
			first.SetUnitCache("kept");
			Application.LoadLevel("RootMenu");
			EngineLoop.Frame();
			var second = MakeComponent<CacheManager>("CacheManager");
			EngineLoop.Frame();

			Assert.True(first);
			Assert.False(second);
			Assert.Same(first, CacheManager.Instance);
			Assert.Equal("kept", CacheManager.Instance.GetUnitCache());
		}

		class Receiver : MonoBehaviour
		{
			public readonly List<float> updates = new List<float>();
			public int completed;
			void OnValue(float v) { updates.Add(v); }
			void OnDone() { completed++; }
		}

		[Fact]
		public void ValueTweenRunsOverFramesToItsEndValueThenCallsOnComplete()
		{
			var receiver = MakeComponent<Receiver>("Tweened");
			iTweenUtil.ValueToFloat(receiver.gameObject, 0f, 10f, 0.5f, iTween.EaseType.linear, "OnValue", iTween.LoopType.none, "OnDone");

			EngineLoop.RunFrames(15);
			Assert.InRange(receiver.updates[receiver.updates.Count - 1], 4f, 6f);
			Assert.Equal(0, receiver.completed);

			EngineLoop.RunFrames(30);
			Assert.Equal(10f, receiver.updates[receiver.updates.Count - 1]);
			Assert.Equal(1, receiver.completed);
			Assert.Null(receiver.GetComponent<iTween>());
		}
	}
}
