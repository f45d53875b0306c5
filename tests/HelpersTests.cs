using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

public class HelpersTests
{
    readonly ITestOutputHelper o;
    public HelpersTests(ITestOutputHelper o) { this.o = o; }

    static string St(string p) { var c = World.Get<Animator>(p).GetCurrentAnimatorClipInfo(0); return c.Length > 0 ? c[0].clip.name : "-"; }
    [Fact]
    public void Explore()
    {
        SceneToScene.lastMenuAnimationName = null;
        World.Boot();
        var logo = World.Get<Logo>("Logo");
        var anim = World.Get<Animator>("Logo");
        for (int i = 0; i < 14; i++) { o.WriteLine($"t {Time.time:F2} state {anim.GetCurrentAnimatorClipInfo(0)[0].clip.name} nt {anim.GetCurrentAnimatorStateInfo(0).normalizedTime:F2} speed {anim.speed} chips {logo.chipsASource.isPlaying} over {logo.overloadASource.isPlaying} menu {St("MainCanvas")} mod {logo.material.GetFloat("_Mod")}"); Host.Run(0.5f); }
        o.WriteLine($"fade {logo.fade.position} {logo.fade.localScale} bg {logo.background.position}");
        var about = World.Get<RectTransform>("MainCanvas/AboutPanel/Mask/AboutText");
        o.WriteLine($"about {about.rect.width} mask {World.Get<RectTransform>("MainCanvas/AboutPanel/Mask").rect.width} pos {about.localPosition} children {about.childCount}");
        var ths = about.GetComponent<TextHorizontalScroll>();
        o.WriteLine($"ths enabled {ths.enabled} active {ths.gameObject.activeInHierarchy} trt {typeof(TextHorizontalScroll).GetField("textRectTransform", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(ths)} sc {typeof(TextHorizontalScroll).GetField("scrollingCoroutine", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(ths)}");
        World.Tap("MainCanvas", "Menu", "Settings"); World.Tap("MainCanvas", "Menu", "About");
        for (int i = 0; i < 4; i++) { Host.Run(0.5f); o.WriteLine($"about pos {about.localPosition} children {about.childCount} text {about.GetComponent<Text>().text}"); }
        var music = World.Get<Toggle>("MainCanvas/SettingsPanel/MusicToggle");
        o.WriteLine($"music on {music.isOn} offIcon {Host.Find("MainCanvas/SettingsPanel/MusicToggle/OffIcon").activeSelf} onIcon {Host.Find("MainCanvas/SettingsPanel/MusicToggle/OnIcon").activeSelf} graphic {music.GetComponent<Image>().enabled}");
        music.isOn = true;
        o.WriteLine($"music on {music.isOn} offIcon {Host.Find("MainCanvas/SettingsPanel/MusicToggle/OffIcon").activeSelf} onIcon {Host.Find("MainCanvas/SettingsPanel/MusicToggle/OnIcon").activeSelf} graphic {music.GetComponent<Image>().enabled}");
        var hand = World.Get<Toggle>("MainCanvas/SettingsPanel/HandToggle");
        o.WriteLine($"hand on {hand.isOn} pref {PlayerPrefs.GetInt("LeftOrRight")} off {Host.Find("MainCanvas/SettingsPanel/HandToggle/OffIcon").activeSelf}");
        hand.isOn = false;
        o.WriteLine($"hand on {hand.isOn} pref {PlayerPrefs.GetInt("LeftOrRight")} off {Host.Find("MainCanvas/SettingsPanel/HandToggle/OffIcon").activeSelf}");
        foreach (var e in Host.Errors) o.WriteLine("ERR " + e);
    }
}
