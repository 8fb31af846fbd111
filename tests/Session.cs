using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// A run of the player (the start) with its printed lines; no script may throw in it.
public abstract class Session : IDisposable
{
	protected readonly List<string> Lines = new List<string>();
	protected Player Player;

	protected void Start(int width = 1920, int height = 1080) => Player = new Player(width, height, Lines.Add);

	// Opens the atlas and lets the start's 1 s zoom-out tween end.
	protected void OpenAtlas(params string[] then)
	{
		Start();
		Run("press Button_Start", "wait 1");
		Run(then);
	}

	protected void Run(params string[] commands)
	{
		foreach (var command in commands) Player.Run(command);
	}

	// Lets the page tween end; the slides show page n and the dot marker sits on its dot.
	protected void Page(int n, float slideWidth)
	{
		Run("wait 0.6");
		Assert.Equal(-slideWidth * (n - 1), Get<RectTransform>("Slides").anchoredPosition.x, 2);
		Assert.Equal(Get<Transform>("Dot_" + n).position, Get<Transform>("Dot_Marker").position);
	}

	protected static T Get<T>(string name) => Engine.Objects.First(o => o.name == name).GetComponent<T>();

	protected static bool Active(string name) => Engine.Objects.Any(o => o.name == name && o.activeInHierarchy);

	public void Dispose() => Assert.DoesNotContain(Lines, l => l.StartsWith("exception") || l.StartsWith("error"));
}
