/*
 * Exercises the music app's rules through a Harness that each test creates in a using block, so
 * every test gets its own set-up that is disposed at the end. Most tests write list files or WAVs,
 * run commands of the form "call Object Component Method", and then check the visible rows, the
 * saved list files, UI text or the log. The scan tests poll with Until, because a scan finishes in
 * the background. The last two tests skip the UI and feed stereo sample blocks straight into the
 * audio effect to measure what it does to them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Writes one entry per line with Encoding.Unicode, which is UTF-16 with a byte-order mark.
    /// </summary>
    static void WriteList(Harness h, string name, params string[] lines)
    {
        File.WriteAllLines(h.Data(name), lines, Encoding.Unicode);
    }

    [Fact]
    public void TheSixLineMusicListIsReadBackWithoutItsCutRecordOrUnderAnotherHeader()
    {
        using (var h = new Harness())
        {
            string blue = h.Path_("Music/Jazz/blue.wav");
            // After the header and version come six lines per track. The trailing three lines make
            // up a cut record, so only "Blue" should come back.
            WriteList(h, "MS3D_AllMusicList.MS3", "MS3D All Music List", "Ver 1.0.1",
                blue, "Blue", "Night", "Ann", "Jazz", "1000", blue, "Cut", "Short");
            h.Run("call FileFind FileFindAllMusic TitleMusicFileButton");
            Assert.Equal(new[] { "Blue" }, h.Rows());
            // The same valid record under a different first line must make the whole list be
            // rejected.
            WriteList(h, "MS3D_AllMusicList.MS3", "Some Other List", "Ver 1.0.1", blue, "Blue", "Night", "Ann", "Jazz", "1000");
            h.Run("call FileFind FileFindAllMusic TitleMusicFileButton");
            Assert.Empty(h.Rows());
        }
    }

    [Fact]
    public void APlayListSkipsAMissingFileAndNumbersTheRest()
    {
        using (var h = new Harness())
        {
            // The entries are pairs of path and milliseconds. gone.wav is never created, so the
            // rows are red and blue. Numbering follows the kept rows: blue is third in the file
            // but shows as Num 2, and its 61000 ms shows as 1:01.
            WriteList(h, "MS3D_BasicPlayList.PLT", "MS3D Basic Play List", "Ver 1.0.1",
                h.Path_("gone.wav"), "5000", h.Path_("Music/Rock/red.wav"), "1000", h.Path_("Music/Jazz/blue.wav"), "61000");
            h.Run("call FileFind FileFindAllMusic BasicMusicPlayListPreSearch");
            Assert.Equal(new[] { "red", "blue" }, h.Rows("PlayList"));
            Assert.Contains("PlayList/Content/item_1/Num: 2", h.Show("PlayList"));
            Assert.Contains("PlayList/Content/item_1/Time: 1:01", h.Show("PlayList"));
        }
    }

    [Fact]
    public void WildCardsBecomeAnchoredAlternativesMatchingOneCharacterOrAny()
    {
        // Each pattern split on ';' is anchored with ^ and $, '*' becomes '.*', '.' is escaped,
        // and the alternatives are joined with '|'.
        Assert.Equal(@"^.*\.wav$|^.*\.mp3$", FileFindAllMusic.WildCardToRegex("*.wav;*.mp3"));
        string oneChar = FileFindAllMusic.WildCardToRegex("a?c.wav");
        Assert.Matches(oneChar, "abc.wav");
        Assert.DoesNotMatch(oneChar, "abbc.wav");
        // The $ anchor stops a match on a longer name.
        Assert.DoesNotMatch(FileFindAllMusic.WildCardToRegex("*.wav"), "song.wav.txt");
        // '+' is escaped, so it matches only a literal plus sign.
        Assert.Matches(FileFindAllMusic.WildCardToRegex("a+b"), "a+b");
    }

    [Fact]
    public void AScanMergesNestedMusicFoldersIntoTheOuterOne()
    {
        using (var h = new Harness(false))
        {
            h.Wav("Music/A/B/deep.wav", 0.1f, "Deep", "X", "Y", "Z");
            h.Wav("Music/A/inner.wav", 0.1f, "Inner", "X", "Y", "Z");
            h.Wav("Music/outer.wav", 0.1f, "Outer", "X", "Y", "Z");
            h.Wav("Other/other.wav", 0.1f, "Other", "X", "Y", "Z");
            h.Run("call FileFind FileFindAllMusic searchingAllMusicFiles");
            h.Until(() => h.Rows().Length == 4);
            // The first two lines are header and version. A/B and A sit inside Music, so only
            // Music and Other are listed.
            Assert.Equal(new[] { h.Path_("Music"), h.Path_("Other") }, h.ReadList("MS3D_MusicDirList.MS3").Skip(2));
        }
    }

    [Fact]
    public void AScanOfAMissingStorageFailsAndTheNextScanStillWorks()
    {
        using (var h = new Harness())
        {
            h.Run("call FileFind FileFindAllMusic searchingAllMusicFiles");
            h.Until(() => h.Rows().Length == 4);
            // Points the scan at a folder that does not exist.
            MusicPlugin.AudioPlugin.StorageRoot = h.Path_("nowhere");
            h.Run("call FileFind FileFindAllMusic searchingAllMusicFiles");
            // The scan is finished once the Message object is hidden again.
            h.Until(() => !h.Scene.Find("Message").activeSelf);
            // -1 is the status the thread reports after the failed scan. The size still reports
            // the four files found earlier.
            Assert.Equal("-1", h.Run("call Plugin MusicMgr_Android searchAF_get_thread_status"));
            Assert.Equal("4", h.Run("call Plugin MusicMgr_Android get_AF_size"));
            Assert.Empty(h.Rows());
            // The saved list is untouched: the header and version lines plus four six-line
            // records, 2 + 24 = 26 lines.
            Assert.Equal(2 + 6 * 4, h.ReadList("MS3D_AllMusicList.MS3").Length);
            // Restoring the root shows that the failure left nothing stuck for the next scan.
            MusicPlugin.AudioPlugin.StorageRoot = h.Storage;
            h.Run("call FileFind FileFindAllMusic searchingAllMusicFiles");
            h.Until(() => h.Rows().Length == 4);
        }
    }

    static string Level(Harness h, DateTime stop)
    {
        // Stores the stop time in the same pattern the test reads back, then reads the level the
        // ad text shows for it.
        PlayerPrefs.SetString("music_date", stop.ToString("yyyy/MM/dd HH:mm:ss"));
        h.Run("call Admob AdMobMoney showStopAdText");
        return h.Text("AdLevel");
    }

    [Fact]
    public void TheAdStopTimeGivesLevelsResetsBadOrFarDatesAndExtendsALevelAtATime()
    {
        using (var h = new Harness(false))
        {
            // A stop time further ahead gives a higher level: 5 minutes gives 1, 45 minutes gives
            // 3 and 7 hours gives 5.
            Assert.Equal("level 1", Level(h, DateTime.Now.AddMinutes(5)));
            Assert.Equal("level 3", Level(h, DateTime.Now.AddMinutes(45)));
            Assert.Equal("level 5", Level(h, DateTime.Now.AddHours(7)));
            // A stop time in the past gives level 0.
            Assert.Equal("level 0", Level(h, DateTime.Now.AddHours(-1)));
            PlayerPrefs.SetString("music_date", "garbage");
            h.Run("call Admob AdMobMoney showStopAdText");
            Assert.Equal("level 0", h.Text("AdLevel"));
            // An unparseable value is replaced by one that parses.
            Assert.True(DateTime.TryParse(PlayerPrefs.GetString("music_date"), out _));
            Level(h, DateTime.Now.AddHours(25));
            // A stop time 25 hours ahead is pulled back to no later than a minute from now.
            Assert.True(DateTime.Parse(PlayerPrefs.GetString("music_date")) < DateTime.Now.AddMinutes(1));

            // The extension checks need a network connection, so without one the test ends here.
            if (!h.Get<MusicMgr_Android>("Plugin").isInternet()) return;
            PlayerPrefs.SetString("music_date", DateTime.Now.AddMinutes(5).ToString("yyyy/MM/dd HH:mm:ss"));
            h.Run("call Admob AdMobMoney Update_DateTimeForStopAd");
            // One update moves a 5-minute stop time up to level 2.
            Assert.Equal("level 2", Level(h, DateTime.Parse(PlayerPrefs.GetString("music_date"))));
            PlayerPrefs.SetString("music_date", DateTime.Now.AddHours(7).ToString("yyyy/MM/dd HH:mm:ss"));
            h.Run("call Admob AdMobMoney Update_DateTimeForStopAd");
            // From 7 hours, one update leaves the stop time between 11.9 and 12 hours ahead.
            Assert.InRange((DateTime.Parse(PlayerPrefs.GetString("music_date")) - DateTime.Now).TotalHours, 11.9, 12);
        }
    }

    [Fact]
    public void AfterTheFirstInterstitialTheNextComesOnTheFourthCount()
    {
        using (var h = new Harness(false))
        {
            int shown = 0;
            for (int call = 1; call <= 9; call++)
            {
                h.Run("call Admob AdMobMoney show_AdmobInterstitial");
                // Lets the harness run for 0.2 so the ad can show and be logged before counting.
                h.Step(0.2f);
                // Counts every "Interstitial ad shown" in the log. A rise since the last call
                // means this call showed an ad.
                int now = h.Log.Split("Interstitial ad shown").Length - 1;
                // Only calls 5 and 9 show one, so after the first ad the next comes every fourth
                // call.
                Assert.Equal(call == 5 || call == 9, now > shown);
                shown = now;
            }
        }
    }

    [Fact]
    public void TheRecentListKeepsTheNewestFifty()
    {
        using (var h = new Harness())
        {
            var fileFind = h.Get<FileFindAllMusic>("FileFind");
            // Even i adds blue and odd i adds red, so repeated paths are kept rather than merged.
            // The last call, i = 54, adds blue.
            for (int i = 0; i < 55; i++) fileFind.AddRecentMusicList(h.Path_(i % 2 == 0 ? "Music/Jazz/blue.wav" : "Music/Rock/red.wav"));
            string[] lines = h.ReadList("MS3D_RecentMusicList.MS3");
            // Two header lines plus the 50 newest of the 55 adds.
            Assert.Equal(52, lines.Length);
            // The newest entry comes first, straight after the header.
            Assert.Equal(h.Path_("Music/Jazz/blue.wav"), lines[2]);
        }
    }

    [Fact]
    public void AddingATrackTwiceKeepsOneEntryAndDeletingAdjacentSelectionsRemovesBoth()
    {
        using (var h = new Harness())
        {
            h.Run("call FileFind FileFindAllMusic searchingAllMusicFiles");
            h.Until(() => h.Rows().Length == 4);
            var fileFind = h.Get<FileFindAllMusic>("FileFind");
            foreach (string f in new[] { "Jazz/blue.wav", "Jazz/blue.wav", "Jazz/green.wav", "Rock/red.wav" }) fileFind.AddMusicFileInPlayList(h.Path_("Music/" + f), true);
            // The second blue is not added again.
            Assert.Equal(new[] { "blue", "green", "red" }, h.Rows("PlayList"));
            // The fourth bottom button is pressed first, then the two adjacent rows are clicked,
            // and then the third button removes both.
            h.Run("call PlayListButtons BottomButtonAudio onButton4Click");
            h.Run("call " + h.Row("blue", "PlayList") + " bl_ClipInfo onButtonClick");
            h.Run("call " + h.Row("green", "PlayList") + " bl_ClipInfo onButtonClick");
            h.Run("call PlayListButtons BottomButtonAudio onButton3Click");
            Assert.Equal(new[] { "red" }, h.Rows("PlayList"));
        }
    }

    /// <summary>The loudest sample of each channel once the effect has settled on a steady tone.</summary>
    static (float left, float right) Peaks(bl_AudioEffect effect, float left, float right, float hz)
    {
        // Resets the effect so that earlier calls do not carry into this measurement.
        effect.SoulMate_Status_Init();
        var data = new float[2048];
        for (int n = 0; n < 100; n++)
        {
            for (int i = 0; i < 1024; i++)
            {
                // The sample index runs on across blocks, so the 44.1 kHz sine is continuous. 100
                // blocks of 1024 frames is about 2.3 seconds of audio.
                float s = (float)Math.Sin(2 * Math.PI * hz * (n * 1024 + i) / 44100);
                data[2 * i] = left * s;
                data[2 * i + 1] = right * s;
            }
            // The effect works on the buffer in place, so after the loop data holds the processed
            // last block.
            effect.SoulMateEffectSetereo(data, true);
        }
        // Even indices are the left channel and odd indices the right.
        return (data.Where((x, i) => i % 2 == 0).Max(Math.Abs), data.Where((x, i) => i % 2 == 1).Max(Math.Abs));
    }

    [Fact]
    public void TheBassStaysOnItsOwnChannelAndTheLimiterHoldsALoudToneToItsTable()
    {
        using (var h = new Harness(false))
        {
            var effect = h.Get<bl_AudioEffect>("AudioPlayer");
            h.Run("set Bass Slider value 1");
            var left = Peaks(effect, 0.3f, 0, 60);
            var right = Peaks(effect, 0, 0.3f, 60);
            // A 60 Hz tone on the left only must leave the right near silent to three decimals.
            Assert.Equal(0, left.right, 3);
            // The mirrored input must give the same peak on the other side.
            Assert.Equal(left.left, right.right, 3);
            h.Run("set Bass Slider value 0");
            // With bass at 0, a 0.5 tone comes out at 0.38 to 0.42, and a 0.99 tone is held to
            // 0.48 to 0.54.
            Assert.InRange(Peaks(effect, 0.5f, 0.5f, 1000).left, 0.38f, 0.42f);
            Assert.InRange(Peaks(effect, 0.99f, 0.99f, 1000).left, 0.48f, 0.54f);
        }
    }

    [Fact]
    public void TheEffectFadesInGraduallyAndItsLimiterHoldsFullScaleInput()
    {
        using (var h = new Harness(false))
        {
            var effect = h.Get<bl_AudioEffect>("AudioPlayer");
            // Fifty blocks passed with false come before the measured blocks.
            for (int n = 0; n < 50; n++) effect.SoulMateEffectSetereo(JobTests.Block(1f, n * 1024), false);
            float[] change = new float[30];
            for (int n = 0; n < 30; n++)
            {
                // wet is a copy, so dry keeps the input to compare against.
                float[] dry = JobTests.Block(1f, (50 + n) * 1024), wet = (float[])dry.Clone();
                effect.SoulMateEffectSetereo(wet, true);
                Assert.All(wet, x => Assert.InRange(x, -1f, 1f));
                // Sums the absolute difference per sample, which measures how much the effect
                // changed the block.
                change[n] = wet.Zip(dry, (a, b) => Math.Abs(a - b)).Sum();
            }
            // The first measured block must change less than a tenth as much as the thirtieth, and
            // the change must rise from block 5 through 15 to 25.
            Assert.True(change[0] < change[29] / 10);
            Assert.True(change[5] < change[15] && change[15] < change[25]);
        }
    }
}
