using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Scenes whose lifecycle the tests watch; the engine's scene loader finds them by name.
public class TestSceneA : SceneBase
{
	public static List<string> Log = new List<string>();
	int m_polls;
	protected override void OnCreate() { Log.Add(name + " create"); }
	protected override bool OnInitialize() { return ++m_polls > 2; }
	protected override bool OnStart() { Log.Add(name + " start"); return true; }
	protected override bool OnStop() { Log.Add(name + " stop"); return true; }
	protected override bool OnTerminate() { Log.Add(name + " end"); return true; }
}

public class TestSceneB : TestSceneA
{
}

// The game's own framework that every job runs through: the scene stack, the screen fade, the local store.
public class FrameworkTests
{
	public FrameworkTests()
	{
		Engine.Reset();
		TestSceneA.Log.Clear();
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			Engine.Step();
		}
	}

	[Fact]
	public void SceneStackRunsEachSceneThroughItsLifecycleInOrder()
	{
		var scenes = new GameObject("SceneManager").AddComponent<SceneManager>();
		Assert.Same(scenes, Toolbox.Get<SceneManager>());

		scenes.SetScene("TestSceneA");
		Frames(10);
		Assert.True(scenes.IsStable);
		Assert.Equal("TestSceneA", scenes.CurrentSceneObject.name);
		Assert.Equal(new[] { "TestSceneA create", "TestSceneA start" }, TestSceneA.Log);

		scenes.PushScene("TestSceneB");
		Assert.False(scenes.IsStable);
		Frames(10);
		Assert.Equal("TestSceneB", scenes.CurrentSceneObject.name);
		Assert.Equal("TestSceneA", scenes.GetSceneParameter(1).SceneName);
		Assert.Null(GameObject.Find("TestSceneA"));

		scenes.PopScene();
		Frames(10);
		Assert.Equal("TestSceneA", scenes.CurrentSceneObject.name);
		Assert.Equal(new[] { "TestSceneA create", "TestSceneA start", "TestSceneA stop", "TestSceneA end",
			"TestSceneB create", "TestSceneB start", "TestSceneB stop", "TestSceneB end",
			"TestSceneA create", "TestSceneA start" }, TestSceneA.Log);
	}

	[Fact]
	public void FadeCallsBackWhenCoveredAndHoldsUntilResumed()
	{
		bool covered = false, uncovered = false;
		ScreenMaskFade.DefaultRun(FadeType.Normal, () => covered = true);
		Frames(3);
		Assert.False(covered);
		Assert.True(ScreenMaskFade.IsFading());
		Frames(30);
		Assert.True(covered);
		Assert.True(ScreenMaskFade.IsFadePause());

		ScreenMaskFade.FadeResume(() => uncovered = true);
		Frames(30);
		Assert.True(uncovered);
		Assert.False(ScreenMaskFade.IsFading());
	}

	[Fact]
	public void LocalStoreLoadsBackWhatItSavedWithItsNumberTypes()
	{
		var data = new Dictionary<string, object> { { "version", 3L }, { "rate", 2.5 }, { "list", new List<object> { 1L, "a" } } };
		JsonDbFiler.Save(data, JsonDBID.StageData);
		Dictionary<string, object> back = JsonDbFiler.Load(JsonDBID.StageData);
		Assert.Equal(3L, (long)back["version"]);
		Assert.Equal(2.5, (double)back["rate"]);
		Assert.Equal("a", ((List<object>)back["list"])[1]);

		JsonDbFiler.Delete(JsonDBID.StageData);
		Assert.Null(JsonDbFiler.Load(JsonDBID.StageData));
	}

	[Fact]
	public void JsonNodeReadsRepliesAsTheHandlersExpect()
	{
		JsonNode node = JsonNode.Parse("{\"params\":{\"userid\":\"42\",\"gold\":120,\"list\":[{\"id\":7},{\"id\":8}]}}");
		Assert.Equal("42", node["params"]["userid"].Get<string>());
		Assert.Equal(120L, node["params"]["gold"].Get<long>());
		Assert.Equal(2, node["params"]["list"].Count);
		Assert.Equal(8L, node["params"]["list"][1]["id"].Get<long>());
		// A missing section counts nothing and holds nothing.
		Assert.Equal(0, node["params"]["itemRuby"].Count);
		Assert.Null(node["params"]["itemRuby"].Get<object>());
	}
}
