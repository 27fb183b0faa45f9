/*
 * Builds a throwaway storage folder under the temp path and fills it with three tagged WAV tones,
 * a copied MP3, a text file that is not music and a four-entry JSON catalogue. It then builds the
 * player's scene over that folder and drives it in frames of 0.02 s. Standard error is captured
 * into a string log from construction until Dispose, which restores it, resets the engine and
 * deletes the folder. Start can be called again to rebuild the scene over the same settings, so a
 * test can check what survives a restart. The other helpers read list rows by their on-screen
 * height and pass typed commands to Program.Execute.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A storage folder with tagged sound files and a track catalogue, the player's scene built over it,
/// and frames in fixed steps of 0.02 s.
/// </summary>
public sealed class Harness : IDisposable
{
    /// <summary>
    /// A new GUID per harness gives each instance its own folder, so a folder left behind by an
    /// earlier run never feeds a later one.
    /// </summary>
    public readonly string Storage = Path.Combine(Path.GetTempPath(), "ms3d-test-" + Guid.NewGuid().ToString("N"));
    public readonly Settings Settings;
    public Scene Scene;
    /// <summary>
    /// Everything the player writes to Console.Error lands here; m_Error keeps the previous writer
    /// so that Dispose can put it back.
    /// </summary>
    readonly StringWriter m_Log = new StringWriter();
    readonly TextWriter m_Error = Console.Error;

    /// <summary>
    /// With files false the storage folder stays empty and has no catalogue file, for cases that
    /// only touch the effect, ads or layout.
    /// </summary>
    public Harness(bool files = true)
    {
        Settings = new Settings
        {
            Storage = Storage,
            Language = SystemLanguage.English,
            Catalogue = Path.Combine(Storage, "catalogue.json"),
            AudioOut = Path.Combine(Storage, "out.wav"),
        };
        Directory.CreateDirectory(Storage);
        if (files)
        {
            // Blue and Green share album Night and genre Jazz, and Ann is the artist of both Blue
            // and Red; the artist, album and genre groupings checked later depend on these tags.
            Wav("Music/Jazz/blue.wav", 1, "Blue", "Night", "Ann", "Jazz");
            Wav("Music/Jazz/green.wav", 1, "Green", "Night", "Bob", "Jazz");
            Wav("Music/Rock/red.wav", 1, "Red", "Day", "Ann", "Rock");
            // Music/Rock exists at this point only because the Wav call for red.wav created it, so
            // File.Copy needs this order.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "tone.mp3"), Path.Combine(Storage, "Music/Rock/tone.mp3"));
            File.WriteAllText(Path.Combine(Storage, "notes.txt"), "not music");
            // Rain and Fan share genre "Sleepy sound", while Birds and Hum each have a genre of
            // their own and both stream red.wav.
            File.WriteAllText(Settings.Catalogue, "[" +
                "{\"id\":\"11\",\"title\":\"Rain\",\"license\":\"cc0\",\"artwork_url\":\"\",\"genre\":\"Sleepy sound\",\"stream_url\":\"Music/Jazz/blue.wav\"}," +
                "{\"id\":\"12\",\"title\":\"Fan\",\"license\":\"cc-by\",\"artwork_url\":\"\",\"genre\":\"Sleepy sound\",\"stream_url\":\"Music/Jazz/green.wav\"}," +
                "{\"id\":\"21\",\"title\":\"Birds\",\"license\":\"cc-by-sa\",\"artwork_url\":\"\",\"genre\":\"Natural sound\",\"stream_url\":\"Music/Rock/red.wav\"}," +
                "{\"id\":\"31\",\"title\":\"Hum\",\"license\":\"cc0\",\"artwork_url\":\"\",\"genre\":\"Study sound\",\"stream_url\":\"Music/Rock/red.wav\"}]");
        }
        // The log holds only what is written from the first scene build on; Until puts it into its
        // timeout message and tests search it for player messages.
        Console.SetError(m_Log);
        Start();
    }

    /// <summary>Starts the app (again) over the same storage.</summary>
    public void Start()
    {
        // Step(0.1f) runs five frames, so the new scene's start-up work has run before anything
        // inspects it.
        Scene = SceneBuilder.Build(Settings);
        Step(0.1f);
    }

    /// <summary>
    /// Turns a storage-relative path into an absolute path under this harness's folder.
    /// </summary>
    public string Path_(string relative) { return Path.Combine(Storage, relative); }
    /// <summary>
    /// The player's saved lists live under Application.persistentDataPath, not under the storage
    /// folder.
    /// </summary>
    public string Data(string name) { return Path.Combine(Application.persistentDataPath, name); }
    /// <summary>
    /// The lists are UTF-16 (Encoding.Unicode) and begin with two header lines, which is why
    /// callers use Skip(2) or count "2 +".
    /// </summary>
    public string[] ReadList(string name) { return File.ReadAllLines(Data(name), Encoding.Unicode); }
    public string Log { get { return m_Log.ToString(); } }

    /// <summary>A stereo 44.1 kHz 16-bit tone of the given length, tagged through TagLib.</summary>
    public void Wav(string relative, float seconds, string title, string album, string artist, string genre)
    {
        string path = Path_(relative);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // The length is truncated to whole frames: 0.1 s gives 4410 frames, and at 4 bytes per
        // stereo frame that is 17640 data bytes.
        int frames = (int)(44100 * seconds);
        using (var w = new BinaryWriter(File.Create(path)))
        {
            // The RIFF size counts everything after its own 8-byte header: "WAVE" (4), the fmt
            // chunk (8 + 16) and the data header (8) make 36, plus the sample bytes.
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + frames * 4); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            // The fmt chunk describes 16-byte PCM (format 1) with 2 channels at 44100 Hz, a byte
            // rate of 44100 × 4 and a block align of 4 bytes for 16-bit samples.
            w.Write(16); w.Write((short)1); w.Write((short)2); w.Write(44100); w.Write(44100 * 4); w.Write((short)4); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(frames * 4);
            for (int i = 0; i < frames; i++)
            {
                // Each frame interleaves a 440 Hz left sample at amplitude 8000 with a 660 Hz
                // right sample at amplitude 6000, so the two channels can be told apart.
                w.Write((short)(8000 * Math.Sin(2 * Math.PI * 440 * i / 44100)));
                w.Write((short)(6000 * Math.Sin(2 * Math.PI * 660 * i / 44100)));
            }
        }
        // Tags are written after the PCM file is closed; TagLib reopens the file and rewrites it
        // on Save.
        using (TagLib.File f = TagLib.File.Create(path))
        {
            f.Tag.Title = title; f.Tag.Album = album; f.Tag.Performers = new[] { artist }; f.Tag.Genres = new[] { genre };
            f.Save();
        }
    }

    public void Step(float seconds)
    {
        // The frame count is Math.Round(seconds / 0.02): 0.1 gives 5, 1.1 gives 55 and 0.04 gives
        // 2. Rounding keeps a float quotient such as 4.9999 from losing a frame.
        for (int i = 0; i < Math.Round(seconds / 0.02f); i++) Engine.Step(0.02f);
    }

    /// <summary>Steps frames until the condition holds, giving the plugin's and WWW's background work real time.</summary>
    public void Until(Func<bool> condition)
    {
        // Engine time moves only 0.02 s per step, so the 5 ms sleep gives background threads real
        // time. The 20 s wall-clock limit bounds the whole wait.
        DateTime end = DateTime.Now.AddSeconds(20);
        while (!condition() && DateTime.Now < end)
        {
            System.Threading.Thread.Sleep(5);
            Engine.Step(0.02f);
        }
        // The condition is checked once more after the loop, so one that turned true right at the
        // deadline still passes; on failure the message carries the captured log.
        Assert.True(condition(), "timed out\n" + Log);
    }

    /// <summary>A player command, as typed into the player.</summary>
    public string Run(string command) { return Program.Execute(Scene, command, Step); }

    /// <summary>
    /// Renders the object at path through Program.Show; callers look in the result for lines of the
    /// form "path: text".
    /// </summary>
    public string Show(string path) { return Program.Show(Scene.Find(path), Scene); }
    public T Get<T>(string path) where T : Component { return Scene.Get<T>(path); }
    public string Text(string path) { return Get<Text>(path).text; }

    /// <summary>The main texts of a list's shown rows, top first.</summary>
    public string[] Rows(string list = "FileList")
    {
        // The `t &&` test uses Unity's bool operator to drop destroyed components. Rows are
        // ordered by their parent's local y, highest first, so the result follows the screen and
        // not the order of the children.
        return Scene.Find(list + "/Content").GetComponentsInChildren<Text>()
            .Where(t => t && (t.name == "MainTxt" || t.name == "Name"))
            .OrderByDescending(t => t.transform.parent.localPosition.y)
            .Select(t => t.text).ToArray();
    }

    /// <summary>The path of the shown row whose main text is text.</summary>
    public string Row(string text, string list = "FileList")
    {
        // First throws when no shown row has this text, so asking for a row that is not on screen
        // fails at this point.
        Text t = Scene.Find(list + "/Content").GetComponentsInChildren<Text>()
            .First(x => x && (x.name == "MainTxt" || x.name == "Name") && x.text == text);
        // The path is built from the row object's name, for example "FileList/Content/item_0".
        return list + "/Content/" + t.transform.parent.name;
    }

    public void Dispose()
    {
        // Engine.Reset clears the engine's static state before the next harness builds a scene. An
        // IOException while deleting the folder is ignored, so cleanup cannot replace a test's own
        // outcome.
        Engine.Reset();
        Console.SetError(m_Error);
        try { Directory.Delete(Storage, true); } catch (IOException) { }
    }
}
