using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTests : SceneTest
{
    [Fact]
    public void SplashFadesTheLogoThenLoadsMainAfterTwoSeconds()
    {
        bool mainLoaded = false;
        SceneManager.RegisterScene("main", () => mainLoaded = true);
        SceneManager.LoadScene("splash");
        EngineLoop.RunFrames(2);
        var starter = Object.FindObjectOfType<Starter>();
        var logo = starter.GetComponentsInChildren<Image>().First(i => i.name == "logoIn");
        Assert.True(logo.color.a < 0.05f);
        EngineLoop.RunUntil(() => Time.time >= 1.9f);
        Assert.False(mainLoaded);
        Assert.InRange(logo.color.a, 0.3f, 0.5f);
        EngineLoop.RunUntil(() => mainLoaded, 30);
        Assert.True(mainLoaded);
        Assert.InRange(Time.time, 1.95f, 2.3f);
    }
}
