/*
 * Starts the home scene and checks its start button, links, info panels, web view error handling,
 * back key, slide swipes and wide-screen layout. Results come from scene objects and from Lines,
 * the log of scene loads, opened URLs and quit events.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests : Session
{
	UniWebView Web => Get<UniWebView>("Webview");

	[Fact]
	public void StartHidesTheWebViewShowsTheLoaderAndOpensTheAtlas()
	{
		Start();
		// Kept before the press so the later check still refers to the home scene's web view after
		// the atlas loads.
		var web = Web;
		Get<Button>("Button_Start").onClick.Invoke();
		// The loader shows at once, before the wait lets the atlas finish loading.
		Assert.True(Active("LoaderCanvas(Clone)"));
		Run("wait 0.02");
		Assert.False(web.Shown);
		Assert.Equal("scene loaded: 3DSkullAtlas", Lines[^1]);
		Assert.True(Active("HeadModel"));
	}

	[Fact]
	public void LinksOpenTheirUrls()
	{
		Start();
		Run("press Button_FullText", "press Button_TorroNor");
		// Entry 0 is the home scene load, so the two presses log entries 1 and 2 in order.
		Assert.Equal(new[] { "URL opened: http://www.torronor.example/applinks/skullatlas", "URL opened: http://www.torronor.example" }, Lines.GetRange(1, 2));
	}

	[Theory]
	[InlineData("Bibliography")]
	[InlineData("Authors")]
	public void APanelHidesTheWebViewWhileOpen(string panel)
	{
		Start();
		Run("press Button_Open" + panel);
		Assert.True(Active("Panel_" + panel));
		Assert.False(Web.Shown);
		Run("press Button_Close" + panel);
		Assert.False(Active("Panel_" + panel));
		Assert.True(Web.Shown);
	}

	[Fact]
	public void APageErrorShowsTheErrorAndKeepsTheWebViewHidden()
	{
		Start();
		Run("pageerror");
		Assert.True(Active("Text_ConnError"));
		Assert.False(Web.Shown);
		// Closing a panel would normally show the web view again, but not after an error.
		Run("press Button_OpenAuthors", "press Button_CloseAuthors");
		Assert.False(Web.Shown);
	}

	[Fact]
	public void ReloadClearsTheErrorAndShowsTheWebView()
	{
		Start();
		Run("pageerror", "press Button_WebViewHome");
		// Reload loads the home scene a second time rather than only reshowing the view.
		Assert.Equal(new[] { "scene loaded: Home", "scene loaded: Home" }, Lines);
		Assert.False(Active("Text_ConnError"));
		Assert.True(Web.Shown);
	}

	[Fact]
	public void BackKeyQuits()
	{
		Start();
		Run("key Escape");
		Assert.True(Player.Quit);
		Assert.Equal("app quit", Lines[^1]);
	}

	[Fact]
	public void SwipesTurnTheSlidesAndMoveTheDot()
	{
		Start();
		// Page is given the expected slide and a slide width of 800.
		Run("drag 1000 300 1100 300");
		Page(1, 800); // before the first slide: back
		Run("drag 1000 300 650 300");
		Page(1, 800); // slow and under half a slide
		Run("drag 1000 300 500 300");
		Page(2, 800); // slow and past half a slide
		Run("drag 1000 300 1100 300");
		Page(1, 800); // a flick back
		Run("drag 1000 300 900 300", "drag 1000 300 900 300", "drag 1000 300 900 300");
		Page(3, 800); // flicks, the last past the last slide
	}

	[Theory]
	[InlineData(1920, 0, 0f)]
	[InlineData(2560, 113, .08335f)]
	public void AWideScreenMovesTheSidesInAndTrimsTheFullWidthElement(int width, int offset, float trim)
	{
		// At 1920 wide the sides stay at ±480 and the header spans the full width; at 2560 the
		// sides move 113 units inward and the header is trimmed by 0.08335 at each end.
		Start(width, 1080);
		Assert.Equal(-480f + offset, Get<RectTransform>("Panel_Left").anchoredPosition.x);
		Assert.Equal(480f - offset, Get<RectTransform>("Panel_Right").anchoredPosition.x);
		var header = Get<RectTransform>("Panel_Header");
		Assert.Equal(trim, header.anchorMin.x, 4);
		Assert.Equal(1 - trim, header.anchorMax.x, 4);
	}
}
