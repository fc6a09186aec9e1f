using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

/// <summary>
/// The string tables: the title screen's language buttons show tap-to-start in each language, and
/// every key the code names is in each language the title screen offers.
/// </summary>
public class LocalizationTests
{
    private static readonly string[] LANGUAGES = { "English", "Chinese", "Japanese", "Korean" };

    public LocalizationTests()
    {
        Engine.Reset();
    }

    [Fact]
    public void EachLanguageButtonShowsTapToStartInThatLanguage()
    {
        TestScene.BootToTitle(title =>
        {
            UILabel tap = title.m_tapToStart.GetComponentInChildren<UILabel>();

            title.SelectChinese();
            Assert.Equal("点击开始", tap.text);
            title.SelectJapanese();
            Assert.Equal("タップしてスタート", tap.text);
            title.SelectKorean();
            Assert.Equal("탭하여 시작", tap.text);
            title.SelectEnglish();
            Assert.Equal("Tap to start", tap.text);
            Assert.Equal(0, Engine.ExceptionCount);
        });
    }

    /// <summary>
    /// The keys are the literals passed to Localization.instance.Get and the TEXT_ literals handed on
    /// to it (SpecialOfferScreen.SetLabel); each language gives a value for each, with the English
    /// value's format placeholders.
    /// </summary>
    [Fact]
    public void EveryKeyTheCodeNamesIsInEachLanguage()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "src", "Game.csproj")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        Regex literal = new Regex("Localization\\.instance\\.Get\\s*\\(\\s*\"(\\w+)\"|\"(TEXT_\\w+)\"");
        HashSet<string> keys = new HashSet<string>(Directory.GetFiles(Path.Combine(dir, "src"), "*.cs")
            .SelectMany(f => literal.Matches(File.ReadAllText(f)))
            .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value));
        Assert.Contains("TEXT_Starter_Pack", keys);
        Assert.Contains("TEST_OfferWall_NoOffers", keys);

        Func<string, string> placeholders = s => string.Join(",", Regex.Matches(s, "\\{\\d\\}").Select(m => m.Value).OrderBy(v => v));
        Localization.instance.currentLanguage = "English";
        Dictionary<string, string> english = keys.ToDictionary(k => k, k => placeholders(Localization.instance.Get(k)));
        List<string> faults = new List<string>();
        foreach (string language in LANGUAGES)
        {
            Localization.instance.currentLanguage = language;
            foreach (string key in keys)
            {
                string value = Localization.instance.Get(key);
                if (value == key || value.Length == 0 || placeholders(value) != english[key])
                {
                    faults.Add(language + ": " + key);
                }
            }
        }
        Assert.Empty(faults);
    }
}
