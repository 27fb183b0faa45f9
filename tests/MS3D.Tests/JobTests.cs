/*
 * Each fact builds a Harness and drives the player through typed commands: "call object component
 * method args", "set object component member value", and press, release, drag and screen. It then
 * checks shown rows and texts, the list files saved under the persistent data path, and the PCM
 * written to the AudioOut file. Scan, Click and Play chain the usual steps of searching, selecting
 * a row and starting playback. RunPlayer starts the player as a separate process under setpriv or
 * unshare, and those checks are skipped when the wrapper cannot start. Station serves a looping
 * MP3 over loopback HTTP, and Block and Process feed stereo blocks straight into the effect.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of the player, through the scene as the player builds it.</summary>
public class JobTests
{
    static void Scan(Harness h)
    {
        // The search fills the list over later frames, so Until keeps stepping until at least one
        // row shows.
        h.Run("call FileFind FileFindAllMusic searchingAllMusicFiles");
        h.Until(() => h.Rows().Length > 0);
    }

    [Fact]
    public void ScanMusicListsTheFilesAndWritesBothLists()
    {
        using (var h = new Harness())
        {
            // This file under Android/data must not appear among the rows or in the saved list.
            h.Wav("Android/data/other/private.wav", 0.1f, "Private", "A", "B", "C");
            Scan(h);
            // Rows are tag titles; the untagged MP3 shows as "Mp3 Song", and neither notes.txt nor
            // catalogue.json shows up.
            Assert.Equal(new[] { "Blue", "Green", "Mp3 Song", "Red" }, h.Rows());
            string[] all = h.ReadList("MS3D_AllMusicList.MS3");
            // Two header lines plus six lines per file for four files gives 26 lines.
            Assert.Equal(2 + 6 * 4, all.Length);
            int blue = Array.IndexOf(all, h.Path_("Music/Jazz/blue.wav"));
            // The four lines after a file's path are its title, album, artist and genre, in that
            // order.
            Assert.Equal(new[] { "Blue", "Night", "Ann", "Jazz" }, all.Skip(blue + 1).Take(4));
            // The folder list holds only the folders that contain music, after its two header
            // lines.
            Assert.Equal(new[] { h.Path_("Music/Jazz"), h.Path_("Music/Rock") }, h.ReadList("MS3D_MusicDirList.MS3").Skip(2));

            // Button 3 raises the SearchYN prompt. Closing the prompt leaves the four rows as they
            // were.
            h.Run("call MusicButtons BottomButton onButton3Click");
            Assert.True(h.Scene.Find("SearchYN").activeSelf);
            h.Run("call SearchYN GameObject SetActive false");
            Assert.False(h.Scene.Find("SearchYN").activeSelf);
            Assert.Equal(4, h.Rows().Length);
            // A file added after the first scan appears only after the prompt is raised and a
            // second scan runs, which brings the list to five rows.
            h.Wav("Music/new.wav", 0.1f, "New", "A", "B", "C");
            h.Run("call MusicButtons BottomButton onButton3Click");
            h.Run("call FileFind FileFindAllMusic searchingAllMusicFiles");
            h.Run("call SearchYN GameObject SetActive false");
            h.Until(() => h.Rows().Length == 5);
            Assert.False(h.Scene.Find("SearchYN").activeSelf);
        }
    }

    static void Click(Harness h, string row, string list = "FileList")
    {
        // Play-list rows carry bl_ClipInfo and rows of the other lists carry MusicFileListButton,
        // so the component named in the command follows the list.
        h.Run("call " + h.Row(row, list) + (list == "PlayList" ? " bl_ClipInfo" : " MusicFileListButton") + " onButtonClick");
    }

    static void Play(Harness h, string row)
    {
        // Click opens the SubMenu for the row; its play button then starts the track, and
        // Title/Text takes the row's text once playback has begun.
        Click(h, row);
        h.Run("call SubMenu bl_SubMenu on_button_play");
        h.Until(() => h.Text("Title/Text") == row);
    }

    [Fact]
    public void FolderScanGoesBreadthFirstFromTheStorageRootAndSkipsAndroidData()
    {
        using (var h = new Harness())
        {
            // Setting SearchingStart starts a folder-by-folder scan from the storage root; ten
            // frames are enough for it to finish and clear the flag.
            h.Run("set FileFind FileFindAllMusic SearchingStart true");
            h.Step(0.2f);
            Assert.False(h.Get<FileFindAllMusic>("FileFind").SearchingStart);
            // Taking i % 6 == 0 after the two header lines picks the path line of each six-line
            // entry.
            string[] paths = h.ReadList("MS3D_AllMusicList.MS3").Skip(2).Where((l, i) => i % 6 == 0).ToArray();
            // Breadth first means the root's two files come before anything in Music. Their order
            // among themselves is not fixed, hence the OrderBy; the Jazz files then come before
            // the Rock files.
            Assert.Equal(new[] { "catalogue.json", "notes.txt" }, paths.Take(2).Select(Path.GetFileName).OrderBy(p => p));
            Assert.Equal(new[] { "Jazz", "Jazz", "Rock", "Rock" }, paths.Skip(2).Select(p => Path.GetFileName(Path.GetDirectoryName(p))));
            // This scan lists all six files, the two root files that are not music included.
            Assert.Equal(6, h.Rows().Length);
            // This scan's folder list holds just the storage root, unlike the Music/Jazz and
            // Music/Rock list written by searchingAllMusicFiles.
            Assert.Equal(new[] { h.Storage }, h.ReadList("MS3D_MusicDirList.MS3").Skip(2));

            // A cancelled scan closes its lists with the root's two files; the next one starts afresh,
            // here in a taller list view.
            h.Run("set FileFind FileFindAllMusic SearchingStart true");
            // One frame scans only the root, so cancelling here leaves 2 + 6 × 2 = 14 lines.
            h.Step(0.02f);
            h.Run("call FileFind FileFindAllMusic searchingCancel");
            Assert.Equal(2 + 6 * 2, h.ReadList("MS3D_AllMusicList.MS3").Length);
            // After the view is made taller, a fresh scan again writes all six entries: 2 + 6 × 6
            // = 38 lines.
            h.Get<RectTransform>("FileList").sizeDelta = new Vector2(1000, 2400);
            h.Run("set FileFind FileFindAllMusic SearchingStart true");
            h.Step(0.2f);
            Assert.False(h.Get<FileFindAllMusic>("FileFind").SearchingStart);
            Assert.Equal(2 + 6 * 6, h.ReadList("MS3D_AllMusicList.MS3").Length);

            // The player without the right to read every folder passes over the one it may not read.
            Directory.CreateDirectory(h.Path_("Locked/Inner"));
            // With no permission bits on Locked, only a process that can override file permissions
            // could enter it. setpriv drops CAP_DAC_OVERRIDE and CAP_DAC_READ_SEARCH from the
            // bounding set, so even a root run is refused.
            File.SetUnixFileMode(h.Path_("Locked"), UnixFileMode.None);
            string output = RunPlayer(h, "setpriv", "--bounding-set -dac_override,-dac_read_search dotnet",
                "set FileFind FileFindAllMusic SearchingStart true", "wait 1", "show FileList");
            // Permissions are given back so that Dispose can delete the folder.
            File.SetUnixFileMode(h.Path_("Locked"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            // A null output means the wrapper could not run, and the check is then skipped.
            // Otherwise the text after ": " on each "/MainTxt: " line is a shown row.
            if (output != null) Assert.Equal(new[] { "Blue", "Green", "Mp3 Song", "Red" }, output.Split('\n').Where(l => l.Contains("/MainTxt: ")).Select(l => l.Substring(l.IndexOf(": ") + 2)));
        }
    }

    /// <summary>The player itself, started through a wrapper over the harness's storage; its output, or null where the wrapper can't run.</summary>
    static string RunPlayer(Harness h, string wrapper, string arguments, params string[] commands)
    {
        // The command line is the wrapper, its arguments and then the path to player.dll, for
        // example "setpriv --bounding-set -dac_override,-dac_read_search dotnet …/player.dll".
        var start = new ProcessStartInfo(wrapper, arguments + " " + Path.Combine(AppContext.BaseDirectory, "player.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
        };
        // The child player finds its storage and catalogue through these two environment variables
        // instead of a Settings object.
        start.Environment["MS3D_STORAGE"] = h.Storage;
        start.Environment["MS3D_CATALOGUE"] = h.Settings.Catalogue;
        System.Diagnostics.Process player;
        // Win32Exception here means the wrapper program could not be started, which callers treat
        // as a reason to skip.
        try { player = System.Diagnostics.Process.Start(start); } catch (System.ComponentModel.Win32Exception) { return null; }
        // Commands go one per line and end with "quit"; closing stdin afterwards lets the player
        // see the end of its input.
        player.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
        player.StandardInput.Close();
        // Standard error is drained in the background so the child cannot block on a full error
        // pipe while stdout is read to the end.
        player.StandardError.ReadToEndAsync();
        string output = player.StandardOutput.ReadToEnd();
        player.WaitForExit();
        // A failing exit with no output counts as the wrapper being unable to run; any output is
        // returned even after a failing exit.
        return player.ExitCode != 0 && output.Length == 0 ? null : output;
    }

    [Fact]
    public void AllAndTitleListsComeFromTheSavedListAndAFirstVisitScans()
    {
        using (var h = new Harness())
        {
            // On a first visit no saved list exists yet, so this button starts a scan and Until
            // waits for the four rows.
            h.Run("call FileFind FileFindAllMusic AllMusicFilesButton");
            h.Until(() => h.Rows().Length == 4);
            // The all-files view numbers its rows and shows file names, as in "1) blue.wav".
            Assert.Contains("1) blue.wav", h.Show("FileList"));
            // The title view comes from the list already saved, so its rows are there without
            // waiting.
            h.Run("call FileFind FileFindAllMusic TitleMusicFileButton");
            Assert.Equal(new[] { "Blue", "Green", "Mp3 Song", "Red" }, h.Rows());
            Assert.Contains("1) Blue", h.Show("FileList"));
        }
    }

    [Fact]
    public void CategoryRowsOpenTheirFilesAndUpReturnsToTheOldScrollPlace()
    {
        using (var h = new Harness())
        {
            // plain.wav has an empty album tag and shares its artist Bob with green.wav.
            h.Wav("Music/plain.wav", 0.1f, "Plain", "", "Bob", "Rock");
            Scan(h);
            h.Run("call FileFind FileFindAllMusic ArtistMusicFileButton");
            // Each artist appears once, so Bob's two files give a single row, and the untagged MP3
            // adds "Mp3 Artist".
            Assert.Equal(new[] { "Ann", "Bob", "Mp3 Artist" }, h.Rows());
            h.Run("call FileFind FileFindAllMusic AlbumsMusicFileButton");
            // The empty album of plain.wav shows as a row with empty text, and it sorts first.
            Assert.Equal(new[] { "", "Day", "Mp3 Album", "Night" }, h.Rows());
            RectTransform content = h.Get<RectTransform>("FileList/Content");
            // The content is scrolled 30 units first, so that the return through Up Directory has
            // a non-default place to restore.
            content.localPosition = content.localPosition + new Vector3(0, 30, 0);
            float place = content.localPosition.y;
            Click(h, "Night");
            // The album's files arrive over later frames, which is why 0.2 s is stepped before the
            // rows are read.
            h.Step(0.2f);
            Assert.Equal(new[] { "Up Directory", "Blue", "Green" }, h.Rows());
            Click(h, "Up Directory");
            Assert.Equal(new[] { "", "Day", "Mp3 Album", "Night" }, h.Rows());
            // The scroll place after Up Directory must match the one before the click to 3 decimal
            // places.
            Assert.Equal(place, content.localPosition.y, 3);
            // Clicking the row with empty text opens the files of the empty album, which here is
            // plain.wav alone.
            Click(h, "");
            h.Step(0.2f);
            Assert.Equal(new[] { "Up Directory", "Plain" }, h.Rows());
            Click(h, "Up Directory");
            Assert.Equal(new[] { "", "Day", "Mp3 Album", "Night" }, h.Rows());
            h.Run("call FileFind FileFindAllMusic GenreMusicFileButton");
            // The genre view shows only Jazz and Rock.
            Assert.Equal(new[] { "Jazz", "Rock" }, h.Rows());
        }
    }

    [Fact]
    public void FoldersShowTheMusicFoldersTheirContentsAndGoUp()
    {
        using (var h = new Harness())
        {
            Scan(h);
            h.Run("call FileFind FileFindAllMusic FolderButton");
            // The folder view begins with a "Root (sdcard)" row and then the saved music folders.
            Assert.Equal(new[] { "Root (sdcard)", "Jazz", "Rock" }, h.Rows());
            Click(h, "Jazz");
            // Inside a folder the rows are "../" and its files. Their order is not checked, so the
            // rows are sorted ordinally first.
            Assert.Equal(new[] { "../", "blue.wav", "green.wav" }, h.Rows().OrderBy(r => r, StringComparer.Ordinal));
            Click(h, "../");
            // "../" from a folder opened in the folder view goes back to that view.
            Assert.Equal(new[] { "Root (sdcard)", "Jazz", "Rock" }, h.Rows());
            Click(h, "Root (sdcard)");
            // The root shows only Android and Music here; neither root file is listed.
            Assert.Equal(new[] { "../", "Android", "Music" }, h.Rows().OrderBy(r => r, StringComparer.Ordinal));
            Click(h, "Music");
            Assert.Equal(new[] { "../", "Jazz", "Rock" }, h.Rows().OrderBy(r => r, StringComparer.Ordinal));
            Click(h, "../");
            Assert.Equal(new[] { "../", "Android", "Music" }, h.Rows().OrderBy(r => r, StringComparer.Ordinal));
            // "../" from the root goes back to the folder view and not above the storage.
            Click(h, "../");
            Assert.Equal(new[] { "Root (sdcard)", "Jazz", "Rock" }, h.Rows());
        }
    }

    [Fact]
    public void RecentListsEachPlayedFileNewestFirstAndKeepsItInAFile()
    {
        using (var h = new Harness())
        {
            Scan(h);
            Play(h, "Blue");
            Play(h, "Red");
            // The recent file puts the newest play first: Red, then Blue.
            Assert.Equal(new[] { h.Path_("Music/Rock/red.wav"), h.Path_("Music/Jazz/blue.wav") }, h.ReadList("MS3D_RecentMusicList.MS3").Skip(2));
            // Start rebuilds the scene, so the recent rows below can only come from the saved
            // file.
            h.Start();
            h.Run("call FileFind FileFindAllMusic RecentMusicFileButton");
            // The recent view shows file names and not titles.
            Assert.Equal(new[] { "red.wav", "blue.wav" }, h.Rows());
        }
    }

    [Fact]
    public void FavouritesAreAddedAndRemovedThroughTheSubMenuStar()
    {
        using (var h = new Harness())
        {
            Scan(h);
            Click(h, "Blue");
            // The star shows ★ while the track is not a favourite and ☆ once it is.
            Assert.Equal("★", h.Text("SubMenu/Control/PivotFavorite/Favorite/Mark"));
            h.Run("call SubMenu bl_SubMenu on_button_favorite");
            // A favourite row's Favorite text becomes fully opaque (alpha 1).
            Assert.Equal(1, h.Scene.Find(h.Row("Blue")).transform.Find("Favorite").GetComponent<Text>().color.a);
            Assert.Equal(new[] { h.Path_("Music/Jazz/blue.wav") }, h.ReadList("MS3D_FavoriteMusicList.MS3").Skip(2));
            h.Run("call FileFind FileFindAllMusic FavoriteMusicFileButton");
            Assert.Equal(new[] { "blue.wav" }, h.Rows());
            Click(h, "blue.wav");
            Assert.Equal("☆", h.Text("SubMenu/Control/PivotFavorite/Favorite/Mark"));
            // Taking a track out of favourites from the favourites view returns nothing, closes
            // the SubMenu and removes the row.
            Assert.Equal(string.Empty, h.Run("call SubMenu bl_SubMenu on_button_favorite"));
            Assert.False(h.Scene.Find("SubMenu").activeSelf);
            Assert.Empty(h.Rows());

            h.Run("call FileFind FileFindAllMusic AllSoundCloudSearch 0");
            h.Until(() => h.Rows("RadioList").Length == 2);
            Click(h, "Fan", "RadioList");
            h.Run("call SubMenu bl_SubMenu on_button_favorite");
            Click(h, "Rain", "RadioList");
            h.Run("call SubMenu bl_SubMenu on_button_favorite");
            // Stream favourites are saved as "<list> <id>" lines; both tracks came from list 0,
            // and the file holds 11 before 12 even though Fan was starred first.
            Assert.Equal(new[] { "0 11", "0 12" }, h.ReadList("MS3D_FavoriteURLMusicList.MS3").Skip(2));
            // The catalogue is rewritten to hold only Fan, so track 11 no longer exists.
            File.WriteAllText(h.Settings.Catalogue, "[{\"id\":\"12\",\"title\":\"Fan\",\"license\":\"cc-by\",\"artwork_url\":\"\",\"genre\":\"Sleepy sound\",\"stream_url\":\"Music/Jazz/green.wav\"}]");
            // List 3 shows the starred streams still in the catalogue, which is Fan alone here.
            h.Run("call FileFind FileFindAllMusic AllSoundCloudSearch 3");
            Assert.Equal(new[] { "Fan" }, h.Rows("RadioList"));
            Click(h, "Fan", "RadioList");
            Assert.Equal(string.Empty, h.Run("call SubMenu bl_SubMenu on_button_favorite"));
            Assert.False(h.Scene.Find("SubMenu").activeSelf);
            Assert.Empty(h.Rows("RadioList"));

            h.Start();
            // After a restart, red.wav is added straight to the play list so that it can be
            // starred from there.
            h.Get<FileFindAllMusic>("FileFind").AddMusicFileInPlayList(h.Path_("Music/Rock/red.wav"), true);
            Click(h, "red", "PlayList");
            Assert.Equal(string.Empty, h.Run("call SubMenu bl_SubMenu on_button_favorite"));
            Assert.False(h.Scene.Find("SubMenu").activeSelf);
            // The favourites file now holds red.wav only, since blue.wav was taken out earlier.
            Assert.Equal(new[] { h.Path_("Music/Rock/red.wav") }, h.ReadList("MS3D_FavoriteMusicList.MS3").Skip(2));
        }
    }

    [Fact]
    public void SearchFiltersTheMusicAndPlayListsAndReturnRestoresThem()
    {
        using (var h = new Harness())
        {
            Scan(h);
            // The filter ignores case and matches tags: "JAZZ" matches the Jazz genre of Blue and
            // Green, and the MP3 row stays in as well.
            h.Run("set MusicFind InputField text JAZZ");
            Assert.Equal(new[] { "Blue", "Green", "Mp3 Song" }, h.Rows());
            h.Run("set MusicFind InputField text ann");
            // "ann" matches the artist of Blue and Red; here the MP3 row drops out.
            Assert.Equal(new[] { "Blue", "Red" }, h.Rows());
            h.Run("call FileFind FileFindAllMusic ReturnMusicFileView");
            Assert.Equal(4, h.Rows().Length);

            h.Get<FileFindAllMusic>("FileFind").AddMusicFileInPlayList(h.Path_("Music/Jazz/blue.wav"), true);
            h.Get<FileFindAllMusic>("FileFind").AddMusicFileInPlayList(h.Path_("Music/Rock/red.wav"), true);
            // Play-list rows show file names without extension, and "rock" leaves only red.
            h.Run("set PlayListFind InputField text rock");
            Assert.Equal(new[] { "red" }, h.Rows("PlayList"));
            h.Run("call FileFind FileFindAllMusic ReturnMusicFileView");
            Assert.Equal(new[] { "blue", "red" }, h.Rows("PlayList"));

            // A list loaded during a search stays when the search is left.
            h.Run("set MusicFind InputField text ann");
            h.Run("call FileFind FileFindAllMusic AlbumsMusicFileButton");
            h.Run("set PlayListFind InputField text rock");
            // A play-list file is two header lines followed by one path line and one number line
            // per entry.
            File.WriteAllLines(h.Data("other.PLT"), new[] { "MS3D Basic Play List", "Ver 1.0.1", h.Path_("Music/Jazz/blue.wav"), "1000" }, System.Text.Encoding.Unicode);
            h.Run("call FileFind FileFindAllMusic setPlayListName other.PLT");
            h.Run("call FileFind FileFindAllMusic BasicMusicPlayListPreSearch");
            h.Run("call FileFind FileFindAllMusic ReturnMusicFileView");
            // The album view loaded during the search stays after Return, with no empty-album row
            // because plain.wav does not exist here.
            Assert.Equal(new[] { "Day", "Mp3 Album", "Night" }, h.Rows());
            // The list other.PLT, loaded during the play-list search, also stays.
            Assert.Equal(new[] { "blue" }, h.Rows("PlayList"));
        }
    }

    [Fact]
    public void SelectionModeMarksRowsAndAddsOnlyTheSelectedToThePlayList()
    {
        using (var h = new Harness())
        {
            Scan(h);
            // Button 4 enters selection mode, where Button 3 reads "Add List" and each row shows
            // an Add label.
            h.Run("call MusicButtons BottomButton onButton4Click");
            Assert.Equal("Add List", h.Text("MusicButtons/Button3/Text"));
            Assert.Contains("ListAdd/ListAddText: Add", h.Show(h.Row("Blue")));
            h.Run("call MusicButtons BottomButton onButton1Click");
            // Button 1 marks all four rows.
            Assert.Equal(4, h.Show("FileList").Split('\n').Count(l => l.EndsWith("Select: [v]")));
            // Button 2 clears every mark, so only Green is marked after its click.
            h.Run("call MusicButtons BottomButton onButton2Click");
            Click(h, "Green");
            Assert.Equal(new[] { h.Row("Green") + "/Select: [v]" }, h.Show("FileList").Split('\n').Where(l => l.EndsWith("[v]")).Select(l => "FileList/Content/" + l.Substring(l.IndexOf("item_"))));
            // Adding puts only the marked track into the play list and saves it as a path line and
            // a number line, and it leaves selection mode, which gives Button 3 back its "Search
            // Music" label.
            h.Run("call MusicButtons BottomButton onButton3Click");
            h.Step(0.2f);
            Assert.Equal(new[] { "green" }, h.Rows("PlayList"));
            Assert.Equal(new[] { h.Path_("Music/Jazz/green.wav"), "1000" }, h.ReadList("MS3D_BasicPlayList.PLT").Skip(2));
            Assert.Equal("Search Music", h.Text("MusicButtons/Button3/Text"));

            h.Run("call MusicButtons BottomButton onButton4Click");
            // Pressing Button 4 a second time leaves selection mode, and Button 4 reads "List"
            // again.
            h.Run("call MusicButtons BottomButton onButton4Click");
            Assert.Equal("List", h.Text("MusicButtons/Button4/Text"));
            h.Run("call FileFind FileFindAllMusic AlbumsMusicFileButton");
            h.Run("call MusicButtons BottomButton onButton4Click");
            // The album view has no file rows, so entering selection mode there shows the no-music
            // message.
            Assert.Equal("There is no music files.", h.Text("NoMusicMessage/Text"));
            Assert.True(h.Scene.Find("NoMusicMessage").activeSelf);
        }
    }

    [Fact]
    public void TheSubMenuAddsATrackToThePlayListAndTakesItOut()
    {
        using (var h = new Harness())
        {
            Scan(h);
            Click(h, "Red");
            // ≫ offers to add the track to the play list and ≪ offers to take it out.
            Assert.Equal("≫", h.Text("SubMenu/Control/PivotPlayList/PlayList/Mark"));
            h.Run("call SubMenu bl_SubMenu on_button_playlist");
            Assert.Equal(new[] { "red" }, h.Rows("PlayList"));
            Click(h, "Red");
            Assert.Equal("≪", h.Text("SubMenu/Control/PivotPlayList/PlayList/Mark"));
            h.Run("call SubMenu bl_SubMenu on_button_playlist");
            Assert.Empty(h.Rows("PlayList"));
            // After the removal the file is back to its two header lines.
            Assert.Equal(2, h.ReadList("MS3D_BasicPlayList.PLT").Length);

            // A track of the sound service is never in the play list, whatever the menu showed last.
            Click(h, "Red");
            h.Run("call SubMenu bl_SubMenu on_button_playlist");
            Click(h, "Red");
            Assert.Equal("≪", h.Text("SubMenu/Control/PivotPlayList/PlayList/Mark"));
            h.Run("call FileFind FileFindAllMusic AllSoundCloudSearch 0");
            h.Until(() => h.Rows("RadioList").Length == 2);
            Click(h, "Rain", "RadioList");
            // The stream row shows ≫ even though ≪ was the last mark shown.
            Assert.Equal("≫", h.Text("SubMenu/Control/PivotPlayList/PlayList/Mark"));
        }
    }

    [Fact]
    public void PlayListsAreEditedSavedCreatedAndLoaded()
    {
        using (var h = new Harness())
        {
            Scan(h);
            var fileFind = h.Get<FileFindAllMusic>("FileFind");
            foreach (string f in new[] { "Jazz/blue.wav", "Jazz/green.wav", "Rock/red.wav" }) fileFind.AddMusicFileInPlayList(h.Path_("Music/" + f), true);
            Assert.Equal(new[] { "blue", "green", "red" }, h.Rows("PlayList"));
            // Each play-list row shows its length, and the one-second tones show 0:01.
            Assert.Contains("PlayList/Content/item_0/Time: 0:01", h.Show("PlayList"));

            // Button 4 enters edit mode, where clicking a row marks it instead of playing it.
            h.Run("call PlayListButtons BottomButtonAudio onButton4Click");
            Click(h, "green", "PlayList");
            Assert.Contains("Mark: [v]", h.Show(h.Row("green", "PlayList")));
            // Button 3 deletes the marked rows, and the saved list shrinks to two entries: 2 + 2 ×
            // 2 lines.
            h.Run("call PlayListButtons BottomButtonAudio onButton3Click");
            Assert.Equal(new[] { "blue", "red" }, h.Rows("PlayList"));
            Assert.Equal(2 + 4, h.ReadList("MS3D_BasicPlayList.PLT").Length);

            // Button 2 saves under a new name, so copy.PLT holds the current entries.
            h.Run("call PlayListButtons BottomButtonAudio onButton2Click");
            Assert.Equal("Save as ..", h.Text("NewList/Subject"));
            h.Run("set NewList/Text Text text copy");
            h.Run("call FileFind FileFindAllMusic makeNewPlayListFile");
            Assert.Equal("copy.PLT", h.Text("PlayListName"));
            Assert.Equal(new[] { "blue", "red" }, h.Rows("PlayList"));
            // Button 1 makes a new empty list with the typed name.
            h.Run("call PlayListButtons BottomButtonAudio onButton1Click");
            h.Run("set NewList/Text Text text empty");
            h.Run("call FileFind FileFindAllMusic makeNewPlayListFile");
            Assert.Equal("empty.PLT", h.Text("PlayListName"));
            Assert.Empty(h.Rows("PlayList"));

            // Button 3 shows the play-list files themselves as rows.
            h.Run("call PlayListButtons BottomButtonAudio onButton3Click");
            Assert.Equal(new[] { "MS3D_BasicPlayList.PLT", "copy.PLT", "empty.PLT" }, h.Rows("PlayList").OrderBy(r => r, StringComparer.Ordinal));
            // Clicking a file loads it and shows its name.
            Click(h, "copy.PLT", "PlayList");
            Assert.Equal(new[] { "blue", "red" }, h.Rows("PlayList"));
            Assert.Equal("copy.PLT", h.Text("PlayListName"));
            Assert.Equal("New list", h.Text("PlayListButtons/Button1/Text"));
            h.Run("call PlayListButtons BottomButtonAudio onButton3Click");
            // Button 3 and then Button 4 bring back the loaded list's entries.
            h.Run("call PlayListButtons BottomButtonAudio onButton4Click");
            Assert.Equal(new[] { "blue", "red" }, h.Rows("PlayList"));

            // A taller view gets a pool of its own size, with each entry shown once.
            h.Get<RectTransform>("PlayList").sizeDelta = new Vector2(1000, 2400);
            // The add runs as a typed command, and the path is followed by the bool argument
            // "true".
            h.Run("call FileFind FileFindAllMusic AddMusicFileInPlayList " + h.Path_("Music/Rock/tone.mp3") + " true");
            Assert.Equal(new[] { "blue", "red", "tone" }, h.Rows("PlayList"));
        }
    }

    static short[] Samples(string wav)
    {
        byte[] b = File.ReadAllBytes(wav);
        // Values are read as 16-bit little-endian numbers from byte 44 on, past the header layout
        // written by Harness.Wav.
        return Enumerable.Range(0, (b.Length - 44) / 2).Select(i => BitConverter.ToInt16(b, 44 + 2 * i)).ToArray();
    }

    [Fact]
    public void PlayingSendsTheSoundThroughTheEffectAndCountsTheTrack()
    {
        using (var h = new Harness())
        {
            // A three-second file, so that effect-on and effect-off stretches both fit in one
            // play.
            h.Wav("Music/long.wav", 3, "Long", "A", "B", "C");
            Scan(h);
            Play(h, "Long");
            // Index 2 is the first line after the header, so the newest play is long.wav.
            Assert.Equal(h.Path_("Music/long.wav"), h.ReadList("MS3D_RecentMusicList.MS3")[2]);
            h.Step(0.5f);
            h.Run("set AudioPlayer bl_AudioPlayer is3DEffect false");
            h.Step(2.6f);
            short[] input = Samples(h.Path_("Music/long.wav")), output = Samples(h.Settings.AudioOut);
            // Three seconds of stereo output make 3 × 44100 × 2 = 264600 values.
            Assert.Equal(3 * 44100 * 2, output.Length);
            // Two values make a frame, so early = 17640 is 0.2 s in, late = 176400 is 2 s in, and
            // span = 44100 values is 0.5 s.
            int early = 44100 / 5 * 2, late = 44100 * 2 * 2, span = 44100;
            // With the effect on, the mean difference from the input exceeds 100 per value.
            Assert.True(Enumerable.Range(early, span).Sum(i => Math.Abs(input[i] - output[i])) > span * 100);
            // After the effect is off, the output follows the input to within ±2.
            Assert.All(Enumerable.Range(late, span), i => Assert.InRange(output[i] - input[i], -2, 2));

            File.Delete(h.Path_("Music/Jazz/blue.wav"));
            Click(h, "Blue");
            h.Run("call SubMenu bl_SubMenu on_button_play");
            h.Step(0.3f);
            // A missing file is reported in the log, and the track already playing keeps the
            // title.
            Assert.Contains("The file does not exist: " + h.Path_("Music/Jazz/blue.wav"), h.Log);
            Assert.Equal("Long", h.Text("Title/Text"));
        }
    }

    [Fact]
    public void StreamsListTheChartsAndRadioAndPlayThem()
    {
        using (var h = new Harness())
        {
            // The argument picks a catalogue genre list: 0 gives Rain and Fan, 2 gives Hum, and 1
            // gives Birds.
            h.Run("call FileFind FileFindAllMusic AllSoundCloudSearch 0");
            h.Until(() => h.Rows("RadioList").Length == 2);
            Assert.Equal(new[] { "Rain", "Fan" }, h.Rows("RadioList"));
            // Stream rows number themselves and show the track's license.
            Assert.Contains("SubTxt: 1) license : cc0", h.Show("RadioList"));
            h.Run("call FileFind FileFindAllMusic AllSoundCloudSearch 2");
            h.Until(() => h.Rows("RadioList").SequenceEqual(new[] { "Hum" }));
            h.Run("call FileFind FileFindAllMusic AllSoundCloudSearch 1");
            h.Until(() => h.Rows("RadioList").SequenceEqual(new[] { "Birds" }));
            Click(h, "Birds", "RadioList");
            h.Run("call SubMenu bl_SubMenu on_button_play");
            // The prompt shows only without Wi-Fi; answering true continues, and the prompt is
            // then closed.
            if (!h.Get<MusicMgr_Android>("Plugin").isWifi())
            {
                Assert.Equal("Wifi is off. Data Fees may apply. continue ? ", h.Text("WifiYN/Text"));
                h.Run("call SubMenu bl_SubMenu on_net_streamming_play true");
                h.Run("call WifiYN GameObject SetActive false");
                Assert.False(h.Scene.Find("WifiYN").activeSelf);
            }
            h.Until(() => h.Text("Title/Text") == "Birds");

            var station = Station();
            // The radio list is two header lines followed by five lines per station: name,
            // address, genre and two more fields.
            File.WriteAllLines(h.Data("MS3D_AllRadioList.MS3"), new[] { "MS3D All Radio List", "Ver 1.0.1", "Local FM", h.Path_("Music/Rock/red.wav"), "Pop", "me", "eng",
                "Loop FM", station.url, "Pop", "me", "eng" }, System.Text.Encoding.Unicode);
            h.Run("call FileFind FileFindAllMusic AllRadioListPreSearch");
            // Adding the basic list appends built-in stations after the two written here, and
            // reloading the list shows all six.
            h.Run("call FileFind FileFindAllMusic BasicRadioListAdd");
            h.Run("call FileFind FileFindAllMusic AllRadioListPreSearch");
            Assert.Equal(new[] { "Local FM", "Loop FM", "M4U Cast", "Ballade Top20", "Dance Top20", "181.fm 90s Country" }, h.Rows("RadioList"));
            Click(h, "Local FM", "RadioList");
            h.Run("call SubMenu bl_SubMenu on_button_play");
            if (h.Scene.Find("WifiYN").activeSelf) h.Run("call SubMenu bl_SubMenu on_net_streamming_play true");
            h.Until(() => h.Text("Title/Text") == "Local FM");

            Click(h, "Loop FM", "RadioList");
            var clock = Stopwatch.StartNew();
            h.Run("call SubMenu bl_SubMenu on_button_play");
            if (h.Scene.Find("WifiYN").activeSelf) h.Run("call SubMenu bl_SubMenu on_net_streamming_play true");
            h.Until(() => h.Text("Title/Text") == "Loop FM");
            // The endless stream must start playing within 5 s, so playback cannot wait for the
            // stream to end.
            Assert.InRange(clock.Elapsed.TotalSeconds, 0, 5);
            Assert.True(h.Get<AudioSource>("AudioPlayer").isPlaying);
            // Cancelling ends the server's loop and stops its listener.
            station.stop.Cancel();
        }
    }

    [Fact]
    public void WithoutANetworkAStreamAsksFirstAndTheAdExtensionSaysNoInternet()
    {
        using (var h = new Harness())
        {
            // The player itself, with no network at all: a network namespace of its own.
            string output = RunPlayer(h, "unshare", "-rn dotnet", "call FileFind FileFindAllMusic AllSoundCloudSearch 0", "wait 1",
                "call RadioList/Content/item_0 MusicFileListButton onButtonClick", "call SubMenu bl_SubMenu on_button_play", "show WifiYN",
                "call SubMenu bl_SubMenu on_net_streamming_play true", "call WifiYN GameObject SetActive false", "show WifiYN", "wait 1", "show Title",
                "call Admob AdMobMoney Update_DateTimeForStopAd", "show AdMessage");
            // A null output means unshare could not run, and the check is skipped.
            if (output == null) return;
            // Empty lines are dropped, and exactly these three remain; so the second show of
            // WifiYN, after it was closed, adds no line. The stream title shows even without a
            // network.
            Assert.Equal(new[] { "WifiYN/Text: Wifi is off. Data Fees may apply. continue ? ", "Title/Text: Rain", "AdMessage/Text: After internet connection, rerun app." },
                output.Split('\n', StringSplitOptions.RemoveEmptyEntries));
        }
    }

    /// <summary>An endless MP3 station on loopback: the tone again and again, about in real time, until stopped or for 20 s.</summary>
    static (string url, CancellationTokenSource stop) Station()
    {
        // Port 0 lets the system pick a free port, which LocalEndpoint then reports for the
        // address.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // The source cancels itself after 20 s, so the server ends even when nobody calls Cancel.
        var stop = new CancellationTokenSource(TimeSpan.FromSeconds(20));
        byte[] tone = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data", "tone.mp3"));
        Task.Run(async () =>
        {
            try
            {
                // Only one client is accepted, which is enough for a single play.
                using (TcpClient client = await listener.AcceptTcpClientAsync(stop.Token))
                using (NetworkStream s = client.GetStream())
                {
                    // The request is read but never parsed; any request gets the same reply.
                    await s.ReadAsync(new byte[4096], stop.Token);
                    // An HTTP/1.0 reply with no content length lets the body run on until the
                    // connection closes.
                    await s.WriteAsync(System.Text.Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: audio/mpeg\r\n\r\n"), stop.Token);
                    while (true)
                    {
                        await s.WriteAsync(tone, stop.Token);
                        // The whole tone is sent again every 500 ms.
                        await Task.Delay(500, stop.Token);
                    }
                }
            }
            catch (Exception) { }
            finally { listener.Stop(); }
        });
        return ("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/", stop);
    }

    [Fact]
    public void TheSleepTimerShowsItsLengthAndCountsDownAndMinusOneClears()
    {
        using (var h = new Harness())
        {
            // Choice 12 is 4 h 30 m and choice 0 is 10 m; picking a length closes the chooser.
            h.Run("call FileFind FileFindAllMusic SetSleepTimeButton 12");
            Assert.Equal("4 h 30 m ", h.Text("SleepTime"));
            h.Run("call FileFind FileFindAllMusic SetSleepTimeButton 0");
            Assert.Equal("0 h 10 m ", h.Text("SleepTime"));
            Assert.False(h.Scene.Find("SleepTimeSelect").activeSelf);
            h.Step(1.1f);
            // After 1.1 s the countdown reads 9 minutes and fifty-some seconds.
            Assert.StartsWith("remained time : 0 h 9 m 5", h.Text("SleepTimeBox"));
            h.Start();
            h.Step(1.1f);
            // The countdown carries on across a rebuilt scene.
            Assert.StartsWith("remained time : 0 h 9 m 5", h.Text("SleepTimeBox"));
            h.Run("call FileFind FileFindAllMusic SetSleepTimeButton 1");
            // Choice -1 clears the timer: the label reads "Sleep Time" again, the plugin reports 0
            // and the box shows no time.
            h.Run("call FileFind FileFindAllMusic SetSleepTimeButton -1");
            Assert.Equal("Sleep Time", h.Text("SleepTime"));
            Assert.Equal("0", h.Run("call Plugin MusicMgr_Android get_sleep_time"));
            h.Step(1.1f);
            Assert.Equal("remained time : ", h.Text("SleepTimeBox"));

            h.Wav("Music/long.wav", 3, "Long", "A", "B", "C");
            Scan(h);
            Play(h, "Long");
            h.Step(0.5f);
            // A sleep time of zero with the flag true ends playback at once.
            h.Run("call Plugin MusicMgr_Android set_sleep_time 0 0 true");
            h.Until(() => !h.Get<AudioSource>("AudioPlayer").isPlaying);
            // 44100 to 88200 values is 0.5 to 1 s of stereo output, so playback stopped soon after
            // the 0.5 s step.
            Assert.InRange(Samples(h.Settings.AudioOut).Length, 44100, 44100 * 2);
        }
    }

    [Fact]
    public void TheThreeDEffectTakesPresetsSlidersTypedValuesAndSlots()
    {
        using (var h = new Harness())
        {
            // Base mode 1 brings OpenEP to alpha 0.8 and dims KernelEP to 0.15.
            h.Run("call AudioPlayer bl_AudioEffect BaseEffectMode_Set 1");
            Assert.Equal(0.8f, h.Get<Image>("OpenEP/Mode").color.a);
            Assert.Equal(0.15f, h.Get<Image>("KernelEP/Mode").color.a);
            h.Run("set Bass Slider value 0.7");
            // The slider's value is shown with two decimals.
            Assert.Equal("0.70", h.Text("Bass/value"));
            h.Run("set Bass/Input InputField text 0.25");
            h.Run("set Bass/Input InputField text 5");
            // A typed 0.25 is taken, and the typed 5 is refused, leaving 0.25.
            Assert.Equal(0.25f, h.Get<Slider>("Bass").value);
            h.Run("set Bass/Input InputField text");
            // Clearing the field puts the slider's value back into it.
            Assert.Equal("0.25", h.Get<InputField>("Bass/Input").text);
            // Mode 6 saves the current values into slot 1, and mode 1 later loads them back (0.25
            // replaces 0.9).
            h.Run("call AudioPlayer bl_AudioEffect onChange3D_mode 6");
            Assert.Equal("Parameter is saved in slot 1.", h.Text("EffectMessage/Text"));
            h.Run("set Bass Slider value 0.9");
            h.Run("call AudioPlayer bl_AudioEffect onChange3D_mode 1");
            Assert.Equal(0.25f, h.Get<Slider>("Bass").value);
            h.Run("call AudioPlayer bl_AudioEffect onChange3D_mode 4");
            // Mode 4 reports that its slot has no saved data.
            Assert.Equal("Save data is not found.", h.Text("EffectMessage/Text"));
            float speaker = h.Get<Image>("Speaker").color.a;
            h.Run("call AudioPlayer bl_AudioEffect SpeakerModeToggle_Set");
            Assert.NotEqual(speaker, h.Get<Image>("Speaker").color.a);
            h.Run("set Spatial Slider value 0.6");
            h.Run("set RefAdd Slider value 0.8");
            h.Start();
            // Spatial and RefAdd survive a rebuilt scene, and base mode 2 leaves RefAdd as it is.
            Assert.Equal(0.6f, h.Get<Slider>("Spatial").value);
            Assert.Equal("0.80", h.Text("RefAdd/value"));
            h.Run("call AudioPlayer bl_AudioEffect BaseEffectMode_Set 2");
            Assert.Equal("0.80", h.Text("RefAdd/value"));
            h.Run("call AudioPlayer bl_AudioEffect initialize_BassMixer");
            // initialize_BassMixer puts Spatial back to 0.4.
            Assert.Equal(0.4f, h.Get<Slider>("Spatial").value);
        }
    }

    [Fact]
    public void TheEqualizerTakesPresetsTheUserStoreAndTypedValuesWithinTwelve()
    {
        using (var h = new Harness())
        {
            // Preset 8 is "Rock", with band 0 at 8.
            h.Run("call AudioPlayer bl_AudioEffect onChangeEQ_mode 8");
            Assert.Equal("Rock", h.Text("EQName"));
            Assert.Equal(8f, h.Get<Slider>("EQ00").value);
            h.Run("set EQ03 Slider value -2.5");
            h.Run("set EQ04/Input InputField text 13");
            // A typed 13 lies outside ±12 and is refused, so band 4 keeps its preset -8; the typed
            // -12 is taken.
            Assert.Equal(-8f, h.Get<Slider>("EQ04").value);
            h.Run("set EQ04/Input InputField text -12");
            h.Run("call AudioPlayer bl_AudioEffect onChangeEQ_mode 12");
            // Gains are reset after preset 12, so band 3 reads 0.
            h.Run("call AudioPlayer bl_AudioEffect initialize_EQgain");
            Assert.Equal(0f, h.Get<Slider>("EQ03").value);
            h.Run("call AudioPlayer bl_AudioEffect onChangeEQ_mode 11");
            // Mode 11 loads the user store, which kept the -2.5 and -12 set earlier.
            Assert.Equal("User", h.Text("EQName"));
            Assert.Equal(-2.5f, h.Get<Slider>("EQ03").value);
            Assert.Equal(-12f, h.Get<Slider>("EQ04").value);
            h.Run("set EQ05 Slider value 3");
            h.Start();
            // A band set by slider survives a rebuilt scene.
            Assert.Equal(3f, h.Get<Slider>("EQ05").value);
        }
    }

    /// <summary>A block of 1024 interleaved stereo frames of a loud two-tone signal.</summary>
    public static float[] Block(float amplitude, int start = 0)
    {
        var data = new float[2048];
        for (int i = 0; i < 1024; i++)
        {
            // The left channel carries 60 Hz and the right 3000 Hz. start is the sample index of
            // the block's first frame, so block n starting at n × 1024 continues block n - 1
            // without a break.
            data[2 * i] = amplitude * (float)Math.Sin(2 * Math.PI * 60 * (start + i) / 44100);
            data[2 * i + 1] = amplitude * (float)Math.Sin(2 * Math.PI * 3000 * (start + i) / 44100);
        }
        return data;
    }

    [Fact]
    public void TheEffectChangesStereoBlocksWithinRangeAndFadesBackToTheInput()
    {
        using (var h = new Harness(false))
        {
            var effect = h.Get<bl_AudioEffect>("AudioPlayer");
            // Fifty blocks with the effect off come before any block is checked.
            for (int n = 0; n < 50; n++) effect.SoulMateEffectSetereo(Block(0.9f, n * 1024), false);
            // With the effect off, block 50 comes out exactly as it went in.
            Assert.Equal(Block(0.9f, 50 * 1024), Process(effect, 50, false));
            float[] wet = null;
            for (int n = 51; n < 100; n++) wet = Process(effect, n, true);
            // After 49 blocks with the effect on, the output differs from the input by more than
            // 100 in total, and every value stays within [-1, 1].
            Assert.True(wet.Zip(Block(0.9f, 99 * 1024), (a, b) => Math.Abs(a - b)).Sum() > 100);
            Assert.All(wet, x => Assert.InRange(x, -1f, 1f));
            for (int n = 100; n < 150; n++) wet = Process(effect, n, false);
            // Fifty blocks with the effect off again bring the output back to exactly the input.
            Assert.Equal(Block(0.9f, 149 * 1024), wet);
        }
    }

    static float[] Process(bl_AudioEffect effect, int n, bool on)
    {
        // The effect works in place, so the block it gets is the result.
        float[] data = Block(0.9f, n * 1024);
        effect.SoulMateEffectSetereo(data, on);
        return data;
    }

    [Fact]
    public void AdsShowAnInterstitialEachFifthPlayAndExtendTheStopTimeByALevel()
    {
        using (var h = new Harness(false))
        {
            // Four interstitial calls show no ad, and the fifth shows one within a second.
            for (int i = 0; i < 4; i++) h.Run("call Admob AdMobMoney show_AdmobInterstitial");
            h.Step(0.2f);
            Assert.DoesNotContain("Interstitial ad shown", h.Log);
            h.Run("call Admob AdMobMoney show_AdmobInterstitial");
            h.Step(1);
            Assert.Contains("Interstitial ad shown", h.Log);
            Assert.Equal("level 0", h.Text("AdLevel"));

            // Marking rewardedVideo as not ready makes the extension report that there is no
            // internet. The list is cleared right after, so later calls find the ad ready.
            Advertisement.NotReady.Add("rewardedVideo");
            h.Run("call Admob AdMobMoney Update_DateTimeForStopAd");
            Advertisement.NotReady.Clear();
            Assert.Equal("After internet connection, rerun app.", h.Text("AdMessage/Text"));
            if (h.Get<MusicMgr_Android>("Plugin").isInternet())
            {
                h.Run("call Admob AdMobMoney Update_DateTimeForStopAd");
                h.Step(1.1f);
                // The extension raises the level to 1 with a stop time of 0.17 hours, and during
                // that time ten more calls show no further ad.
                Assert.Equal("level 1", h.Text("AdLevel"));
                Assert.Equal("Ad. stop time : 0.17 hours.", h.Text("AdStopTime"));
                // The number of pieces that Split returns counts the shown ads, plus one.
                int shown = h.Log.Split("Interstitial ad shown").Length;
                for (int i = 0; i < 10; i++) h.Run("call Admob AdMobMoney show_AdmobInterstitial");
                h.Step(0.2f);
                Assert.Equal(shown, h.Log.Split("Interstitial ad shown").Length);
            }
        }
    }

    [Fact]
    public void ThePlayViewShowsHidesLocksAndLaysOutByOrientation()
    {
        using (var h = new Harness(false))
        {
            var title = h.Get<bl_ScrollTitle>("Title");
            h.Run("call Title bl_ScrollTitle EnablePlayBox");
            h.Step(0.6f);
            // get_playmode gives "True" once the play view has slid in, and the show button is
            // hidden while it is open.
            Assert.Equal("True", h.Run("call Title bl_ScrollTitle get_playmode"));
            Assert.False(h.Scene.Find("ShowPlayButton").activeSelf);
            h.Run("call Title bl_ScrollTitle Lock_Play");
            // While play is locked, a press at y 1000 does not close the view.
            Press(h, 500, 1000);
            h.Step(0.6f);
            Assert.Equal("True", h.Run("call Title bl_ScrollTitle get_playmode"));
            h.Run("call Title bl_ScrollTitle Unlock_Play");
            // A press at y 100 leaves the view open, while one at y 1000 closes it and shows the
            // play button again.
            Press(h, 500, 100);
            h.Step(0.6f);
            Assert.Equal("True", h.Run("call Title bl_ScrollTitle get_playmode"));
            Press(h, 500, 1000);
            h.Step(0.6f);
            Assert.Equal("False", h.Run("call Title bl_ScrollTitle get_playmode"));
            Assert.True(h.Scene.Find("ShowPlayButton").activeSelf);

            h.Run("call Title bl_ScrollTitle Unlock_3D");
            h.Step(0.6f);
            // A lock's y scale is 0 when it is open and 1 when it is locked.
            Assert.Equal(0, h.Get<RectTransform>("Lock3D").localScale.y);
            h.Run("call Title bl_ScrollTitle Lock_EQ");
            h.Step(0.6f);
            Assert.Equal(1, h.Get<RectTransform>("LockEQ").localScale.y);
            h.Run("call Title bl_ScrollTitle Lock_3D");
            // Lock_3D and Unlock_EQ run 0.1 s apart, and both still end in their own state.
            h.Step(0.1f);
            h.Run("call Title bl_ScrollTitle Unlock_EQ");
            h.Step(0.6f);
            Assert.Equal(1, h.Get<RectTransform>("Lock3D").localScale.y);
            Assert.Equal(0, h.Get<RectTransform>("LockEQ").localScale.y);

            h.Run("call Title bl_ScrollTitle on_visaulmode1");
            // Visual mode 1 hides the visual submenu, sets the icon to alpha 0.1 and tilts the
            // lyric by 30°.
            Assert.False(h.Scene.Find("PlaySubMenu/Visual").activeSelf);
            h.Run("call Title bl_ScrollTitle EnablePlayBox");
            h.Step(0.6f);
            Assert.Equal(0.1f, title.m_ImgIcon.color.a, 3);
            Assert.Equal(30, title.m_LyricRect.localEulerAngles.x);

            h.Run("call Title bl_ScrollTitle EnableControlSetBox");
            // A press at y 100 closes the settings box.
            Press(h, 500, 100);
            h.Step(0.3f);
            Assert.False(title.showSetFlag);
            // The settings box closing does not cut the play view's slide out short.
            h.Run("call Title bl_ScrollTitle EnableControlSetBox");
            // Two presses close the settings box and then the play view, and neither cuts the
            // other short.
            Press(h, 500, 1000);
            Press(h, 500, 1000);
            h.Step(0.6f);
            Assert.Equal("False", h.Run("call Title bl_ScrollTitle get_playmode"));
            Assert.False(title.showSetFlag);

            h.Run("call Title bl_ScrollTitle ShowLyric la_la");
            h.Run("call Title bl_ScrollTitle MoveLyricYpos 10");
            Assert.Equal("la_la", h.Text("LyricBox/Lyric"));
            Assert.Equal(29, h.Get<RectTransform>("LyricBox/Lyric").offsetMax.y);

            h.Run("screen 1920 1080");
            h.Step(0.1f);
            // In landscape the icon's right edge sits at -960, half of the 1920 width; in portrait
            // it goes back to 0.
            Assert.Equal(-960, h.Get<RectTransform>("PlayView/ImgIcon").offsetMax.x);
            Assert.Equal(150, h.Get<RectTransform>("Lock3DButton").anchoredPosition.y);
            h.Run("screen 1080 1920");
            h.Step(0.1f);
            Assert.Equal(0, h.Get<RectTransform>("PlayView/ImgIcon").offsetMax.x);
        }
    }

    static void Press(Harness h, float x, float y)
    {
        // Press and release are each held for two frames.
        h.Run("press " + x + " " + y);
        h.Step(0.04f);
        h.Run("release");
        h.Step(0.04f);
    }

    [Fact]
    public void TheSubMenuOpensAtThePointerAndClosesAfterAPress()
    {
        using (var h = new Harness())
        {
            Scan(h);
            Engine.SetPointer(300, 800);
            Click(h, "Green");
            h.Step(0.3f);
            // The SubMenu sits at the pointer measured from the centre of a 1080 × 1920 screen:
            // (300 - 540, 800 - 960).
            Assert.Equal(new Vector2(300 - 540, 800 - 960), h.Get<RectTransform>("SubMenu").anchoredPosition);
            Assert.Equal(new Vector2(0, 150), h.Get<RectTransform>("SubMenu/Control/PivotPlay/Play").anchoredPosition);
            h.Run("press 10 10");
            h.Step(0.02f);
            // A press followed by the SubMenu's own pointer-down keeps it open, while a plain
            // press elsewhere closes it.
            h.Run("call SubMenu bl_SubMenu on_pointerdown");
            h.Step(0.3f);
            Assert.True(h.Scene.Find("SubMenu").activeSelf);
            Press(h, 10, 10);
            h.Step(0.3f);
            Assert.False(h.Scene.Find("SubMenu").activeSelf);
        }
    }

    [Fact]
    public void ThePagerSnapsOnePageASwipeTiltsAndLaysOutAgain()
    {
        using (var h = new Harness(false))
        {
            var snap = h.Get<HorizontalScrollSnap>("Pager");
            h.Run("drag Pager -300 0");
            h.Step(5);
            // A 300-unit drag moves one page and turns the camera pivot to -7.5°.
            Assert.Equal(1, snap.getIndex());
            Assert.Equal(-7.5f, h.Scene.World.transform.Find("CameraPivot").localEulerAngles.y, 1);
            // An 8-unit drag is too short to change the page.
            h.Run("drag Pager -8 0");
            h.Step(2);
            Assert.Equal(1, snap.getIndex());
            // Dragging on Fix also turns the page.
            h.Run("drag Fix -300 0");
            h.Step(2);
            Assert.Equal(2, snap.getIndex());
            h.Run("screen 1920 1080");
            h.Step(0.6f);
            var scroll = h.Get<ScrollRectI>("Pager");
            // In landscape each of the 6 pages is 1920 wide, and page 2 of pages 0 to 5 sits at 2
            // / 5 = 0.4.
            Assert.Equal(6 * 1920, h.Get<RectTransform>("Container").sizeDelta.x);
            Assert.Equal(2, snap.getIndex());
            Assert.Equal(0.4f, scroll.horizontalNormalizedPosition, 3);

            scroll.inertia = true;
            scroll.velocity = new Vector2(-100, 0);
            // A drag of zero distance stops the remaining inertia.
            h.Run("drag Fix 0 0");
            h.Step(0.2f);
            Assert.Equal(Vector2.zero, scroll.velocity);
        }
    }

    [Fact]
    public void TheTopAndBottomBarsFollowADragAndSlideHome()
    {
        using (var h = new Harness(false))
        {
            h.Run("drag MusicPanel 0 -120");
            // A 120-unit drag moves the top bar to -30 and the bottom bar to 15.
            Assert.Equal(-30, h.Get<RectTransform>("TopBar").anchoredPosition.y);
            Assert.Equal(15, h.Get<RectTransform>("BottomBar").anchoredPosition.y);
            h.Step(1.1f);
            // After the drag the bars slide all the way: the top bar to -46 and the scroll bar's
            // bottom to 60.
            Assert.Equal(-46, h.Get<RectTransform>("TopBar").anchoredPosition.y);
            Assert.Equal(60, h.Get<RectTransform>("ScrollBar").offsetMin.y);
            // Dragging back shows the bars again.
            h.Run("drag MusicPanel 0 400");
            h.Step(1.1f);
            Assert.Equal(46, h.Get<RectTransform>("TopBar").anchoredPosition.y);
            Assert.Equal(-15, h.Get<RectTransform>("BottomBar").anchoredPosition.y);
            Assert.Equal(0, h.Get<RectTransform>("ScrollBar").offsetMin.y);
            // A mostly sideways drag leaves the bars in place and turns the pager instead.
            h.Run("drag MusicPanel -300 -40");
            Assert.Equal(46, h.Get<RectTransform>("TopBar").anchoredPosition.y);
            h.Step(2);
            Assert.Equal(1, h.Get<HorizontalScrollSnap>("Pager").getIndex());
        }
    }

    [Fact]
    public void TheSmallPiecesToggleRotateOrbitRebindShadersAndShapeRows()
    {
        using (var h = new Harness())
        {
            h.Run("call EQButton EQButton onEQButton");
            // EQButton toggles the EQButtons panel on each call.
            Assert.False(h.Scene.Find("EQButtons").activeSelf);
            h.Run("call EQButton EQButton onEQButton");
            Assert.True(h.Scene.Find("EQButtons").activeSelf);
            float angle = h.Get<RectTransform>("Album").localEulerAngles.y;
            Vector3 orbit = h.Scene.World.transform.Find("Orbit").position;
            h.Step(1);
            // Over one second the album turns by 16 to 22 degrees.
            Assert.InRange(h.Get<RectTransform>("Album").localEulerAngles.y - angle, 16, 22);
            Vector3 moved = h.Scene.World.transform.Find("Orbit").position;
            Assert.NotEqual(orbit, moved);
            // The orbit moves but stays 10 units from the origin.
            Assert.Equal(10, moved.magnitude, 3);
            // The stage's first material uses the shader that Shader.Find("Standard") returns.
            Assert.Same(Shader.Find("Standard"), h.Scene.World.transform.Find("Stage").GetComponent<Renderer>().sharedMaterials[0].shader);

            Scan(h);
            PlayerPrefs.SetInt("album_shape", 1);
            // With album_shape 1, rows are reshaped and their Mask is switched off.
            h.Run("call FileList VerticalScrollView chageAlbumShape");
            Assert.False(h.Scene.Find(h.Row("Blue") + "/Mask").GetComponent<Mask>().enabled);
        }
    }

    [Fact]
    public void TheHelpersCountLinesFindTextAndSortAccountClasses()
    {
        using (var h = new Harness(false))
        {
            // "a\r\nb" counts as two lines.
            Assert.Equal(2, h.Get<FindString>("Utils").getLineNum("a\r\nb"));
            Assert.Equal("True", h.Run("call Utils FindString IsContainString abc b"));
            Assert.Equal("03_은행_B", h.Run("call Utils AccountClassSub GetSortNameOfAccoutClass 은행"));
            Assert.Equal("10_장기부채_A", h.Run("call Utils AccountClassSub GetSortNameOfAccoutClassBar 장기부채"));
            // An account class not in the table falls back to "16_기타_B".
            Assert.Equal("16_기타_B", h.Run("call Utils AccountClassSub GetSortNameOfAccoutClass 모름"));
            Assert.Equal(string.Empty, h.Run("call Utils OnDealR OnDeal"));
        }
    }

    [Fact]
    public void AlbumPicturesAreAndroidOnlySoRowsKeepTheirIcons()
    {
        using (var h = new Harness())
        {
            Scan(h);
            h.Run("call FileFind FileFindAllMusic FolderButton");
            h.Step(0.6f);
            string jazz = h.Row("Jazz");
            // Folder rows keep their folder icon and hide the album image.
            Assert.True(h.Scene.Find(jazz + "/ImgIconDir").activeSelf);
            Assert.False(h.Scene.Find(jazz + "/Mask/ImgIcon").activeSelf);
            h.Run("call FileFind FileFindAllMusic AllMusicFilesButton");
            h.Step(0.6f);
            // File rows keep no album texture.
            Assert.Null(h.Get<RawImage>(h.Row("Blue") + "/Mask/ImgIcon").texture);
        }
    }

    [Fact]
    public void TheFileBoxSetsUpMovesIntoFoldersAndAnswersYesAndNo()
    {
        using (var h = new Harness())
        {
            var fileFind = h.Get<FileFindAllMusic>("FileFind");
            string answer = null;
            // The answer callbacks are set before setup, so every reply of the file box is caught.
            fileFind.callbackYes = s => answer = s;
            fileFind.callbackNo = () => answer = "no";
            h.Run("call FileFind FileFindAllMusic setup OPEN wav|mp3");
            // "wav|mp3" turns into the placeholder "*.wav;*.mp3".
            Assert.Equal("*.wav;*.mp3", h.Text("FileBox/Placeholder"));
            Assert.Equal("Open", h.Text("FileBox/OpenSave/Text"));
            Directory.CreateDirectory(h.Path_("Box/Inner"));
            h.Run("set FileInput InputField text Box/Inner/");
            // A typed relative folder ending in "/" is resolved under the storage and reported
            // with its absolute path.
            Assert.Equal("Searching Musicfiles : " + h.Path_("Box/Inner") + "/", h.Text("Message/Text"));
            // upDirectory goes one folder up, from Box/Inner to Box.
            h.Run("call FileFind FileFindAllMusic upDirectory");
            Assert.Equal("Searching Musicfiles : " + h.Path_("Box") + "/", h.Text("Message/Text"));
            h.Run("call FileFind FileFindAllMusic upDirectory");
            h.Run("set FileInput InputField text Music/Rock/");
            Assert.Equal("Searching Musicfiles : " + h.Path_("Music/Rock") + "/", h.Text("Message/Text"));
            // A path typed without its extension matches tone.mp3, and the full path goes to
            // callbackYes.
            h.Run("set FileInput InputField text " + h.Path_("Music/Rock/tone"));
            Assert.Equal(h.Path_("Music/Rock/tone.mp3"), answer);
            // No calls callbackNo.
            h.Run("call FileFind FileFindAllMusic No");
            Assert.Equal("no", answer);
            h.Run("call FileFind FileFindAllMusic setup SAVE wav");
            Assert.Equal("Save", h.Text("FileBox/OpenSave/Text"));
        }
    }
}
