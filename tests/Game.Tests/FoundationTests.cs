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
			cache.SetGroupCache("quest", sent);
			// Added after the call that stores it and still seen on read, so the copy is taken
			// when read, not when stored.
			sent.dolls.Add(99);

			// Passing false leaves the entry in place; the plain read below clears it.
			var kept = (Handoff)cache.GetGroupCache("quest", false);
			var got = (Handoff)cache.GetGroupCache("quest");
			Assert.NotSame(sent, got);
			Assert.Equal(7, got.stageId);
			Assert.Equal(new[] { 3, 99 }, got.dolls);
			got.dolls.Clear();
			// Each read returns its own copy, so clearing one leaves the other with its 2 items.
			Assert.Equal(2, kept.dolls.Count);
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
			// The duplicate made after the scene change is destroyed, and a destroyed object tests
			// false.
			Assert.False(second);
			Assert.Same(first, CacheManager.Instance);
			Assert.Equal("kept", CacheManager.Instance.GetUnitCache());
		}
	}
}
